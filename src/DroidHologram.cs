/*
 * Pins the hologram to a target every frame and, while flickering, tints a private copy of the
 * flicker material with Perlin noise.
 */
using UnityEngine;
using UnityEngine.UI;

public class DroidHologram : MonoBehaviour
{
    public bool isFlickering;
    public RawImage flicker;
    Material _flickerMaterial;
    public Transform followTarget;

    // Start is called before the first frame update
    void Start()
    {
        if (_flickerMaterial == null)
        {
            _flickerMaterial = flicker.material = new Material(flicker.material);
        }
    }

    // Update is called once per frame
    void Update()
    {
        transform.position = followTarget.position;
        if(isFlickering)
        {
            // Noise in 0–1 maps to 0.6–1.0, so the flicker dims but never vanishes.
            float randomValue = Mathf.PerlinNoise(Time.time * 5, 0)*0.4f + 0.6f;
            _flickerMaterial.color = new Color(randomValue, randomValue, randomValue, randomValue);
        }
    }
}
