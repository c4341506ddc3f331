/*
 * Sets a stronger gravity, hides the builder UI after a mission briefing, and wires two reactive
 * streams tied to this component's lifetime by AddTo. One turns paint mode, blueprint visibility,
 * ship presence and tutorial state into tween amounts for the back, accept and stats panels; the
 * other saves the ship's specification into the stats controller.
 */
using UnityEngine;
using System;
using System.Linq;
using UniRx;

public class CreativeBuilderController : MonoBehaviour {

	public const float GRAVITY_STRENGTH = 9.81f * 7.5f; // 7.5 times earth's gravity
	public GameObject creativeBuilderUI;
	public PaintingModeController colorController;
	public BlueprintPicker blueprintPicker;
	public ModelSegment ship;
	public BuilderTutorial tutorialController;
	public LowPassRectTweener backTweener;
	public LowPassRectTweener acceptTweener;
	public LowPassRectTweener statsTweener;
	public ModelStatsController statsController;
	public bool statsUpdatedWithBlueprints = true;

	void Start() {
		Physics.gravity = Vector3.down * GRAVITY_STRENGTH;
		creativeBuilderUI.SetActive(GameStateManager.instance.getPreviousScene() != Scene.MISSIONSBRIEFING);
		StartReactive();
	}

	protected virtual void StartReactive(){
		// Return emits once, so the ship check runs before any OnChanged fires.
		LeakTrackingRx.Track(this.colorController.PaintMode.CombineLatest(this.blueprintPicker.Visible, (color, blueprint) => !color && !blueprint)
			.CombineLatest(Observable.Merge(
				Observable.Return(Unit.Default),
				this.ship.OnChanged
			)
			.Select(x => this.ship.Model.Value != null), 
				(show, hasShip) => UniRx.Tuple.Create(show, hasShip))
			.CombineLatest(this.tutorialController.TutorialComplete, (l, r) => new { 
				showAtAll = l.Item1 ? 0f : 1f,
				showBack = r && l.Item2 ? 0f : 1f,
				showAccept = l.Item2 ? 0f : 1f,
				showStats = (GameStateManager.instance.getPreviousScene() != Scene.HANGAR && (!r || !l.Item2)) ? 0f : 1f
			}))
			.Subscribe (x => {
				// Clamp01 of two 0/1 terms is 0 only when both are 0: showAtAll 0 plus showBack 1
				// gives 1.
				backTweener.globalAmount = Mathf.Clamp01(x.showAtAll + x.showBack);
				acceptTweener.globalAmount = Mathf.Clamp01(x.showAtAll + x.showAccept);
				// Paint mode forces the stats amount to 1.
				statsTweener.globalAmount = Mathf.Clamp01(x.showStats + (this.colorController.PaintMode.Value ? 1f : 0f));
			}).AddTo(this);
		// Throttle waits for 0.1 seconds of quiet; a missing model yields null.
		LeakTrackingRx.Track(this.ship.OnChanged
			.Merge(this.blueprintPicker.Visible.AsUnitObservable())
			.Throttle(TimeSpan.FromSeconds(0.1f))
			.Select(x => this.ship.Model.Value != null ? this.ship.SaveSpecification(!this.statsUpdatedWithBlueprints) : null))
			.Subscribe(x => {
				this.statsController.ModelSpecification.Value = x;	
			}).AddTo(this);
	}
}
