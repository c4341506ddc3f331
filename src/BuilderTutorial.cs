using UniRx;
using UnityEngine;

/// <summary>
/// The first build: complete once the player has made a ship before, or once the ship in the
/// builder has a part attached to its core. Until then the builder neither shows its back
/// panel nor saves on back.
/// </summary>
public class BuilderTutorial : MonoBehaviour
{
	public ModelSegment modelRoot;

	private readonly BoolReactiveProperty _tutorialComplete = new BoolReactiveProperty(false);

	public IReadOnlyReactiveProperty<bool> TutorialComplete
	{
		get { return _tutorialComplete; }
	}

	void Awake()
	{
		_tutorialComplete.Value = GameStateManager.instance != null && GameStateManager.instance.hasCreatedShip();
	}

	void Start()
	{
		if (modelRoot == null)
		{
			// The ship's root segment is the object named "Core".
			var core = GameObject.Find("Core");
			modelRoot = core != null ? core.GetComponent<ModelSegment>() : null;
		}

		if (_tutorialComplete.Value || modelRoot == null) return;

		modelRoot.OnChanged
			.Where(x => modelRoot.Model.Value != null && modelRoot.SaveSpecification(true).allPartsDictionary().Count > 1)
			.First()
			.Track()
			.Subscribe(x => _tutorialComplete.Value = true)
			.AddTo(this);
	}
}
