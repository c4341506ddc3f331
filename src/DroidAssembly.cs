using System;
using UniRx;
using UnityEngine;
using UnityEngine.UI;
using ArabicSupport;
using System.Linq;
public class DroidAssembly : MonoBehaviour
{
    const float FORCE_DURATION = 3.5f;
    const float VIGNETTE_POWER_THRESHOLD = 0.05f;

    public delegate void OnDroidAssembledEvent();
    public event OnDroidAssembledEvent OnDroidAssembled;

    public ReactiveTouch touch;
    public FloatReactiveProperty power = new FloatReactiveProperty(0);
    public Transform gravityDir;

    public DroidPart[] parts;

    public RectTransform forceCanvas;
    public Transform forceFocusPoint;
    public Material droidBlueMaterial, droidDefaultMaterial;
    public Transform droidPieces, droidModel;

    public RawImage vignette;
    Material _vignetteMaterial;
    int? _vignetteShaderPowerId;

    public Transform progressBarTransform;
    public RawImage progressBarImage;
    public Texture2D progressBarTextureDefault;
    Material _progressBarMaterial;

    public RawImage progressBarOutlineImage;
    float _progressBarOutlineTargetAlpha;
    Material _progressBarOutlineMaterial;

    int? _progressPropertyId;

    ProgressShaderController _progressShaderController;

    [Range(0,1)]
    
    public float shakeIntensity2d = 0.5f;
    public Transform cameraZoomPoint;
    BoolReactiveProperty isBuilding = new BoolReactiveProperty(true);

    Vector3 cameraStartPoint;

    Color _mainColor;

    public DroidSpinner droidSpinner;
    public Camera droidAssemblyCamera;
    public Transform cameraContainer;

    AudioSource increaseSound;
    AudioSource decreaseSound;

    public GameObject forceHands;
    public Animator animatorController;
    bool animating;

    // Start is called before the first frame update
    void Start()
    {
        SoundManager.instance.playSoundDelayed(SoundEvent.DROID_BREAKS, 0.7f);
        SoundManager.instance.playSoundDelayed(SoundEvent.DROID_HOLOGRAM_APPEARS, 0.7f);

        _mainColor = vignette.material.color;
        // Gravity points opposite the helper transform's up direction, and the helper mesh is
        // hidden since it only marks the direction.
        Physics.gravity = -gravityDir.up.normalized * 10f;
        gravityDir.GetComponent<MeshRenderer>().enabled = false;

        cameraStartPoint = droidAssemblyCamera.transform.position;
        increaseSound = SoundManager.instance.getAudioSource(SoundEvent.DROID_ASSEMBLY_START);
        decreaseSound = SoundManager.instance.getAudioSource(SoundEvent.DROID_ASSEMBLY_FAILED);
        SoundManager.instance.playSoundDelayed(SoundEvent.DROID_SPINNER, 0.7f);
        StartReactive();

       
    }

    IReadOnlyReactiveProperty<bool> _showHands;

    /// <summary>
    /// Returns a reference to a ReadOnlyReactiveProperty of a boolean value
    /// that determines whether the hands should appear over the droid.
    /// 
    /// The value is true if the user is using the force on the screen.
    /// </summary>
    /// <returns></returns>
    public IReadOnlyReactiveProperty<bool> ShowHands => _showHands ?? (_showHands =
                    LeakTrackingRx.Track(touch.MouseActive.DistinctUntilChanged()).ToReadOnlyReactiveProperty().AddTo(this));
    
    IReadOnlyReactiveProperty<float> _amount;

    /// <summary>
    /// Returns a reference to a ReadOnlyReactiveProperty of a float value
    /// that reprsents the amount of "interpolation" performed on the hand.
    /// 
    /// From 0 to 1, the value must represent the "intensity" of the Force Assembly
    /// hand on the screen.
    /// 
    /// If the value is 1 it means that the user is using the force pointer to
    /// assemble in the droid. If it is 0 it means the user never used it over the droid.
    /// 
    /// Notice that the value might never reach 0 or 1, due to the interpolation,
    /// but it will be close enough so you can decide the appearance of the hand
    /// based on where the float value is intervalized in the 0-1 range.
    /// 
    /// </summary>
    /// <returns></returns>
    public IReadOnlyReactiveProperty<float> Amount => _amount ?? (_amount =
                    LeakTrackingRx.Track(InterpolateRx.Interpolate(ShowHands.Select(x => x ? 1f : 0f), 1f, x => 0.5f - 0.5f * Mathf.Cos(Mathf.PI * x)).DistinctUntilChanged())
                    .ToReadOnlyReactiveProperty().AddTo(this));

    
    /// <summary>
    /// Starts listening for events using ReactiveX.
    /// </summary>
    void StartReactive()
    {
        /// When mouse is down, build the droid. When it isn't
        /// let it fall apart.
        LeakTrackingRx.Track(
            Observable.EveryUpdate()
            .Where(x => power.Value < 1)
            .Where(x => isBuilding.Value)
            .CombineLatest(touch.MouseActive.Where(x => isBuilding.Value)
            .Select(x => new { to = touch.MouseActive.Value && isBuilding.Value ? 1f : 0f, from = power.Value, startTime = Time.time, duration = FORCE_DURATION }), (update, interpolation) => interpolation)
            .Select(x => {
                // The build window scales with the distance still to cover, so a full 0 to 1 build
                // takes FORCE_DURATION seconds, while resuming from 0.6 needs only 0.4 * 3.5 = 1.4
                // seconds to reach 1.
                float progress = Mathf.InverseLerp(x.startTime, x.startTime + x.duration * Mathf.Abs(x.from - x.to), Time.time);
                // SmoothStep eases from the power captured at the touch change toward 1 or 0, so a
                // new touch or release resumes from the current value instead of jumping.
                return Mathf.SmoothStep(x.from, x.to, progress);
            })
        )
        .Subscribe(x => power.Value = x)
        .AddTo(this);

        /// When the user starts touching, the fragments of the droid are frozen so they can be pulled together.
        LeakTrackingRx.Track(touch.MouseActive.Where(x => x))
        .Subscribe(x => parts.ToList().ForEach(y => { 
            var rg = y.startPiece.GetComponent<Rigidbody>();
            rg.velocity = Vector3.zero;
            rg.isKinematic = true;
            rg.useGravity = false;
        }))
        .AddTo(this);

        
        /// The progress bar where the numbers appear must appear where the user last touched on the screen.
        LeakTrackingRx.Track(touch.LastPosition)
        .Subscribe(x => {
            progressBarTransform.position = x;
        })
        .AddTo(this);

        /// Plays sound when it is building
        var buildSound = touch.MouseActive.Where(x => isBuilding.Value).SkipWhile(x => Time.timeSinceLevelLoad < 0.5f).DistinctUntilChanged();
        LeakTrackingRx.Track(buildSound)
        .Subscribe(x => {
            if (x)
            {
                SoundManager.instance.playSound(SoundEvent.DROID_ASSEMBLY_START);
                SoundManager.instance.stopSound(SoundEvent.DROID_ASSEMBLY_FAILED);
            } else
            {
                // The break and failure sounds play only when more than a fifth of the build is
                // lost.
                if (power.Value > 0.2f) {
                    SoundManager.instance.playSound(SoundEvent.DROID_BREAKS);
                    SoundManager.instance.playSound(SoundEvent.DROID_ASSEMBLY_FAILED);
                }

                SoundManager.instance.stopSound(SoundEvent.DROID_ASSEMBLY_START);
            }
        })
        .AddTo(this);

        /// When the droid falls down, it explodes if the user stopped trying.
        LeakTrackingRx.Track(touch.MouseActive.Where(x => !x))
        .Subscribe(x => {
            // On release, physics takes the parts back; they are only blown apart when the build
            // was past a quarter, so a short tap just lets them drop.
            parts.ToList().ForEach(y => {
                float explosionRadius = 1.15f;
                float explosionForce = 1350;
                var rg = y.startPiece.GetComponent<Rigidbody>();
                rg.isKinematic = false;
                rg.useGravity = true;
                if (power.Value > 0.25f) {
                    rg.AddExplosionForce(explosionForce, droidModel.position, explosionRadius, 0);
                }
            });
        })
        .AddTo(this);

        /// Be reactive when power changes
        LeakTrackingRx.Track(power)
        .Subscribe(x => {
            /// Change zoom based on power
            ApplyVignette(x);
            ApplyProgress(x);
            ApplyRumble(x);
            UpdateZoom(x);
        })
        .AddTo(this);


        /// If the player is building the droid
        LeakTrackingRx.Track(power.Where(x => isBuilding.Value))
        .Subscribe(x =>
        {
            /// Change the power based on pointer
            if (touch.MouseActive.Value)
            {
                UpdateParts(x);
            }
            // Opacity doubles the power, so the blue material reaches full opacity at half
            // progress.
            droidBlueMaterial.SetFloat("_Opacity", power.Value * 2);
        })
        .AddTo(this);

        /// when the power reaches 100% save the fact that the droid has been assembled
        LeakTrackingRx.Track(power.Select(x => x == 1).DistinctUntilChanged().Where(x => x))
        .Subscribe(x =>
        {
            // Clearing isBuilding first stops the build stream and starts the decay stream below
            // before the rest of the finish runs.
            isBuilding.Value = false;
            forceCanvas.gameObject.SetActive(false);
            GameStateManager.instance.setDroidAssebled(true);
            droidAssemblyCamera.enabled = false;
            forceCanvas.gameObject.SetActive(false);
            droidSpinner.stopRotating();
            // This throws if nobody has subscribed to OnDroidAssembled.
            OnDroidAssembled();
            SoundManager.instance.playSound(SoundEvent.DROID_ASSEMBLY_COMPLETE);
            SoundManager.instance.stopSound(SoundEvent.DROID_ASSEMBLY_START);
            SoundManager.instance.stopSound(SoundEvent.DROID_ASSEMBLY_FAILED);
            SoundManager.instance.stopSound(SoundEvent.DROID_SPINNER);
            AnalyticsManager.Instance.LogEvent(
                AnalyticsManager.EVENT_BUILD_DROID, null, true, true
                );
        })
        .AddTo(this);

        LeakTrackingRx.Track(Amount)
        .Subscribe(value =>
        {
            // The 0.1 threshold with the animating flag fires each animator trigger only once per
            // crossing.
            if (value <= 0.1)
            {
                if (animating)
                {
                    animatorController.SetTrigger("forceStop");
                    animating = false;
                }
            }
            else if(value > 0.1 && !animating)
            {
                animatorController.SetTrigger("forceStart");
                animating = true;
            }
            // The hands rise from y -20 to -5 as Amount goes from 0 to one third, and keep
            // climbing past that since Lerp is unclamped only in the input scale, here clamped by
            // Mathf.Lerp to -5.
            forceHands.transform.position = new Vector3(forceHands.transform.position.x, Mathf.Lerp(-20, -5, value * 3), forceHands.transform.position.z);
        })
        .AddTo(this);

        LeakTrackingRx.Track(isBuilding.Where(x => !x))
        .Subscribe(x => {
            if(progressBarImage != null)
            {
                progressBarImage.enabled = false;
                progressBarOutlineImage.enabled = false;
            }
            droidPieces.gameObject.SetActive(false);
            droidModel.gameObject.SetActive(false);
        })
        .AddTo(this);

        // After the build ends, power eases toward 0 every frame, which winds down the vignette,
        // zoom, shake and sound volume through the power subscription.
        LeakTrackingRx.Track(Observable.EveryUpdate()
        .CombineLatest(isBuilding.Where(x => !x), (update, building) => update).Select(x => Mathf.Lerp(power.Value, 0, Time.deltaTime * 0.85f)))
        .Subscribe(x => power.Value = x)
        .AddTo(this);           

    }

    void UpdateZoom(float power)
    {
        droidAssemblyCamera.transform.position = Vector3.Lerp(cameraStartPoint, cameraZoomPoint.position, Mathf.Clamp01(power));
    }

    /// <summary>
    /// Moves the droid parts towards their assembled pose.
    /// </summary>
    /// <param name="power">A value between 0 and 1</param>
    void UpdateParts(float power)
    {
        parts.ToList().ForEach(x =>
        {
            // Lerp by Time.deltaTime covers a fixed share of the remaining gap each frame, so
            // parts slow down as they approach their assembled pose.
            x.startPiece.position = Vector3.Lerp(x.startPiece.position, x.endPiece.position, Time.deltaTime);
            x.startPiece.rotation = Quaternion.Slerp(x.startPiece.rotation, x.endPiece.rotation, Time.deltaTime);
        });
    }


    // Update is called once per frame
    void Update()
    {
    }

    private void LateUpdate()
    {
        // Shake strength grows with power and is cast to Vector2, so the container shakes only in
        // x and y.
        cameraContainer.position = (Vector2)CameraShake.GetShakeVector(25, 0.95f, 3, 0.5f * power.Value * shakeIntensity2d);
    }

    void ApplyVignette(float power)
    {
        Material material = vignette != null ? vignette.material : null;
        if (material != null) {
            if (_vignetteMaterial == null) {
                // Replacing the shared material with a copy keeps SetFloat from changing every
                // other user of that material.
                _vignetteMaterial = vignette.material = new Material(material);
            }
            if (_vignetteShaderPowerId == null) {
                _vignetteShaderPowerId = Shader.PropertyToID("_Power");
            }
            // The main color's alpha scales the vignette, so power 1 reaches only that alpha.
            _vignetteMaterial.SetFloat(_vignetteShaderPowerId.Value, power*_mainColor.a);
        }
    }

    public ProgressShaderController ProgressShaderController
    {
        get
        {
            if(_progressShaderController == null && progressBarImage != null)
            {
                _progressShaderController = ProgressShaderController.Prepare(progressBarImage.gameObject);
            }
            return _progressShaderController;
        }
    }
    public float Progress
    {
        get {
            var progressShaderController = this.ProgressShaderController;
            return progressShaderController != null ? progressShaderController.Progress.Value : 0;
        }
        set
        {
            var progressShaderController = this.ProgressShaderController;
            if(progressShaderController != null)
            {
                progressShaderController.Progress.Value = value;
            }
        }
    }

    // Apply progress to the shader, fill the widget based on progress
    void ApplyProgress(float power)
    {
        if(progressBarImage != null)
        {
            Progress = power;
            // prepare progressBarMaterial
            if (progressBarImage.material != null || _progressBarMaterial != null)
            {
                if (_progressBarMaterial == null)
                {
                    _progressBarMaterial = ProgressShaderController.material;
                }
            }

            // initialize progressBarOutlineMaterial to ensure color control of outline
            if (progressBarOutlineImage.material != null || _progressBarOutlineMaterial != null)
            {
                if (_progressBarOutlineMaterial == null)
                {
                    _progressBarOutlineMaterial = progressBarOutlineImage.material = new Material(progressBarOutlineImage.material);
                    // The outline's target alpha comes from the progress bar material, which must
                    // be set up by the step above.
                    _progressBarOutlineTargetAlpha = _progressBarMaterial.color.a;
                }

                // set up alpha based on progress, the square root makes the outline appear early
                var percentageTransition = Mathf.SmoothStep(0, 1, Mathf.Sqrt(power * 92));

                // adjust alpha and apply it to the progressBarOutlineMaterial
                _progressBarOutlineMaterial.color = new Color(
                    _progressBarOutlineMaterial.color.r,
                    _progressBarOutlineMaterial.color.g,
                    _progressBarOutlineMaterial.color.b,
                    _progressBarOutlineTargetAlpha * percentageTransition
                );

                var texture = progressBarTextureDefault;
                if (progressBarImage.texture != texture) {
                    progressBarImage.texture = texture;
                }
            }
        }
    }

    void ApplyRumble(float power)
    {
        // Volume maps power 0..1 to 0.5..1.
        float volume = Mathf.Clamp01(power * 0.5f) + 0.5f;
        if(increaseSound != null && increaseSound.isPlaying)
        {
            increaseSound.volume = volume;
        }
        if (decreaseSound != null && decreaseSound.isPlaying)
        {
            decreaseSound.volume = volume;
        }
    }



    public void hideDroid()
    {
        droidModel.gameObject.SetActive(false);
    }

    private void OnDrawGizmos()
    {
        if (cameraZoomPoint != null)
        {
            Gizmos.color = Color.blue;
            Gizmos.DrawLine(droidAssemblyCamera.transform.position, cameraZoomPoint.position);
        }
    }
}
