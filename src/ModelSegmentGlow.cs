using System.Linq;
using UnityEngine;

/// <summary>
/// The shield glow of one part of a shown ship. Alpha follows Glow while glowing is allowed
/// and fades to 0 otherwise; a glowing part (Alpha of at least 0.5) knocks pilots over.
/// </summary>
public class ModelSegmentGlow : MonoBehaviour
{
	private const float FADE_PER_SECOND = 2f;

	public Material glowMaterial;

	public float Glow = 1f;
	public bool allowGlow = true;

	public float Alpha { get; private set; }

	private Material _glowInstance;
	private Renderer[] _renderers = new Renderer[0];

	void Start()
	{
		if (glowMaterial == null) return;

		// Each part gets its own copy of the glow material, drawn on top of its renderers.
		_glowInstance = new Material(glowMaterial);
		_renderers = GetComponentsInChildren<Renderer>();

		foreach (var r in _renderers)
		{
			r.sharedMaterials = r.sharedMaterials.Concat(new[] { _glowInstance }).ToArray();
		}

		ApplyAlpha();
	}

	void Update()
	{
		Alpha = Mathf.MoveTowards(Alpha, allowGlow ? Mathf.Clamp01(Glow) : 0f, FADE_PER_SECOND * Time.deltaTime);

		ApplyAlpha();
	}

	void OnDestroy()
	{
		if (_glowInstance == null) return;

		foreach (var r in _renderers.Where(x => x != null))
		{
			r.sharedMaterials = r.sharedMaterials.Where(x => x != _glowInstance).ToArray();
		}
	}

	private void ApplyAlpha()
	{
		if (_glowInstance == null) return;

		var color = _glowInstance.color;
		color.a = Alpha;
		_glowInstance.color = color;
	}
}
