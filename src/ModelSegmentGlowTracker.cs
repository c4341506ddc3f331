using System.Linq;
using UniRx;
using UnityEngine;

/// <summary>
/// Gives every part of a shown ship its shield glow: each object with a collider in the model
/// of modelRoot, and in each model loaded into it later, gets a ModelSegmentGlow.
/// </summary>
public class ModelSegmentGlowTracker : MonoBehaviour
{
	public ModelSegment modelRoot;
	public Material fadeMaterial;
	public Material glowMaterial;

	void Start()
	{
		if (modelRoot == null) modelRoot = GetComponent<ModelSegment>();

		AddGlows(modelRoot.transform);

		modelRoot.OnModelLoaded.Track().Subscribe(x => AddGlows(x.Item2.transform)).AddTo(this);
	}

	private void AddGlows(Transform model)
	{
		foreach (var target in model.GetComponentsInChildren<Collider>(true).Select(x => x.gameObject).Distinct())
		{
			if (target.GetComponent<ModelSegmentGlow>() != null) continue;

			var glow = target.AddComponent<ModelSegmentGlow>();
			glow.glowMaterial = glowMaterial;
		}
	}
}
