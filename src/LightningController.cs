/*
 * Flickers a lightning mesh through its own material copy. Every 0.5 s a texture index from 0 to 2
 * is drawn. Only when it differs from the previous draw is it written, together with a random
 * horizontal offset between -0.5 and 0.5. The material copy is destroyed with the component.
 */
using UnityEngine;
using System;
using UniRx;

public class LightningController : MonoBehaviour {

	MeshRenderer _meshRenderer;
	Material _material;

	Vector4 _offsetPosition;
	
	void Awake() {
		_offsetPosition=new Vector4();
		_meshRenderer=GetComponent<MeshRenderer>();
	}
	
	// Use this for initialization
	void Start () {
		if(_material==null) {
			_material=new Material(_meshRenderer.sharedMaterial);
			_meshRenderer.material=_material;
		}
		StartReactive();
	}

	void OnDestroy() {
		Destroy(_material);
	}
	
	void StartReactive() {
		Observable.Interval(TimeSpan.FromSeconds(0.5))
		.Select(x=> UnityEngine.Random.Range(0,3))
		.DistinctUntilChanged()
		.Subscribe((x) => {
			_material.SetFloat("TextureIndex",x);
			_offsetPosition.x=UnityEngine.Random.Range(-1f,1f)*0.5f;
			_material.SetVector("PositionOffset",_offsetPosition);
		})
		.AddTo(this);
	}
	
	
	// Update is called once per frame
	void Update () {
		
	}
}
