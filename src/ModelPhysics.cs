using System;
using System.Collections.Generic;
using System.Linq;
using UniRx;
using UnityEngine;

/// <summary>
/// Brick physics of the ship in the builder. A part the force detaches, and the whole ship when
/// its core is removed, break into loose bricks that fly apart and fall; DestroyDetachedBricks
/// clears them away. Collision sounds are capped per frame.
/// </summary>
public class ModelPhysics : MonoBehaviour
{
	public const int MAX_FRAME_COLLISIONS = 35;
	public const float BREAK_SPEED = 2.5f;
	public const float BREAK_SPIN = 6f;

	// collision sounds played this frame, shared by everything that plays brick sounds
	public static int s_frameCollisions;

	public ModelSegment rootSegment;

	readonly List<GameObject> _detachedBricks = new List<GameObject>();

	void Start() {
		Observable.EveryEndOfFrame().Subscribe(x => s_frameCollisions = 0).AddTo(this);
		if (rootSegment != null) {
			// the core's own container is left to the core picker (RemoveBricks)
			rootSegment.OnContainerDetached
				.Where(x => x != null && x.Filled.Value && x != rootSegment.Root.ParentContainer.Value)
				.Subscribe(x => {
					var segment = x.GetComponent<ModelSegment>();
					if (segment != null) {
						BreakUp(segment.DetachModel());
					}
				}).AddTo(this);
		}
	}

	/// <summary>
	/// Breaks the whole ship of root into loose bricks; the root is empty afterwards.
	/// </summary>
	public void RemoveBricks(ModelSegment root) {
		if (root != null) {
			BreakUp(root.DetachModel());
		}
	}

	/// <summary>
	/// Destroys the loose bricks after delay seconds.
	/// </summary>
	public void DestroyDetachedBricks(float delay) {
		var bricks = _detachedBricks.ToList();
		_detachedBricks.Clear();
		Observable.Return(Unit.Default).Delay(TimeSpan.FromSeconds(delay)).Subscribe(x => {
			foreach (var brick in bricks.Where(y => y != null)) {
				Destroy(brick);
			}
		}).AddTo(this);
	}

	/// <summary>
	/// One brick collision sound at volume and pitch, unless the frame already had its share.
	/// </summary>
	public void PlayBrickSound(Vector3 pos, float volume, float pitch) {
		if (++s_frameCollisions > MAX_FRAME_COLLISIONS || SoundManager.instance == null) {
			return;
		}
		var source = SoundManager.instance.playRandomSound(SoundEvent.BRICK_COLLISION);
		if (source != null) {
			source.volume = volume;
			source.pitch = pitch;
		}
	}

	// Every mesh of the model becomes a loose brick pushed away from the model's middle.
	void BreakUp(GameObject model) {
		if (model == null) {
			return;
		}
		var renderers = model.GetComponentsInChildren<Renderer>();
		var center = renderers.Length > 0 ? renderers.Aggregate(Vector3.zero, (sum, x) => sum + x.transform.position) / renderers.Length : model.transform.position;
		foreach (var renderer in renderers) {
			var brick = renderer.gameObject;
			brick.transform.SetParent(transform, true);
			var body = brick.GetComponent<Rigidbody>() ?? brick.AddComponent<Rigidbody>();
			var away = brick.transform.position - center;
			body.velocity = (away.sqrMagnitude > 0f ? away.normalized : UnityEngine.Random.insideUnitSphere) * BREAK_SPEED + UnityEngine.Random.insideUnitSphere;
			body.angularVelocity = UnityEngine.Random.insideUnitSphere * BREAK_SPIN;
			_detachedBricks.Add(brick);
		}
		Destroy(model);
		PlayBrickSound(center, 1f, 1f);
	}
}
