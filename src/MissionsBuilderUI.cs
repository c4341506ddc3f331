/*
 * Evaluates the ship under construction against the current mission and shows the result.
 * setUpForMission stores the mission and minifig, and records the buttons' home positions. For
 * replica missions it hands display to MissionsBuilderUIReplica. For other missions except free
 * build, it creates four power bars and four colour labels. Each updateMissionStateForShip call
 * sums part stats and checks thresholds and colour criteria. It shows or hides bars and labels,
 * reveals the completed button when everything is met, and may trigger a minifig reaction by
 * comparing with the previous call's parts and progress. displayUI slides the restart and complete
 * buttons off screen or back.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;


using System.Linq;
using UniRx;

/// <summary>
/// Class to turn on and off UI elements on mission start depending
/// on the requirements of the mission
/// </summary>
public class MissionsBuilderUI : MonoBehaviour {

    /// <summary>
    /// Force is requested when a wing is added. Happy and Disappointed are requested when the count
    /// of met criteria rises or falls.
    /// </summary>
    public enum AnimationType { Happy, Disappointed, Force };

    public Button completedButton;
    public Button restartMissionButton;
    public LowPassRectTweener trashCanButton;

    public MissionsBuilderUIReplica missionsUIReplica;

    private Mission mission;
    private MinifigScript minifigScript;

    private bool playedAnimation;
    /// <summary>
    /// Fixed order: 0 firepower, 1 maneuver, 2 speed, 3 size. updateMissionStateForShip indexes
    /// them by position, so the Add order in setUpForMission must match.
    /// </summary>
    private List<PowerBar> powerBars = new List<PowerBar>();
    /// <summary>
    /// Index order matches colorCriteria1 to colorCriteria4.
    /// </summary>
    private List<RequirementLabel> requirementLabels = new List<RequirementLabel>();

    /// <summary>
    /// On-screen positions captured at setup. displayUI tweens the buttons back to them.
    /// </summary>
    private Vector2 restartOriginal;
    private Vector2 completeOriginal;

    /// <summary>
    /// Parts and met-criteria count from the previous update, used to detect added wings and
    /// progress changes. lastProgress starts at 0.
    /// </summary>
    private Dictionary<string, Part> lastState;
    private int lastProgress;

    /// <summary>
    /// Vertical spacing per label and per bar, and their x positions, used by layoutLabels.
    /// </summary>
    private float heightLabel = 120;
    private float heightBar = 200f;
    private float xLabel = 55f;
    private float xBar = 60f;

    /// <summary>
    /// Keys of the stat totals dictionary returned by valuesForPartsInShip.
    /// </summary>
    private string firePowerKey = "FirePowerKey";
    private string maneuverKey = "ManeuverKey";
    private string speedKey = "SpeedKey";
    private string sizeKey = "SizeKey";

    /// <summary>
    /// Sets up the whole controller for with the specified mission.
    /// </summary>
    /// <param name="mission">Mission to set the requirements for</param>
    /// <param name="ship">Ship to use for the mission</param>
    /// <param name="minifigScript">Minifig script for the mission</param>
    public void setUpForMission(Mission mission, ModelSegment ship, MinifigScript minifigScript) 
    {
        this.mission = mission;
        this.minifigScript = minifigScript;

        completedButton.gameObject.SetActive(false);
        trashCanButton.gameObject.SetActive(false);
        missionsUIReplica.gameObject.SetActive(false);

        // Captured before any tween moves the buttons, so the positions are the unshifted ones.
        restartOriginal = restartMissionButton.GetComponent<RectTransform>().anchoredPosition;
        completeOriginal = completedButton.GetComponent<RectTransform>().anchoredPosition; 

        if (mission.missionType == Mission.MissionTypes.Replica) 
        {
            missionsUIReplica.displayReplicaMission(mission, ship);
        } 
        else if (mission.missionType != Mission.MissionTypes.CharactersWithoutShip_FreeBuild) 
        {
            // Each bar is given its threshold as a fraction of that stat's max value.
            powerBars.Add(PowerBar.InstantiateBar(10,"GARAGE/FIREPOWER",mission.firePowerThreshold/mission.firePowerMaxValue, transform, PowerBar.DisplayMode.ThresholdDisplay));
            powerBars.Add(PowerBar.InstantiateBar(10,"GARAGE/STEERING",mission.maneuverThreshold/mission.maneuverMaxValue, transform,PowerBar.DisplayMode.ThresholdDisplay));
            powerBars.Add(PowerBar.InstantiateBar(10,"GARAGE/SPEED",mission.speedThreshold/mission.speedMaxValue, transform, PowerBar.DisplayMode.ThresholdDisplay));
            powerBars.Add(PowerBar.InstantiateBar(10,"MISSIONBAY/SIZE",mission.sizeThreshold/mission.sizeMaxValue, transform, PowerBar.DisplayMode.ThresholdDisplay));
            // Bar sounds are muted, then re-enabled per bar one second later through Delay. This
            // keeps the fills made during setup silent, including the initial update below.
            powerBars.ForEach(x=>x.playSound = false);
            LeakTrackingRx.Track(powerBars.ToObservable().Delay(TimeSpan.FromSeconds(1)).Select(x=>x)).Subscribe(x=>x.playSound = true).AddTo(this);
            
            requirementLabels.Add(RequirementLabel.InstantiateLabel(BrickColorUtils.nameForBrickColorCategory(mission.colorCriteria1), transform));
            requirementLabels.Add(RequirementLabel.InstantiateLabel(BrickColorUtils.nameForBrickColorCategory(mission.colorCriteria2), transform));
            requirementLabels.Add(RequirementLabel.InstantiateLabel(BrickColorUtils.nameForBrickColorCategory(mission.colorCriteria3), transform));
            requirementLabels.Add(RequirementLabel.InstantiateLabel(BrickColorUtils.nameForBrickColorCategory(mission.colorCriteria4), transform));   
        }

        // Evaluates an empty specification once. updateMissionStateForShip exits early if that
        // specification has no Core.
        StartCoroutine(updateMissionStateForShip(new ModelSpecification()));
    }

    /// <summary>
    /// Displays user interface
    /// </summary>
    /// <param name="show">If set to <c>true</c> show.</param>
    public void displayUI(bool show) 
    {
        var restartRectTransform = restartMissionButton.GetComponent<RectTransform>();
        var completedRectTransform = completedButton.GetComponent<RectTransform>();

        // Hiding shifts each button 1000 units right of where it currently is, over 0.5 s. Two
        // hides in a row shift it 2000, but showing always returns to the stored originals.
        if (!show) 
        {
            LeanTween.move(restartRectTransform,
                new Vector2(restartRectTransform.anchoredPosition.x + 1000, restartRectTransform.anchoredPosition.y), 0.5f);
            LeanTween.move(completedRectTransform,
                new Vector2(completedRectTransform.anchoredPosition.x + 1000, completedRectTransform.anchoredPosition.y), 0.5f);
        } 
        else 
        {
            LeanTween.move(restartRectTransform,restartOriginal, 0.5f);
            LeanTween.move(completedRectTransform,completeOriginal, 0.5f);
        }
    }

    /// <summary>
    /// Turns on an off requirements based on the mission specifications
    /// </summary>
    private void layoutLabels() 
    {
        // Replica and free build missions have no bars or labels to arrange.
        if (mission.missionType == Mission.MissionTypes.Replica) 
        {

        } 
        else if (mission.missionType != Mission.MissionTypes.CharactersWithoutShip_FreeBuild) 
        {
            // Only active bars and labels are stacked, so hidden criteria leave no gaps.
            var activePowerBars = powerBars.FindAll(x=>x.gameObject.activeInHierarchy);
            var activeRequirementLabels = requirementLabels.FindAll(x=>x.gameObject.activeInHierarchy);

            // The stack is centred on its total height, shifted down 30. For example, 4 bars and 2
            // labels give (800+240)/2-30 = 490. Bars sit at 490, 290, 90 and -110, and labels at
            // -310 and -430.
            float y = (activePowerBars.Count * heightBar + activeRequirementLabels.Count * heightLabel)/2 - 30;

            foreach (PowerBar b in activePowerBars) 
            {
                b.setPosition(new Vector2(xBar, y));
                y -= heightBar;
            }

            foreach (RequirementLabel r in activeRequirementLabels) 
            {
                r.setPosition(new Vector2(xLabel, y));
                y -= heightLabel;
            }
        }
    }

    /// <summary>
    /// Sums each of the four stats over every part. An empty dictionary yields zeros.
    /// </summary>
    private Dictionary<string, float> valuesForPartsInShip(Dictionary<string,Part> parts) 
    {
        float firePower = 0;
        float maneuver = 0;
        float size = 0;
        float speed = 0;

        foreach (Part p in parts.Values) 
        {
            firePower += p.firePower;
            maneuver += p.maneuver;
            size += p.size;
            speed += p.speed;
        }

        var dict = new Dictionary<string, float>();
        dict.Add(firePowerKey, firePower);
        dict.Add(maneuverKey, maneuver);
        dict.Add(sizeKey, size);
        dict.Add(speedKey, speed);

        return dict;
    }

    private bool checkColorCompleted(BrickColorCategory brickColorCategory, List<BrickColor> brickColors, RequirementLabel label) 
    {
        // A NONE category hides the label, but it is still evaluated, and progressForColor counts
        // it as met.
        label.gameObject.SetActive(brickColorCategory != BrickColorCategory.NONE);
        bool completed = progressForColor(brickColorCategory, brickColors);
        label.setState(completed ? RequirementLabel.LabelStates.CELEBRATION : RequirementLabel.LabelStates.STANDARD);
        return completed;
    }

    private bool checkThresholdForCriteriaWithBar(float value, float target, float max, PowerBar bar) 
    {
        // The bar is shown only for a non-zero target. Its fill is |value/max|, so value 45 with
        // max 60 gives 0.75. The pass result is returned either way.
        if (target != 0f) 
        {
            bar.gameObject.SetActive(true);
            bar.power = Mathf.Abs(value / max);
        } 
        else 
        {
            bar.gameObject.SetActive(false);
            bar.power = 0;
        }

        return progressForValue(value, target, max);
    }

    private bool progressForValue(float value, float target, float max) 
    {
        // A zero target always passes. A positive target is a minimum and a negative target caps
        // the value at its absolute size. For example, target 20 passes at value 20 or more, while
        // target -20 passes at value 20 or less.
        return target == 0f || (target < 0f ? value <= Mathf.Abs(target) : value >= target);
    }

    private bool progressForColor(BrickColorCategory brickColorCategory, List<BrickColor> brickColors) 
    {
        // Only the first three colours in the list are checked. The criterion is met if any of
        // them falls in the category.
        bool progress = brickColorCategory == BrickColorCategory.NONE;
        var firstThree = brickColors.Take(3);
        foreach (var b in firstThree) {
            if (brickColorCategory.colorCategoryContainsColor(b)) {
                progress = true;
            }
        }
        return progress;
    }

    private void checkAndPlayWingAnimation(Dictionary<string,Part> currentState) 
    {
        // Mutates its argument, so callers pass a copy. It acts only when the part count grew: all
        // previously known IDs are removed and the first remaining part is checked. A swap that
        // keeps the count the same triggers nothing.
        if (lastState != null && currentState.Count > lastState.Count) 
        {
            foreach (var partId in lastState.Keys) 
            {
                currentState.Remove(partId);
            }

            Part part = currentState.Values.ToList().FirstOrDefault();

            if (part != null) 
            {
                if (part.partType == ModelSegmentType.L_Wing || part.partType == ModelSegmentType.R_Wing) 
                {
                    playAnimation(AnimationType.Force);
                }
            }
        }
    }

    private void checkAndPlayProgressAnimation(Dictionary<string,float> values, List<BrickColor> brickColors) 
    {
        // Counts met criteria out of eight, four stats and four colours. For example, going from 5
        // to 6 requests Happy, from 6 to 5 Disappointed, and no change requests nothing.
        int currentProgress = 0;
        currentProgress += progressForValue(values[firePowerKey],mission.firePowerThreshold,mission.firePowerMaxValue) ? 1 : 0;
        currentProgress += progressForValue(values[maneuverKey],mission.maneuverThreshold,mission.maneuverMaxValue) ? 1 : 0;
        currentProgress += progressForValue(values[speedKey],mission.speedThreshold,mission.speedMaxValue) ? 1 : 0;
        currentProgress += progressForValue(values[sizeKey],mission.sizeThreshold,mission.sizeMaxValue) ? 1 : 0;

        currentProgress += progressForColor(mission.colorCriteria1,brickColors) ? 1 : 0;
        currentProgress += progressForColor(mission.colorCriteria2,brickColors) ? 1 : 0;
        currentProgress += progressForColor(mission.colorCriteria3,brickColors) ? 1 : 0;
        currentProgress += progressForColor(mission.colorCriteria4,brickColors) ? 1 : 0;
        
        if (currentProgress > lastProgress) 
        {
            playAnimation(AnimationType.Happy);
        } 
        else if (currentProgress < lastProgress) 
        {
            playAnimation(AnimationType.Disappointed);
        }

        lastProgress = currentProgress;
    }

    public void playAnimation(AnimationType animationType) {
        // playedAnimation is reset at the start of each update, so at most one animation plays per
        // update. Each request has a 50% chance, and the wing check runs before the progress
        // check.
        if (!playedAnimation) { 
            //Half the time play the animation. Else nothing
            if (UnityEngine.Random.value > .5)
            {
                playedAnimation = true;
                if (animationType == AnimationType.Disappointed)
                {
                    minifigScript.playDisappointedAnimation();
                }

                if (animationType == AnimationType.Force)
                {
                    minifigScript.playForceReactAnimation();
                }

                if (animationType == AnimationType.Happy)
                {
                    minifigScript.playHappyAnimation();
                }
            }
        }
    }

    /// <summary>
    /// Updates the mission state for ship.
    /// </summary>
    /// <returns>The mission state for ship.</returns>
    /// <param name="shipSpecification">Ship specification.</param>
    public IEnumerator updateMissionStateForShip(ModelSpecification shipSpecification)
    {
        // An early exit also leaves lastState and lastProgress unchanged.
        if (mission == null || shipSpecification == null || shipSpecification.Core == null)
            yield break;

        var currentState = shipSpecification.allPartsDictionary();

        playedAnimation = false;
        // Passed a copy because the wing check removes entries, and currentState is still needed
        // below.
        checkAndPlayWingAnimation(new Dictionary<string,Part>(currentState));

        bool allCompleted = true;

        if (mission.missionType == Mission.MissionTypes.Replica) 
        {
            // Waits for the replica coroutine to finish before reading its completion flag.
            yield return StartCoroutine(missionsUIReplica.updateMissionStateForShip(shipSpecification));
            allCompleted = missionsUIReplica.replicaCompleted;
        } 
        else if (mission.missionType == Mission.MissionTypes.CharactersWithoutShip_FreeBuild)
        {
            //Currently there is only one free build mode, with no requirements except having something in the model builder.
            allCompleted = shipSpecification.Core != null;
        }
        else 
        {
            var values = valuesForPartsInShip(currentState);

            // &= on bools does not short-circuit, so every bar and label is updated even after a
            // criterion fails.
            allCompleted &= checkThresholdForCriteriaWithBar(values[firePowerKey],
                mission.firePowerThreshold, mission.firePowerMaxValue, powerBars[0]);
            
            allCompleted &= checkThresholdForCriteriaWithBar(values[maneuverKey],
                mission.maneuverThreshold, mission.maneuverMaxValue, powerBars[1]);

            allCompleted &= checkThresholdForCriteriaWithBar(values[speedKey],
                mission.speedThreshold, mission.speedMaxValue, powerBars[2]);

            allCompleted &= checkThresholdForCriteriaWithBar(values[sizeKey],
                mission.sizeThreshold, mission.sizeMaxValue, powerBars[3]);

            var brickColors = shipSpecification.Core.allColorsOnShip();

            allCompleted &= checkColorCompleted(mission.colorCriteria1, brickColors, requirementLabels[0]);
            allCompleted &= checkColorCompleted(mission.colorCriteria2, brickColors, requirementLabels[1]);
            allCompleted &= checkColorCompleted(mission.colorCriteria3, brickColors, requirementLabels[2]);
            allCompleted &= checkColorCompleted(mission.colorCriteria4, brickColors, requirementLabels[3]);

            checkAndPlayProgressAnimation(values, brickColors);
        }

        // Stored after the wing check, so the next update compares against this ship.
        lastState = currentState;

        completedButton.gameObject.SetActive(allCompleted);

        // Once every criterion is met, the minifig stops responding to clicks.
        minifigScript.setClickable(!allCompleted);

        // Runs after visibility has been updated, so the layout uses the current set of active
        // bars and labels.
        layoutLabels();
    }
   
}
