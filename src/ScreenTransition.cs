using System;
using System.Collections;
using System.Linq;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Covers the screen while a scene changes. PrepareTransition captures the scene being left,
/// Display puts the capture over the whole screen, and PlayAsync fades it out over the new scene,
/// then destroys the transition. Fading uses unscaled time, because loads pause time.
/// </summary>
public class ScreenTransition : MonoBehaviour
{
    public const string DEFAULT_PREFAB = "Prefabs/ScreenTransition";
    public const int SORTING_ORDER = 1000;

    public ScreenTransitionCaptureMode captureMode = ScreenTransitionCaptureMode.RenderCameras;
    public float duration = 0.5f;
    public Color color = Color.black;

    private RenderTexture capture;
    private CanvasGroup overlay;

    /// <summary>
    /// Emits exactly one new transition, made from transitionOverride, else from the
    /// Prefabs/ScreenTransition resource, else with the defaults above, and then completes.
    /// Without cameras, all enabled cameras are captured in depth order.
    /// </summary>
    public static IObservable<ScreenTransition> PrepareTransition(ScreenTransition transitionOverride,
        ScreenTransitionCaptureMode? captureModeOverride, Camera[] transitionCameras, float? durationOverride = null)
    {
        return Observable.Defer(() =>
        {
            ScreenTransition template = transitionOverride != null ? transitionOverride : Resources.Load<ScreenTransition>(DEFAULT_PREFAB);
            ScreenTransition transition = template != null
                ? Instantiate(template)
                : new GameObject("ScreenTransition").AddComponent<ScreenTransition>();
            transition.gameObject.SetActive(true);
            if (captureModeOverride.HasValue)
                transition.captureMode = captureModeOverride.Value;
            if (durationOverride.HasValue)
                transition.duration = durationOverride.Value;
            if (transition.captureMode == ScreenTransitionCaptureMode.RenderCameras)
                transition.Capture(transitionCameras);
            return Observable.Return(transition);
        });
    }

    private void Capture(Camera[] cameras)
    {
        if (cameras == null || cameras.Length == 0)
            cameras = FindObjectsOfType<Camera>().Where(x => x.enabled && x.gameObject.activeInHierarchy).OrderBy(x => x.depth).ToArray();

        capture = new RenderTexture(Screen.width, Screen.height, 24);
        foreach (Camera cam in cameras.Where(x => x != null))
        {
            RenderTexture target = cam.targetTexture;
            cam.targetTexture = capture;
            cam.Render();
            cam.targetTexture = target;
        }
    }

    /// <summary>
    /// Puts the capture, or the plain colour, in front of everything on screen.
    /// </summary>
    public void Display()
    {
        if (overlay != null)
            return;

        GameObject canvasObject = new GameObject("ScreenTransitionOverlay", typeof(RectTransform));
        canvasObject.transform.SetParent(transform, false);
        Canvas canvas = canvasObject.AddComponent<Canvas>();
        canvas.renderMode = RenderMode.ScreenSpaceOverlay;
        canvas.sortingOrder = SORTING_ORDER;
        overlay = canvasObject.AddComponent<CanvasGroup>();
        overlay.alpha = 1f;

        GameObject imageObject = new GameObject("Capture", typeof(RectTransform));
        imageObject.transform.SetParent(canvasObject.transform, false);
        RectTransform rect = imageObject.GetComponent<RectTransform>();
        rect.anchorMin = Vector2.zero;
        rect.anchorMax = Vector2.one;
        rect.offsetMin = Vector2.zero;
        rect.offsetMax = Vector2.zero;
        RawImage image = imageObject.AddComponent<RawImage>();
        image.texture = capture;
        image.color = capture != null ? Color.white : color;
    }

    /// <summary>
    /// Fades the overlay out over duration seconds of real time, then destroys the transition
    /// and its capture.
    /// </summary>
    public IEnumerator PlayAsync()
    {
        Display();
        float elapsed = 0f;
        while (elapsed < duration)
        {
            overlay.alpha = 1f - elapsed / duration;
            yield return null;
            elapsed += Time.unscaledDeltaTime;
        }
        overlay.alpha = 0f;
        Destroy(gameObject);
    }

    void OnDestroy()
    {
        if (capture != null)
            Destroy(capture);
    }
}
