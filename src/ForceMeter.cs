/*
 * Animates a force-points bar and level badge, counting the displayed number up from the points
 * held before the latest acquisition to the current total each time the meter is enabled.
 * updateForceMeter starts a one-second tween that calls updatePoints at every step. updatePoints
 * resizes the bar within the current level's point range, and when the count crosses into a new
 * level it swaps the badge sprites and runs the spin, circle and title animations. The static
 * previousForceLevel holds the last shown level. showInfoScreen blocks camera swiping and the
 * optional menus until the info screen it opens is destroyed.
 */
using UnityEngine;

using UnityEngine.UI;

/// <summary>
/// Controls the Force Meter found in <see cref="WardersMap"/> <see cref="DroidsMap"/> and <see cref="VehiclesMap"/>.
/// </summary>
public class ForceMeter : MonoBehaviour {

    public CameraSwipeController cameraSwipeController;
    public DroidMenu droidMenu;

    public MissionsOverviewController missionOverviewController;

    public Text forceNumber;
	public Text forceTitle;

    public Image badgeIcon;
    public Image badgeFrame;
    public Image badgeCircle;

    public Image animationIcon;
    
    public Image infoIcon;

    public RectTransform forceBarTransform;

    public AudioSource levelupSound;

    /// <summary>
    /// Static, so every ForceMeter instance shares it. updateForceMeter resets it before each
    /// count-up, and updatePoints compares against it to detect a level change.
    /// </summary>
    private static ForceLevel previousForceLevel;

    /// <summary>
    /// Bar width bounds: an empty level still shows 30 units and a full one shows 900.
    /// </summary>
    private float minWidth = 30.0f;
    private float maxWidth = 900.0f;

    void OnEnable()
    {
        updateForceMeter();
    }

    
    /// <summary>
    /// Updates the force meter.
    /// </summary>
    public void updateForceMeter()
    {
        badgeCircle.gameObject.SetActive(false);
        animationIcon.gameObject.SetActive(false);

        // Points before the latest acquisition. For example, a total of 500 with 200 acquired
        // starts the count at 300.
        int previousPoints = ForcePointsManager.Instance.totalForcePoints() - ForcePointsManager.Instance.getAcquiredPoints();

        previousForceLevel = ForcePointsManager.Instance.forceLevelForPoints(previousPoints);

        badgeFrame.sprite = previousForceLevel.badgeFrameSprite;
        badgeIcon.sprite = previousForceLevel.badgeIconSprite;
        infoIcon.sprite = previousForceLevel.iconSprite;
        forceTitle.text = previousForceLevel.displayName.ToUpper();

        // The sound plays only when some points were acquired, so there is something to count up.
        if (previousPoints != ForcePointsManager.Instance.totalForcePoints())
            SoundManager.instance.playSound(SoundEvent.FORCE_METER_INCREASE);

        LeanTween.value(this.gameObject, x =>
        {
            updatePoints((int)x);
        }, previousPoints, ForcePointsManager.Instance.totalForcePoints(), 1.0f).setEase(LeanTweenType.easeOutQuad);
    }

    private void updatePoints(int points)
    {
        forceNumber.text = points.ToString();

        ForceLevel currentLevel = ForcePointsManager.Instance.forceLevelForPoints(points);
        ForceLevel nextLevel = ForcePointsManager.Instance.nextForceLevel(currentLevel); //If user is at max level points the same.

        // The fill is the share of the way from this level's threshold to the next; at max level
        // both thresholds are equal and the bar is full.
        float normalValue = nextLevel == currentLevel ? 1 : (points - currentLevel.requiredPoints) / (float)(nextLevel.requiredPoints - currentLevel.requiredPoints);
        normalValue = Mathf.Clamp(normalValue, 0, 1);

        // Maps the fill onto the width range. For example, 200 points between thresholds of 100
        // and 300 gives 0.5 * 870 + 30 = 465.
        forceBarTransform.sizeDelta = new Vector2(normalValue * (maxWidth - minWidth) + minWidth, forceBarTransform.sizeDelta.y);

        ForceLevel newLevel = ForcePointsManager.Instance.forceLevelForPoints(points);

        if (previousForceLevel != newLevel)
        {
            previousForceLevel = newLevel;
            badgeFrame.sprite = newLevel.badgeFrameSprite;
            badgeIcon.sprite = newLevel.badgeIconSprite;
            infoIcon.sprite = newLevel.iconSprite;

            // Both overlays start invisible. updateBadgeCircle sets their alpha once its delayed
            // tween begins, 0.48 seconds in.
            badgeCircle.gameObject.SetActive(true);
            animationIcon.gameObject.SetActive(true);
            badgeCircle.canvasRenderer.SetAlpha(0);
            animationIcon.canvasRenderer.SetAlpha(0);

            float duration = 0.8f;

            animationIcon.sprite = newLevel.badgeIconSprite;

            forceTitle.CrossFadeAlpha(0, 0.3f, true);

            // Spins the badge frame two full turns about its Y axis over 0.8 seconds.
            LeanTween.value(this.gameObject, x =>
            {
                updateBadgeRotation(x);
            }, 0, 720, duration).setEase(LeanTweenType.easeOutQuad);

            LeanTween.value(this.gameObject, x =>
            {
                updateBadgeCircle(x);
            }, 0, 1, duration).setEase(LeanTweenType.easeInOutSine).setDelay(duration * 0.6f).setOnComplete(completedBadgeAnimation);

            // This zero-length tween serves only as a timer. After 0.75 seconds, by which point
            // the 0.3-second fade-out has finished, it shows the new level name and fades the
            // title back in.
            LeanTween.value(this.gameObject, x =>
            {

            }, 0, 0, 0).setDelay(0.75f).setOnComplete(x =>
            {
                forceTitle.text = newLevel.displayName.ToUpper();
                forceTitle.CrossFadeAlpha(1, 0.3f, true);
            });
            levelupSound.Play();
        }
    }

    private void completedBadgeAnimation()
    {
        badgeCircle.gameObject.SetActive(false);
        animationIcon.gameObject.SetActive(false);
    }

    private void updateBadgeRotation(float rotation)
    {
        badgeFrame.rectTransform.localRotation = Quaternion.Euler(new Vector3(0, rotation, 0));
    }

    private void updateBadgeCircle(float value)
    {
        // Over the tween, scale grows from 0.7 to 2.7, while alpha falls from 0.5 and reaches zero
        // at a value of about 0.71.
        float scale = value * 2 + 0.7f;
        float alpha = -value * value + 0.5f;

        badgeCircle.rectTransform.localScale = new Vector3(scale, scale, 1);
        animationIcon.rectTransform.localScale = new Vector3(scale, scale, 1);
        badgeCircle.canvasRenderer.SetAlpha(alpha);
        animationIcon.canvasRenderer.SetAlpha(alpha);
    }

    /// <summary>
    /// Starts to show the force meter info.
    /// </summary>
    public void showInfoScreen()
    {
        // Swiping and the optional menus stay blocked until the info screen is destroyed, when its
        // callback restores them.
        cameraSwipeController.enabled = false;
        if (droidMenu != null)
            droidMenu.canBeShown = false;

        if (missionOverviewController != null)
            missionOverviewController.menuUp = true;

        ForceMeterInfo.showForceMeterInfo().OnDestroyCallBack = () =>
        {
            cameraSwipeController.enabled = true;

            if (droidMenu != null)
                droidMenu.canBeShown = true;
            if (missionOverviewController != null)
                missionOverviewController.menuUp = false;


        };
    }

    /// <summary>
    /// Test metter feature.
    /// </summary>
	public void testMeter() {
		// Adds 1200 points and reruns the count-up animation.
		ForcePointsManager.Instance.addForcePoints(1200);
		updateForceMeter();
	}
}
