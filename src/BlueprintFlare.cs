/*
 * Keeps a lens flare parked at the right edge of the view while the blueprint picker is shown, and
 * slides it past the right edge as the picker hides. The picker's visibility is turned into one
 * eased 0-to-1 tween, which is built once and shared. Two subscriptions listen to that tween. One
 * moves the flare and switches the picker canvas, the flare and the child mesh renderers on or
 * off. The other drives the per-frame noise animation.
 */
using UnityEngine;
using UnityEngine.UI;
using UniRx;
using System.Linq;
using MoreLinq;

public class BlueprintFlare : MonoBehaviour {
    const float BLUEPRINT_FLARE_TWEEN_DURATION = 0.135f;
    const float BLUEPRINT_PICKER_THRESHOLD = 0.03f;

    readonly Vector3 m_flareViewportPositionVisible = new Vector3(1f, 0.5f);
    /// <summary>
    /// The x of 1.33 lies past the right edge of the viewport (1.0), so at tween 0 the flare sits
    /// off screen.
    /// </summary>
    readonly Vector3 m_flareViewportPositionOffscreen = new Vector3(1.33f, 0.5f);
    SimplexNoiseGenerator m_noiseGen = new SimplexNoiseGenerator();
    float m_flareNoiseRate = 2.5f;
    float m_flaseScaleMin = 200.0f;
    float m_flareScaleMax = 250;
    float m_flareBrightnessMin = .5f;
    float m_flareBrightnessMax = 1.0f;

    public Camera m_camera;
    public ProFlare m_flare;
    public Canvas m_blueprintPickerCanvas;
    public BlueprintPicker m_blueprintPicker;
    public MeshRenderer m_blueprintFlareOverlay;

    public Material flareOverlayMat;

    IReadOnlyReactiveProperty<float> m_blueprintPickerTween;

    /// <summary>
    /// Uses the assigned camera if there is one, and otherwise the main camera.
    /// </summary>
    public Camera Camera => m_camera != null ? m_camera : Camera.main;
    
    public ProFlare Flare {
        get {
            return m_flare != null
                ? m_flare
                : null;
        }
    }

    /// <summary>
    /// With no canvas assigned, uses the first ancestor of the picker, in the order GetAncestors
    /// yields, that has a Canvas.
    /// </summary>
    public Canvas BlueprintPickerCanvas {
        get {
            return m_blueprintPickerCanvas != null
                ? m_blueprintPickerCanvas
                : m_blueprintPicker.transform.GetAncestors()
                    .Select(x => x.GetComponent<Canvas>())
                    .FirstOrDefault(x => x != null);
        }
    }

    public IReadOnlyReactiveProperty<float> BlueprintPickerTween {
        get {
            if (m_blueprintPickerTween == null) {
                // Maps Visible to 0 or 1 and eases it over 0.135 s. InverseLerp then clamps: eased
                // values up to 0.03 become 0 and values from 0.97 become 1, so the tween reaches
                // its ends before the easing finishes.
                m_blueprintPickerTween = m_blueprintPicker.Visible
                    .Select(x => x ? 1f : 0f)
                    .Interpolate(BLUEPRINT_FLARE_TWEEN_DURATION, x => Mathf.SmoothStep(0f, 1f, x))
                    .Select(x => Mathf.InverseLerp(BLUEPRINT_PICKER_THRESHOLD, 0.97f, x))
                    .DistinctUntilChanged()
                    .ToReadOnlyReactiveProperty()
                    .AddTo(this);
            }
            return m_blueprintPickerTween;
        }
    }

    private void Awake() {
        //instance the material so we can tint it
        if (flareOverlayMat == null) {
            // Clones the overlay's material so the per-frame tint in UpdateFlare doesn't change
            // the shared asset. This is skipped when a material is already assigned.
            Material mat = new Material(m_blueprintFlareOverlay.material);
            m_blueprintFlareOverlay.material = mat;
            flareOverlayMat = mat;
        }
    }

    void Start() {
        StartReactive();
    }

    protected virtual void StartReactive() {

        //placement, then Canvas and flare visibilty 
        BlueprintPickerTween
            .Do(x => {
                // A tween of 1 gives viewport (1, 0.5), and 0 gives (1.33, 0.5); 0.5 gives 1.165.
                // The point is taken along the camera ray at a distance equal to the camera's
                // distance from the world origin.
                transform.position = Camera.ViewportPointToRay(Vector3.Lerp(m_flareViewportPositionVisible, m_flareViewportPositionOffscreen, 1f - x))
                    .GetPoint(Camera.transform.position.magnitude);
            })
            .Select(x => x > 0f)
            .DistinctUntilChanged()
            .Do(x => {
                // Runs only when the tween crosses between 0 and above 0, not on every tween step.
                BlueprintPickerCanvas.enabled = x;
                Flare.enabled = x;
                GetComponentsInChildren<MeshRenderer>().ForEach(y => y.enabled = x);
            })
            .Subscribe()
            .AddTo(this);

        //animate the flare while visible
        BlueprintPickerTween
            .Select(x => x > 0f)
            .DistinctUntilChanged()
            .Select(x => x ? Observable.EveryUpdate().AsUnitObservable() : Observable.Empty<Unit>())
            .Switch()
            .Merge(Observable.EveryUpdate().AsUnitObservable().Take(1))
            .Subscribe(x => UpdateFlare())
            .AddTo(this);
    }
    
    /// <summary>
    /// Runs every frame while the tween is above 0, and the Switch stops it when the tween returns
    /// to 0. The merged single EveryUpdate tick makes it run once even if the picker starts hidden.
    /// Mathf.Lerp clamps 0.5 + noise into 0..1, so the scale stays within 200..250. The squared
    /// term keeps the alpha within 0.5..1.
    /// </summary>
    void UpdateFlare() {
        m_flare.GlobalScale = Mathf.Lerp(m_flaseScaleMin, m_flareScaleMax, 0.5f + m_noiseGen.coherentNoise(Time.time * m_flareNoiseRate, 100.0f, 100, 3, 25, 0.5f, 2f, 0.9f));
        m_flare.GlobalTintColor = new Color(m_flare.GlobalTintColor.r, m_flare.GlobalTintColor.g, m_flare.GlobalTintColor.b, Mathf.Lerp(m_flareBrightnessMin, m_flareBrightnessMax, Mathf.Pow(0.5f + m_noiseGen.coherentNoise(50f, Time.time * m_flareNoiseRate, 100.0f, 3, 25, 0.5f, 2f, 0.9f), 2f)));
        // Perlin output is scaled into roughly 0.6..1.0 for the overlay's alpha.
        float val = Mathf.PerlinNoise((Time.time * 5f), 0f) * 0.4f + 0.6f;
        flareOverlayMat.SetColor("_Color", new Color(0.0f, 0.09f, 0.3f,val));
    }

}
