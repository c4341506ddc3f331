/*
 * Drives one connector sprite's texture and alpha from reactive selection, fill and attachment
 * state, and keeps selection exclusive among its segment's connectors. Start copies the sprite
 * material, reads its base alpha, wires the reactive pipelines and then snaps the alpha; after
 * that, FixedUpdate eases SelfAlpha toward a target on each physics step. The derived alpha and
 * ancestry properties are built lazily on first access, cached in private fields and tied to this
 * component's lifetime with AddTo. ParentSelected follows the nearest ConnectorContainer ancestor
 * and re-subscribes whenever the transform parent changes, so selection spreads down through
 * nested connectors.
 */
using System;
using UniRx;
using UniRx.Triggers;
using UnityEngine;
using System.Linq;


[DisallowMultipleComponent]
public class ConnectorContainer : MonoBehaviour {
  public const float TARGET_FILTER_ALPHA = .11f;
  public const float FILTER_ALPHA = .185f;
  /// <summary>
  /// Alphas are rounded to steps of 1/50 before they reach the material, so 0.517 becomes 0.52 and
  /// tiny per-step easing changes do not rewrite the color.
  /// </summary>
  private const float ALPHA_PRECISION = 50f;

  public ModelSegment parentSegment;
  public GameObject sprite;
  public ModelTypeSprite typeSprite;
  public SpriteSettings settings;
  public bool selectable;
  public bool alphaFadeWhenDeselected = true;
  public bool alphaFadeWhenFilled = true;

  public BoolReactiveProperty SelectionAllowed = new BoolReactiveProperty(true);
  public BoolReactiveProperty Selected = new BoolReactiveProperty();
  public BoolReactiveProperty Filled = new BoolReactiveProperty();
  public BoolReactiveProperty Attached = new BoolReactiveProperty();
  public FloatReactiveProperty SelfAlpha = new FloatReactiveProperty(1f);
  public FloatReactiveProperty InheritedSelectedAlpha = new FloatReactiveProperty(1f);
  public FloatReactiveProperty InheritedDeselectedAlpha = new FloatReactiveProperty(1f);

  // derived from SelectionAllowed
  public IReadOnlyReactiveProperty<float> AllowedSelectionAlpha {
    get {
      if (_allowedSelectionAlpha != null) { return _allowedSelectionAlpha; }
      // Maps the allowed flag to 1 or 0 and passes it through Interpolate. It then remaps
      // 0.05–0.95 onto 0–1 with smoothstep, so anything below 0.05 reads as hidden and anything
      // above 0.95 as fully shown.
      return _allowedSelectionAlpha = SelectionAllowed
        .Select(x => x ? 1f : 0f)
        .DistinctUntilChanged()
        .Interpolate(.75f, x => x, 0f)
        .Select(x => Mathf.SmoothStep(0f, 1f, Mathf.InverseLerp(.05f, .95f, x)))
        .DistinctUntilChanged()
        .Track()
        .ToReadOnlyReactiveProperty()
        .AddTo(this);
    }
  }
  // derived from SelfAlpha and InheritedSelectedAlpha
  public IReadOnlyReactiveProperty<float> SelectedAlpha {
    get {
      if (_selectedAlpha != null) { return _selectedAlpha; }
      var combined = this.SelfAlpha.CombineLatest(this.InheritedSelectedAlpha, (self, inherited) => self * inherited);
      // The result is allowed × self × inherited, for example 1 × 0.5 × 0.8 = 0.4. It reads 1
      // until the sources emit.
      return _selectedAlpha = this.AllowedSelectionAlpha.CombineLatest(combined, (allowed, alpha) => allowed * alpha)
        .ToReadOnlyReactiveProperty(1f)
        .AddTo(this);
    }
  }
  // derived from SelfAlpha and InheritedDeselectedAlpha
  public IReadOnlyReactiveProperty<float> DeselectedAlpha {
    get {
      if (_deselectedAlpha != null) { return _deselectedAlpha; }
      var combined = this.SelfAlpha.CombineLatest(this.InheritedDeselectedAlpha, (self, inherited) => self * inherited);
      // Same product as SelectedAlpha, but using the inherited deselected alpha.
      return _deselectedAlpha = this.AllowedSelectionAlpha.CombineLatest(combined, (allowed, alpha) => allowed * alpha)
        .ToReadOnlyReactiveProperty(1f)
        .AddTo(this);
    }
  }

  public IReadOnlyReactiveProperty<ConnectorContainer> Parent {
    get {
      if (_parent != null) { return _parent; }
      // Return fires once at once, so the parent is resolved on first access and not only after a
      // reparent. The first ancestor from GetAncestors that carries a ConnectorContainer wins, or
      // null if none does.
      return _parent = Observable.Merge(
          Observable.Return(Unit.Default),
          this.OnTransformParentChangedAsObservable()
        )
        .Select(x => this.transform.GetAncestors().Select(y => y.GetComponent<ConnectorContainer>()).FirstOrDefault(y => y != null))
        .DistinctUntilChanged()
        .Track()
        .ToReadOnlyReactiveProperty()
        .AddTo(this);
    }
  }

  /// <summary>
  /// Feeds ParentSelected. It is completed in OnDestroy.
  /// </summary>
  private readonly Subject<bool> _parentSelectedSubject = new Subject<bool>();
  // emits true if any ancestor is selected
  public IReadOnlyReactiveProperty<bool> ParentSelected {
    get {
      if (_parentSelected != null) { return _parentSelected; }
      _parentSelected = _parentSelectedSubject.DistinctUntilChanged().Track().ToReadOnlyReactiveProperty().AddTo(this);
      this.Parent.Track().Subscribe(parent => {
        // Drop the old parent's subscription before following the new one, so a former parent's
        // selection no longer leaks in.
        if (_parentSelectedSubscription != null) {
          _parentSelectedSubscription.Dispose();
          _parentSelectedSubscription = null;
        }
        if (parent != null) {
          _parentSelectedSubscription = parent.SelectedInAncestry.Track().Subscribe(x => _parentSelectedSubject.OnNext(x)).AddTo(this);
        } else {
          // With no container ancestor, nothing above can be selected.
          _parentSelectedSubject.OnNext(false);
        }
      }).AddTo(this);
      return _parentSelected;
    }
  }

  // emits true if this or any ancestor is selected
  public IReadOnlyReactiveProperty<bool> SelectedInAncestry {
    get {
      if (_selectedInAncestry != null) { return _selectedInAncestry; }
      // Reading ParentSelected here triggers its lazy wiring to the parent chain.
      return _selectedInAncestry = this.Selected.CombineLatest(this.ParentSelected, (s1, s2) => s1 || s2)
        .DistinctUntilChanged()
        .Track()
        .ToReadOnlyReactiveProperty()
        .AddTo(this);
    }
  }

  int ColorVisibleId {
    get {
      if (!_colorVisibleId.HasValue) {
        // The shader property id is looked up once and then cached.
        _colorVisibleId = Shader.PropertyToID("_Color");
      }
      return _colorVisibleId.Value;
    }
  }

  public float baseAlphaVisible = 1f;

  /// <summary>
  /// Eased target that SelfAlpha chases. Inside Interpolate, a local of the same name holds the raw
  /// 0-or-1 goal.
  /// </summary>
  private float targetAlpha = 1f;

  private IReadOnlyReactiveProperty<float> _allowedSelectionAlpha;
  private IReadOnlyReactiveProperty<float> _selectedAlpha;
  private IReadOnlyReactiveProperty<float> _deselectedAlpha;
  private IReadOnlyReactiveProperty<ConnectorContainer> _parent;
  private IDisposable _parentSelectedSubscription;
  private IReadOnlyReactiveProperty<bool> _parentSelected;
  private IReadOnlyReactiveProperty<bool> _selectedInAncestry;
  int? _colorVisibleId;
  Material _spriteMaterial;

  private void Start () {
    if (sprite != null) {
      var renderer = sprite.GetComponent<MeshRenderer>();
      // Each connector gets its own material copy, so its alpha and texture changes don't touch
      // other sprites that started from the same material. After this assignment, sharedMaterial
      // refers to that copy.
      renderer.material = _spriteMaterial = new Material(renderer.sharedMaterial);
      baseAlphaVisible = renderer.sharedMaterial.GetColor(ColorVisibleId).a;
    }
    StartReactive();
    // A filter alpha of 1 makes both Lerps jump straight to the target, so the sprite starts at
    // its final alpha.
    Interpolate(true);
  }
  protected virtual void StartReactive () {
    if (sprite != null) {
      var renderer = sprite.GetComponent<MeshRenderer>();
      Observable.CombineLatest(
          Selected.DistinctUntilChanged(),
          Filled.DistinctUntilChanged()
        )
        .CombineLatest(
          Observable.CombineLatest(
            SelectedAlpha.Select(y => Mathf.Round(y * ALPHA_PRECISION) / ALPHA_PRECISION).DistinctUntilChanged(),
            DeselectedAlpha.Select(y => Mathf.Round(y * ALPHA_PRECISION) / ALPHA_PRECISION).DistinctUntilChanged()
          ),
          (texStates, alphaStates) => {
            var selected = texStates[0];
            var filled = texStates[1];
            Texture texture;
            // Filled connectors use the settings' configure textures, unfilled ones the type
            // sprite's. Selection picks the active variant and also the alpha source.
            if (filled) {
              texture = selected ? settings.configureTextureActive : settings.configureTextureDefault;
            } else {
              texture = selected ? typeSprite.textureActive : typeSprite.textureDefault;
            }
            return new {
              texture = texture,
              alpha = selected ? alphaStates[0] : alphaStates[1],
            };
          }
        )
        .DistinctUntilChanged()
        .Select(x => {
          var mat = renderer.sharedMaterial;
          var color = mat.GetColor(ColorVisibleId);
          // Alpha is scaled from the material's original alpha, so a base of 0.8 with x.alpha 0.5
          // gives 0.4.
          color.a = baseAlphaVisible * x.alpha;
          mat.SetColor(ColorVisibleId, color);
          return Tuple.Create(mat, x.texture);
        })
        .DistinctUntilChanged(x => x.Item2)
        .Do(x => x.Item1.mainTexture = x.Item2)
        .Track()
        .Subscribe()
        .AddTo(this);
      // Selecting this connector deselects every other connector found on the parent segment.
      Selected
        .Where(x => x)
        .SelectMany(x => parentSegment.GetAllConnectors(true))
        .Select(x => x.GetComponent<ConnectorContainer>())
        .Where(x => x != this && x != null)
        .Track()
        .Subscribe(x => x.Selected.Value = false)
        .AddTo(this);
    }
    // Skip(1) drops the value emitted on subscribe, so the segment hears only real changes.
    Selected.Skip(1).Where(x => parentSegment != null)
      .Track()
      .Subscribe(x => {
        if (x) {
          parentSegment.NotifySelected(parentSegment, transform);
        } else {
          parentSegment.NotifyDeselected(parentSegment, transform);
        }
      })
      .AddTo(this);
    if (parentSegment != null) {
      parentSegment.ConnectorSpriteSelectedAlpha.Track().Subscribe(x => InheritedSelectedAlpha.Value = x).AddTo(this);
      parentSegment.ConnectorSpriteDeselectedAlpha.Track().Subscribe(x => InheritedDeselectedAlpha.Value = x).AddTo(this);
      // Like Selected, the subscribe-time value is skipped, so only attach and detach transitions
      // notify.
      Attached.Skip(1).DistinctUntilChanged()
        .Track()
        .Subscribe(x => {
          if (x) {
            parentSegment.NotifyAttached(this);
          } else {
            parentSegment.NotifyDetached(this);
          }
        }).AddTo(this);
    }
    // Unfilling always clears Attached, which in turn sends the detach notification wired above.
    Filled
      .Where(x => !x)
      .Track()
      .Subscribe(x => Attached.Value = false)
      .AddTo(this);
  }
  private void FixedUpdate () {
    Interpolate(false);
  }
  public void Interpolate (bool snap = false) {
    Interpolate(snap ? 1f : (float?)null);
  }
  public void Interpolate (float? overrideFilterAlpha) {
    if (alphaFadeWhenDeselected) {
      // Target is 1 only when the connector is selectable and unfilled, the builder is active (or
      // there is no core transition), and either this connector is selected or the root has no
      // selected connector. Otherwise it is 0.
      float targetAlpha = selectable
          && !Filled.Value
          // only hide others if we're in the core (not just watching?)
          && (parentSegment.Root.coreSelectionTransition == null || parentSegment.Root.coreSelectionTransition.BuilderActive.Value)
          && ((Selected.Value && (!Filled.Value || !alphaFadeWhenFilled)) || parentSegment.Root.SelectedConnector.Value == null)
        ? 1f : 0f;
      // Two chained low-pass filters. From 0 toward 1, one step gives targetAlpha 0.11 and
      // SelfAlpha 0.185 × 0.11 ≈ 0.020, so fades start softly.
      this.targetAlpha = Mathf.Lerp(this.targetAlpha, targetAlpha, overrideFilterAlpha.HasValue ? overrideFilterAlpha.Value : TARGET_FILTER_ALPHA);
      this.SelfAlpha.Value = Mathf.Lerp(this.SelfAlpha.Value, this.targetAlpha, overrideFilterAlpha.HasValue ? overrideFilterAlpha.Value : FILTER_ALPHA);
    }
  }
  void OnDestroy () {
    // Releases the link to the parent's selection stream, which AddTo alone would not drop once it
    // is replaced.
    if (_parentSelectedSubscription != null) {
      _parentSelectedSubscription.Dispose();
      _parentSelectedSubscription = null;
    }
    // Completing the subject ends ParentSelected and everything derived from it.
    _parentSelectedSubject.OnCompleted();
    // The material instance made in Start is this connector's own.
    if (_spriteMaterial != null) {
      Destroy(_spriteMaterial);
    }
  }
}
