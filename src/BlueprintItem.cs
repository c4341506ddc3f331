/*
 * Shows one blueprint entry in the picker. Its Prefab name drives the label, the "new" and
 * "locked" indicators, and the sprite loaded from BlueprintSpriteDatabase. The sprite is fitted
 * into the item's rect again whenever the sprite or either rect changes size. Each item clones its
 * image material so its glyph animation can be offset from the other items.
 */
using UnityEngine;
using UnityEngine.UI;
using UniRx;
using UniRx.Triggers;
using System.Linq;
using MoreLinq;
public class BlueprintItem : MonoBehaviour {
    public readonly StringReactiveProperty Prefab = new StringReactiveProperty().AutoDispose();

    IReadOnlyReactiveProperty<Sprite> _sprite;
    /// <summary>
    /// Uses the assigned picker, or else the first ancestor that has a BlueprintPicker.
    /// </summary>
    public BlueprintPicker Picker {
        get {
            return m_picker != null
                ? m_picker
                : transform.GetAncestors()
                    .Select(x => x.GetComponent<BlueprintPicker>())
                    .FirstOrDefault(x => x != null);
        }
    }

    public IReadOnlyReactiveProperty<Sprite> Sprite {
        get {
            if (_sprite == null) {
                // Built once and cached. Each new name first emits null, which clears the old
                // image, and then emits the loaded sprite. Switch drops a load still in progress
                // when the name changes again.
                _sprite = Prefab
                   .DistinctUntilChanged()
                   .Select(x => {
                       var current = Observable.Return<Sprite>(default);
                       if (x == null)
                           return current;
                       return current.Concat(BlueprintSpriteDatabase.GetAsync(x));
                   })
                   .Switch()
                   .ToReadOnlyReactiveProperty()
                   .AddTo(this);
            }
            return _sprite;
        }
    }

    public GameObject m_editor;
    public Image m_image;
    public Text m_text;
    public Image m_newIndicator;
    public Image m_lockedIndicator;
    public BlueprintPicker m_picker;
    Material _material;
    // Start is called before the first frame update
    void Start() {
        StartReactive();
        //private material for each item's rotating glyph
        m_image.material = _material = new Material(m_image.material);
        // C# % keeps the sign of the instance ID. ID 1234 gives 34 × 0.17333 ≈ 5.89, and -1234
        // gives about -5.89.
        m_image.material.SetFloat("_TimeOffset", (GetInstanceID() % 100) * 0.17333f);

        // The label shows only if an editor object exists and is active at Start.
        m_text.enabled = m_editor != null && m_editor.activeSelf;
    }

    /// <summary>
    /// Destroys the material cloned in Start.
    /// </summary>
    void OnDestroy() {
        if (_material != null)
            Destroy(_material);
    }

    protected virtual void StartReactive() {
        Prefab.Subscribe(prefab => {
            name = prefab;
            m_text.text = prefab;
            //NOTE! this doesnt change itself as the sub-string names did so we need to update it whenever the prefab changes (normally this is just on init)
            m_newIndicator.gameObject.SetActive (Picker.IsNew(prefab) && GameStateManager.instance.currentMission == null);
            //lock?
            var locked = Picker.IsLocked(prefab);
            // A locked item shows its lock icon and draws its image at half alpha.
            m_lockedIndicator.enabled = locked;
            m_image.color = new Color(1, 1, 1, locked ? .5f : 1);
        }).AddTo(this);

        // Clicks on a locked item only play the locked sound here.
        GetComponent<Button>().OnClickAsObservable().Subscribe(x => {
            if (Picker.IsLocked(Prefab.Value)) {
                SoundManager.instance.playSound(SoundEvent.GENERIC_LOCKED);
            }
        }).AddTo(this);

        // Each rect stream begins with Unit.Default, so the combination fires as soon as the first
        // sprite value arrives, without waiting for a resize.
        Observable.CombineLatest(
                Sprite,
                Observable.CombineLatest(
                    Observable.Merge(Observable.Return(Unit.Default), this.OnRectTransformDimensionsChangeAsObservable()).Select(x => transform as RectTransform),
                    Observable.Merge(Observable.Return(Unit.Default), m_image.OnRectTransformDimensionsChangeAsObservable()).Select(x => m_image.rectTransform)),
                (sprite, transforms) => new { sprite, itemRt = transforms[0], imageRt = transforms[1] })
            .Subscribe(x => {
                m_image.sprite = x.sprite;
                if (x.sprite != null) {
                    // Fits the sprite without ever scaling it up. A 100×80 item with a 200×100
                    // sprite gives min(1, 0.5, 0.8) = 0.5, so the image becomes 100×50.
                    float scale = Mathf.Min(1, x.itemRt.rect.width / x.sprite.rect.width, x.itemRt.rect.height / x.sprite.rect.height);
                    x.imageRt.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, x.sprite.rect.width * scale);
                    x.imageRt.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, x.sprite.rect.height * scale);
                } else {
                    // With no sprite, the image collapses to zero size.
                    x.imageRt.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, 0);
                    x.imageRt.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, 0);
                }
            })
            .AddTo(this);
    }
}
