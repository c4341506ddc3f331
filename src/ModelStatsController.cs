using UniRx;
using UnityEngine;

/// <summary>
/// Stat bars of the ship being built: each bar is the sum of that stat over the ship's parts
/// divided by 20, as in the garage. No specification empties the bars.
/// </summary>
public class ModelStatsController : MonoBehaviour
{
	public PowerBar firePowerBar;
	public PowerBar maneuverBar;
	public PowerBar speedBar;
	public PowerBar sizeBar;

	public readonly ReactiveProperty<ModelSpecification> ModelSpecification = new ReactiveProperty<ModelSpecification>();

	void Start()
	{
		ModelSpecification.Track().Subscribe(spec =>
		{
			float firePower = 0, maneuver = 0, speed = 0, size = 0;

			if (spec != null)
			{
				foreach (var part in spec.allPartsDictionary().Values)
				{
					if (part == null) continue;

					firePower += part.firePower;
					maneuver += part.maneuver;
					speed += part.speed;
					size += part.size;
				}
			}

			if (firePowerBar != null) firePowerBar.power = firePower / 20;
			if (maneuverBar != null) maneuverBar.power = maneuver / 20;
			if (speedBar != null) speedBar.power = speed / 20;
			if (sizeBar != null) sizeBar.power = size / 20;
		}).AddTo(this);
	}
}
