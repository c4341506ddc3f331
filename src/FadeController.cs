using UnityEngine;

[ExecuteInEditMode]
public class FadeController : MonoBehaviour {

	Material _material;

	public float Fade;
	
	// Use this for initialization
	void Start () {
		if(_material==null) {
			MeshRenderer meshRenderer=GetComponent<MeshRenderer>();
			// The shared material is copied, as reading .material would make a copy of its own.
			_material=new Material(meshRenderer.sharedMaterial);
			meshRenderer.material=_material;
		}
		
		UpdateFade();
	}

	void OnDestroy () {
		if(_material!=null) {
			DestroyImmediate(_material);
		}
	}

	public void SetFade(float fade) {
		Fade=fade;
		UpdateFade();
	}

	void UpdateFade () {
		if(_material!=null) {
			// Fade 0 gives white and 1 gives black; 0.25 gives grey 0.75. Alpha stays 1.
			_material.SetColor("_Color",new Color(1.0f-Fade,1.0f-Fade,1.0f-Fade,1.0f));
		}
	}
}
