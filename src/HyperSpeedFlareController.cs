/*
 * Gives the object its own copy of the mesh material and writes FlareAmount to its _Amount
 * property. Ending shows the object, drains the amount from MaxAmount to zero over 0.3 s, then
 * hides it again.
 */
using UnityEngine;

[ExecuteInEditMode]
public class HyperSpeedFlareController : MonoBehaviour {

	Material _material;
	
	public float MinAmount;
	public float MaxAmount=5;
	
	float _Amount=5;
	bool _shown;
	
	public float FlareAmount {
		get {
			return _Amount;
		}
		set {
			_Amount=value;
			UpdateFlare();
		}
	}

	private void Start () {
		if(_material==null) {
			MeshRenderer meshRenderer=GetComponent<MeshRenderer>();
			_material=new Material(meshRenderer.material);
			meshRenderer.material=_material;
		}
		
		UpdateFlare();

		// The object starts hidden; Ending shows it, also when it ran before this Start.
		if(!_shown) {
			gameObject.SetActive(false);
		}
	}

	public void Beginning () {
	}

	public void Ending () {
		FlareAmount=MaxAmount;
		_shown=true;
		gameObject.SetActive(true);
		LeanTween.value(gameObject,0f,1f,0.3f).setOnUpdate((float progress)=>{
			// Example: with MaxAmount 5 and progress 0.4, the amount is 5 - 2 = 3.
			FlareAmount=MaxAmount-(progress*MaxAmount);
		}).setOnComplete((qwe)=>{
			gameObject.SetActive(false);
		});
	}
	
	private void UpdateFlare()
	{
		if(_material!=null) {
			_material.SetFloat("_Amount",_Amount);
		}
	}
}
