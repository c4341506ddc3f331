/*
 * Writes five public shader values every frame to this object's own copy of the mesh material, so
 * inspector changes show while the game plays.
 */
using UnityEngine;

public class SmokeMaterialController : MonoBehaviour {


    private Material _material;
    public float timeScale = 40f, scale = 0.76f, scattering = 0.6f, sharpness = 1.2f, thickness = 0.26f;

	// Use this for initialization
	void Start () {
        if (_material == null)
        {
            var meshRenderer = GetComponent<MeshRenderer>();
            // The copy keeps changes off other renderers that share the material. OnDestroy
            // destroys it because materials created at runtime are not freed with the object.
            _material = new Material(meshRenderer.sharedMaterial);
            meshRenderer.material = _material;
        }
	}

    void OnDestroy() {
        Destroy(_material);
    }
	
	// Update is called once per frame
	void Update () {
        _material.SetFloat("_Timescale", timeScale);
        _material.SetFloat("_Scale", scale);
        _material.SetFloat("_Scattering", scattering);
        _material.SetFloat("_Sharpness", sharpness);
        _material.SetFloat("_Thickness", thickness);
	}
}
