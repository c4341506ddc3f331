/*
 * Drives a paint-mode color picker: a scrollable list of color schemes, each a short BrickColor
 * list, plus a four-sector wheel and a scrollable color list for editing the selected scheme.
 * PrepareSchemes fills Schemes from the current palette, the default palette and stored schemes; a
 * subscription to Schemes rebuilds the scheme items, and the selected item's Colors feed a private
 * subject that CurrentScheme and OnCurrentSchemeColorsChanged read. PickScheme and PickColor are
 * the two mode flags, and lazily built reactive properties turn them into eased tweens that move,
 * scale, fade and rotate the wheel. SetColor, CloneScheme and DeleteScheme edit Schemes and
 * persist them through ColorSchemeManager. Start wires every subscription, so it must run before
 * the picker is used.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using MoreLinq;
using UniRx;
using UniRx.Triggers;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class PaintingColorPicker : MonoBehaviour
{
	/// <summary>
	/// Lower bound of the snapped tweens and the point past which the wheel counts as shown;
	/// snapped values map [0.0075, 0.9925] onto [0, 1].
	/// </summary>
	public const float TWEEN_CUTOFF				= 0.0075f;

	private const bool AUTO_SELECT_COLORS		= true;

	/// <summary>
	/// Seconds taken by the eased open and close tweens of the color wheel and the scheme list.
	/// </summary>
	private const float MENU_TWEEN_DURATION		= 0.9f;
	
	public const bool USE_THREE_COLORS			= true;
	/// <summary>
	/// Scheme list slot 0 holds the empty add item and slot 1 the default scheme; GetSchemeType and
	/// PrepareWheel rely on these positions.
	/// </summary>
	private const int ADD_SCHEME_ITEM_INDEX		= 0;
	private const int DEFAULT_SCHEME_ITEM_INDEX	= 1;

	/// <summary>
	/// Static cache filled on the first read of COLORS and shared by all instances.
	/// </summary>
	private static IList<BrickColor> _COLORS	= null;
	
	/// <summary>
	/// Maps a wheel sector (quadrant) to the scheme color index it shows: sectors 0 and 3 both show
	/// color 0, sector 1 shows color 2 and sector 2 shows color 1.
	/// </summary>
	public static readonly IList<int> QUADRANT_TO_COLOR = new[] { 0, 2, 1, 0 }.ToList().AsReadOnly();
	/// <summary>
	/// Built from QUADRANT_TO_COLOR, giving { 0, 2, 1, 0 }; see ReverseColorMapping for how the
	/// entry for color 3 is reached.
	/// </summary>
	public static readonly IList<int> COLOR_TO_QUADRANT = ReverseColorMapping(QUADRANT_TO_COLOR);

	/// <summary>
	/// Built-in schemes added only when no stored schemes exist; each packed value goes through
	/// ToColor32 and is snapped to the nearest BrickColor by GetClosest.
	/// </summary>
	private static readonly IList<IList<BrickColor>> DefaultColorSchemes = new[]
	{
		new uint[] { 2701331711u, 3419130111u, 4294967295u, 355583u			 },
		new uint[] { 2701331711u, 255u,        4069196031u, 3419130111u			 },
		new uint[] { 2862247679u, 3419130111u, 2701331711u, 255u			 },
		new uint[] { 4293079295u, 3227982079u, 2701331711u, 3148714751u			 },
		new uint[] { 255u,        4293079295u, 4178247935u, 4069196031u			 },
		new uint[] { 255u, 355583u, 4178247935u, 4294967295u					 }
	}.Select(x => x.Select(y => BrickColorUtils.GetClosest(y.ToColor32())).ToArray()).ToArray();

	/// <summary>
	/// For each index i, finds the first position whose forward value is i. For { 0, 2, 1, 0 }: i=0
	/// gives 0, i=1 gives 2, i=2 gives 1, and i=3 is not present, so IndexOf returns -1 and
	/// Mathf.Max clamps it to 0.
	/// </summary>
	private static IList<int> ReverseColorMapping(IList<int> forwardColorMap)
	{
		var reverseMap = new int[forwardColorMap.Count];

		for (int i = 0; i < reverseMap.Length; i++)
		{
			reverseMap[i] = Mathf.Max(0, forwardColorMap.IndexOf(i));
		}

		return reverseMap.ToList().AsReadOnly();
	}
	
	/// <summary>
	/// Ordered BrickColor palette; the color list items are created in this order, so a list index
	/// equals a COLORS index.
	/// </summary>
	public static IList<BrickColor> COLORS
    {
		get
        {
			if (_COLORS == null)
            {
				_COLORS = BrickColorUtils.GetOrdered(true);
            }

			return _COLORS;
        }
    }

	/// <summary>
	/// Index 0 maps to ADD, index 1 to DEFAULT and every other index to NORMAL.
	/// </summary>
	private static SchemeType GetSchemeType(int index)
    {
		switch (index)
        {
			case ADD_SCHEME_ITEM_INDEX: return SchemeType.ADD;
			case DEFAULT_SCHEME_ITEM_INDEX: return SchemeType.DEFAULT;
			default: return SchemeType.NORMAL;
        }
    }

	/// <summary>
	/// When true, settling on the add item while picking schemes opens the color wheel after half a
	/// second; InvokeAddOnClick lets a click on the add item open it even when that item is not
	/// current, but only while AutoInvokeAdd is false.
	/// </summary>
	private BoolReactiveProperty AutoInvokeAdd	= new BoolReactiveProperty(false);
	private BoolReactiveProperty InvokeAddOnClick	= new BoolReactiveProperty(true);
	/// <summary>
	/// Chooses what the add item copies: the currently shown scheme when true, the default scheme
	/// when false. PrepareWheel and ShowColorPicker both read it.
	/// </summary>
	private BoolReactiveProperty AddClonesCurrent	= new BoolReactiveProperty(true);
	
	/// <summary>
	/// True while the delete animation runs; through the fake force flag it holds the color
	/// tweeners at full.
	/// </summary>
	private BoolReactiveProperty ForceDestroyAnimating	= new BoolReactiveProperty(false);

	/// <summary>
	/// Material names of the current palette; passed to ColorSchemeManager as the key for loading
	/// and saving schemes.
	/// </summary>
	public readonly ReactiveProperty<string[]> TargetMaterials = new ReactiveProperty<string[]>(new string[0]);
	
	/// <summary>
	/// Receives the Colors of the selected scheme item only, through the subscription kept in
	/// _currentSchemeColorsSubscription.
	/// </summary>
	private readonly Subject<IList<BrickColor>> _onCurrentSchemeColorsChangedInternal = new Subject<IList<BrickColor>>();
		
	/// <summary>
	/// True while either scheme picking or color picking is on.
	/// </summary>
	public UniRx.IReadOnlyReactiveProperty<bool> Visible
	{
		get
		{
			if (_visible == null)
            {
				_visible = PickScheme.CombineLatest(PickColor, (scheme, color) => scheme || color).Track().ToReadOnlyReactiveProperty().AddTo(this);
            }

			return _visible;
        }
	}
	private IReadOnlyReactiveProperty<bool> _visible = null;

	/// <summary>
	/// Starts as four copies of COLORS[0] until PrepareSchemes assigns the real default scheme.
	/// </summary>
	public ReactiveProperty<IList<BrickColor>> DefaultScheme
    {
		get
        {
			if (_defaultScheme == null)
            {
				_defaultScheme = new ReactiveProperty<IList<BrickColor>>(new BrickColor[] {
					COLORS[0], COLORS[0], COLORS[0], COLORS[0]
				});
            }

			return _defaultScheme;
        }
    }
	private ReactiveProperty<IList<BrickColor>> _defaultScheme = null;

	/// <summary>
	/// Every scheme in list order; index 0 is the add item and index 1 the default. Setting Value
	/// rebuilds the scheme items through InitSchemes.
	/// </summary>
	public ReactiveProperty<IList<IList<BrickColor>>> Schemes
    {
		get
        {
			if (_schemes == null)
            {
				_schemes = new ReactiveProperty<IList<IList<BrickColor>>>(new BrickColor[][] {
					new BrickColor[] { COLORS[0], COLORS[0], COLORS[0], COLORS[0] }
				});
			}

			return _schemes;
        }
    }
	private ReactiveProperty<IList<IList<BrickColor>>> _schemes = null;

	/// <summary>
	/// Skips empty lists and changes made while hidden, and ThrottleFrame(1) passes on only the
	/// last of several pushes in the same frame. DistinctUntilChanged uses the list's default
	/// equality, so SetColor's fresh arrays still pass.
	/// </summary>
	public IObservable<IList<BrickColor>> OnCurrentSchemeColorsChanged
    {
		get
        {
			if (_onCurrentSchemeColorsChanged == null)
            {
				_onCurrentSchemeColorsChanged = 
					_onCurrentSchemeColorsChangedInternal
					.Where(x => Visible.Value && x.Count > 0)
					.ThrottleFrame(1)
					.DistinctUntilChanged()
					.Track()
					.ToReadOnlyReactiveProperty()
					.AddTo(this)
					;
            }

			return _onCurrentSchemeColorsChanged;
        }
    }
	private IObservable<IList<BrickColor>> _onCurrentSchemeColorsChanged = null;

	private IDisposable _currentSchemeColorsSubscription = null;

	/// <summary>
	/// On each new Schemes value, starts with the scheme in slot 1 (or slot 0, or an empty list if
	/// Schemes is empty) and then follows non-empty color pushes from the selected item. For
	/// Schemes = [add, default, X] it reads the default until the selected item reports its colors.
	/// </summary>
	public IReadOnlyReactiveProperty<IList<BrickColor>> CurrentScheme
    {
		get
        {
			if (_currentScheme == null)
            {
				_currentScheme = Schemes
					.SelectMany(schemes =>
					{
						var firstUserDefinedScheme =
							(schemes.Count > DEFAULT_SCHEME_ITEM_INDEX) ? schemes[DEFAULT_SCHEME_ITEM_INDEX]
							: (schemes.Count > ADD_SCHEME_ITEM_INDEX) ? schemes[ADD_SCHEME_ITEM_INDEX]
							: Enumerable.Empty<BrickColor>().ToList();

						return Observable.Merge(
							Observable.Return(firstUserDefinedScheme),
							_onCurrentSchemeColorsChangedInternal.Where(x => x.Count > 0)
						);
					})
					.Track()
					.ToReadOnlyReactiveProperty()
					.AddTo(this);
            }

			return _currentScheme;
        }
    }
	private IReadOnlyReactiveProperty<IList<BrickColor>> _currentScheme = null;

	/// <summary>
	/// Index the scheme list is snapping toward, not the index it currently rests on.
	/// </summary>
	public IReadOnlyReactiveProperty<int> CurrentSchemeIndex
    {
		get
        {
			if (_currentSchemeIndex == null)
            {
				_currentSchemeIndex = m_schemeList.TargetItemIndex
					.Track()
					.ToReadOnlyReactiveProperty()
					.AddTo(this);
            }

			return _currentSchemeIndex;
        }
    }
	private IReadOnlyReactiveProperty<int> _currentSchemeIndex = null;

	/// <summary>
	/// Recomputed when the container's children change or the target index moves. It takes the
	/// index-th active PaintingSchemeItem, so inactive children such as the hidden prefab do not
	/// shift the count; null when the index is past the end.
	/// </summary>
	public IReadOnlyReactiveProperty<PaintingSchemeItem> CurrentSchemeItem
    {
		get
        {
			if (_currentSchemeItem == null)
            {
				_currentSchemeItem = m_schemeList.ItemContainer.OnTransformChildrenChangedAsObservable().Select(x => CurrentSchemeIndex.Value).Merge(CurrentSchemeIndex)
					.Select(x => m_schemeList.ItemContainer.Cast<Transform>().Select(y => y.GetComponent<PaintingSchemeItem>()).Where(y => y != null && y.gameObject != null && y.gameObject.activeSelf).Skip(x).FirstOrDefault())
					.Track()
					.ToReadOnlyReactiveProperty()
					.AddTo(this);
            }

			return _currentSchemeItem;
        }
    }
	private IReadOnlyReactiveProperty<PaintingSchemeItem> _currentSchemeItem = null;

	/// <summary>
	/// Starts at sector 0 and then follows the wheel's target item, which is used directly as an
	/// index into m_sectors.
	/// </summary>
	public IReadOnlyReactiveProperty<RawImage> CurrentSector
    {
		get
        {
			if (_currentSector == null)
            {
				_currentSector = Observable.Merge<int>(
						Observable.Return<int>(0),
						m_wheel.TargetItem
					)
					.Select(x => m_sectors[x])
					.Track()
					.ToReadOnlyReactiveProperty()
					.AddTo(this);
            }

			return _currentSector;
        }
    }
	private IReadOnlyReactiveProperty<RawImage> _currentSector = null;

	/// <summary>
	/// Polls the sector's color every frame and maps it to the first BrickColor whose ToColor
	/// equals it exactly; no match yields the default BrickColor.
	/// </summary>
	public IReadOnlyReactiveProperty<BrickColor> CurrentColor
    {
		get
        {
			if (_currentColor == null)
            {
				_currentColor = this
					.ObserveEveryValueChanged(x => x.CurrentSector.Value.color)
					.Select(x => COLORS.FirstOrDefault(y => y.ToColor() == x))
					.Track()
					.ToReadOnlyReactiveProperty()
					.AddTo(this);
            }

			return _currentColor;
        }
    }
	private IReadOnlyReactiveProperty<BrickColor> _currentColor = null;

    public IReadOnlyReactiveProperty<int> CurrentColorIndex
    {
		get
        {
			if (_currentColorIndex == null)
            {
				_currentColorIndex = CurrentColor
					.Select(x => COLORS.IndexOf(x))
					.Track()
					.ToReadOnlyReactiveProperty()
					.AddTo(this);
            }

			return _currentColorIndex;
        }
    }
	private IReadOnlyReactiveProperty<int> _currentColorIndex = null;

	/// <summary>
	/// Finds the color list item showing CurrentColor, or null when none does.
	/// </summary>
	public IReadOnlyReactiveProperty<PaintingColorPickerItem> CurrentColorListItem
    {
		get
        {
			if (_currentColorListItem == null)
            {
				_currentColorListItem = CurrentColor
					.Select(x => m_colorList.ItemContainer.Cast<Transform>().Select(y => y.GetComponent<PaintingColorPickerItem>()).FirstOrDefault(y => y != null && y.Color.Value == x))
					.Track()
					.ToReadOnlyReactiveProperty()
					.AddTo(this);
            }

			return _currentColorListItem;
        }
    }
	private IReadOnlyReactiveProperty<PaintingColorPickerItem> _currentColorListItem = null;

	/// <summary>
	/// Opening takes effect at once, while closing must hold for 0.125 s first, so a brief false
	/// does not start a close. The 0/1 target is eased over 0.9 s with SmoothStep(y^0.75), and a
	/// non-null ColorWheelTweenOverride replaces the eased value.
	/// </summary>
	public IReadOnlyReactiveProperty<float> ColorWheelTween
    {
		get
        {
			if (_colorWheelTween == null)
            {
				var baseTween = PickColor.Where(x => x).Merge(
					PickColor.Throttle(TimeSpan.FromSeconds(0.125f)).Where(x => !x)
				)
					.DistinctUntilChanged()
					.Select(x => x ? 1.0f : 0.0f)
					.Interpolate(MENU_TWEEN_DURATION, y => Mathf.SmoothStep(0.0f, 1.0f, Mathf.Pow(y, 0.75f)))
				;

				_colorWheelTween = baseTween
					.CombineLatest(ColorWheelTweenOverride, (tween, tweenOverride) => tweenOverride.HasValue ? tweenOverride.Value : tween)
					.Track()
					.ToReadOnlyReactiveProperty()
					.AddTo(this);
            }

			return _colorWheelTween;
        }
    }
	private IReadOnlyReactiveProperty<float> _colorWheelTween = null;

	/// <summary>
	/// Non-null values force ColorWheelTween; DeleteScheme sets 0 and the next PickColor true
	/// clears it.
	/// </summary>
	private readonly ReactiveProperty<float?> ColorWheelTweenOverride = new ReactiveProperty<float?>();

	/// <summary>
	/// Example: 0.5 maps to (0.5 - 0.0075) / 0.985 = 0.5, values at or below 0.0075 map to 0 and
	/// values at or above 0.9925 map to 1.
	/// </summary>
	public IReadOnlyReactiveProperty<float> ColorWheelTweenSnapped
    {
		get
        {
			if (_colorWheelTweenSnapped == null)
            {
				_colorWheelTweenSnapped = ColorWheelTween
					.Select(x => Mathf.InverseLerp(TWEEN_CUTOFF, 0.9925f, x))
					.Track()
					.ToReadOnlyReactiveProperty()
					.AddTo(this);
            }

			return _colorWheelTweenSnapped;
        }
    }
	private IReadOnlyReactiveProperty<float> _colorWheelTweenSnapped = null;

	/// <summary>
	/// Same open-at-once, close-after-0.125-s shape as ColorWheelTween, driven by PickScheme and
	/// eased with Sqrt(SmoothStep(y)).
	/// </summary>
	public IReadOnlyReactiveProperty<float> SchemeListTween
    {
		get
        {
			if (_schemeListTween == null)
            {
				var baseTween = PickScheme.Where(x => x).Merge(
					PickScheme.Throttle(TimeSpan.FromSeconds(0.125f)).Where(x => !x)
				)
				.DistinctUntilChanged()
				.Select(x => x ? 1.0f : 0.0f)
				.Interpolate(MENU_TWEEN_DURATION, y => Mathf.Sqrt(Mathf.SmoothStep(0.0f, 1.0f, y)));

				_schemeListTween = baseTween.Track().ToReadOnlyReactiveProperty().AddTo(this);
            }

			return _schemeListTween;
        }
    }
	private IReadOnlyReactiveProperty<float> _schemeListTween = null;

	public IReadOnlyReactiveProperty<float> SchemeListTweenSnapped
    {
		get
        {
			if (_schemeListTweenSnapped == null)
            {
				_schemeListTweenSnapped = SchemeListTween.Select(x => Mathf.InverseLerp(TWEEN_CUTOFF, 0.9925f, x)).Track().ToReadOnlyReactiveProperty().AddTo(this);
            }

			return _schemeListTweenSnapped;
        }
    }
	private IReadOnlyReactiveProperty<float> _schemeListTweenSnapped = null;

	/// <summary>
	/// Combines the two snapped tweens as 1 - (1 - s)(1 - c): both at 0.5 gives 0.75, and either at
	/// 1 gives 1.
	/// </summary>
	public IReadOnlyReactiveProperty<float> PickerTween
    {
		get
        {
			if (_pickerTween == null)
            {
				_pickerTween = SchemeListTweenSnapped.CombineLatest(ColorWheelTweenSnapped, (scheme, color) => 1.0f - (1.0f - scheme) * (1.0f - color)).Track().ToReadOnlyReactiveProperty().AddTo(this);
            }

			return _pickerTween;
        }
    }
	private IReadOnlyReactiveProperty<float> _pickerTween = null;

	/// <summary>
	/// Defaults used by DeleteSchemeAllowed: protected items and the last remaining scheme cannot
	/// be deleted, and AllowDeleteAny gates everything.
	/// </summary>
	private readonly BoolReactiveProperty AllowDeleteProtected	= new BoolReactiveProperty(false);
	private readonly BoolReactiveProperty AllowDeleteFinal		= new BoolReactiveProperty(false);
	private readonly BoolReactiveProperty AllowDeleteAny		= new BoolReactiveProperty(true);

	/// <summary>
	/// True when (the selected item exists and is not protected, or AllowDeleteProtected) and (more
	/// than one scheme, or AllowDeleteFinal) and AllowDeleteAny. With three schemes and an
	/// unprotected item the result is true; with one scheme and the defaults it is false.
	/// </summary>
	public IReadOnlyReactiveProperty<bool> DeleteSchemeAllowed
	{
		get
		{
			if (_deleteSchemeAllowed == null)
			{
				_deleteSchemeAllowed = AllowDeleteProtected
					.CombineLatest(CurrentSchemeItem, (allow, scheme) => scheme != null && !scheme.Protected.Value || allow)
					.CombineLatest(AllowDeleteFinal.CombineLatest(Schemes, (allow, schemes) => schemes.Count > 1 || allow), (first, final) => first && final)
					.CombineLatest(AllowDeleteAny, (other, any) => other && any)
					.Track()
					.ToReadOnlyReactiveProperty()
					.AddTo(this);
			}

			return _deleteSchemeAllowed;
		}
	}
	private IReadOnlyReactiveProperty<bool> _deleteSchemeAllowed = null;
	
	private readonly BoolReactiveProperty AllowCloneAny		= new BoolReactiveProperty(false);
	private readonly BoolReactiveProperty AutoCloneProtected	= new BoolReactiveProperty(true);

	/// <summary>
	/// True when (the selected item is protected, or AutoCloneProtected is false) and
	/// AllowCloneAny.
	/// </summary>
	public IReadOnlyReactiveProperty<bool> ShowCloneButton
	{
		get
		{
			if (_showCloneButton == null)
			{
				_showCloneButton = CurrentSchemeItem
					.CombineLatest(AutoCloneProtected, (item, auto) => item != null && item.Protected.Value || !auto)
					.CombineLatest(AllowCloneAny, (other, any) => other && any)
					.Track()
					.ToReadOnlyReactiveProperty()
					.AddTo(this);
			}

			return _showCloneButton;
		}
	}
	private IReadOnlyReactiveProperty<bool> _showCloneButton = null;

	/// <summary>
	/// The two mode flags; setting either one to true clears the other through StartReactive's
	/// subscriptions.
	/// </summary>
	public BoolReactiveProperty PickScheme = new BoolReactiveProperty(false);
	public BoolReactiveProperty PickColor = new BoolReactiveProperty(false);

	public SnapWheel m_wheel		= null;
    /// <summary>
    /// Indexed by the wheel's item index, which is also the quadrant used with QUADRANT_TO_COLOR.
    /// </summary>
    public RawImage[] m_sectors		= new RawImage[0];

    public SnapScrollList m_colorList					= null;
	public PaintingColorPickerItem m_colorListItemPrefab= null;
    public Transform[] m_pickerWheelBackgroundScale		= new Transform[0];
	public LowPassRectTweener[] m_colorTweeners			= new LowPassRectTweener[0];

    public SnapScrollList m_schemeList					= null;
    public PaintingSchemeItem m_schemeListItemPrefab	= null;
    public LowPassRectTweener[] m_schemeTweeners		= new LowPassRectTweener[0];
    public LowPassRectTweener[] m_schemeDeleteTweeners	= new LowPassRectTweener[0];
	public RawImage m_schemeHighlight					= null;
    public RawImage m_pickerWheelBackground				= null;
    public RawImage m_pickerWheelGradient				= null;

    public GameObject m_cloneButton							= null;
	public LowPassRectTweener m_deleteButtonTweener			= null;
    public Button m_forceDeleteButton						= null;
    public ForceController m_forceController				= null;

	private void Start()
	{
		// Set up before StartReactive, since the rest of the picker loads and saves schemes
		// through ColorSchemeManager.Instance.
		ColorSchemeManager.Initialize();
		StartReactive();

		// One frame later, scroll the color list to the color of the current wheel sector
		Observable.Return(m_colorList).DelayFrame(1).Track().Subscribe(x => x.Snap(GetColorIndex(m_sectors[m_wheel.CurrentItem.Value].color), true)).AddTo(this);

		StartSoundReactive();
	}

	/// <summary>
	/// Builds the scheme list: the empty add item, the default palette scheme, the current palette
	/// scheme, then stored schemes not yet present, or the built-in schemes when nothing is stored.
	/// It then drops duplicates and snaps to the scheme matching the current palette.
	/// </summary>
	public void PrepareSchemes(ModelSegmentColorScheme.PaletteEntry[] currentPalette, ModelSegmentColorScheme.PaletteEntry[] defaultPalette)
	{
		var targetMaterials = currentPalette.Select(x => x.MaterialName).ToArray();
		var targetColors	= currentPalette.Select(x => x.BrickColor).ToArray();

		TargetMaterials.Value = targetMaterials;

		var addScheme		= new BrickColor[0];
		var defaultScheme	= GetSchemeForPalette(defaultPalette);
		var currentScheme	= GetSchemeForPalette(currentPalette);

		var schemesIn		= new[] { addScheme, defaultScheme, currentScheme }.ToList();
		var schemesLocal	= ColorSchemeManager.Instance.LoadColorSchemes(targetMaterials);

		foreach(var scheme in schemesLocal)
		{
			// Only stored schemes with a color sequence not already in the list are appended.
			if (!ContainsSameColors(schemesIn, scheme)) schemesIn.Add(scheme);
		}

		if (schemesLocal.Count == 0)
		{
			for(int i = 0; i < DefaultColorSchemes.Count; i++)
			{
				var defaultScheme2 = DefaultColorSchemes[i];

				if (!ContainsSameColors(schemesIn, defaultScheme2))
					schemesIn.Add(defaultScheme2);
			}
		}
		
		// Walks from the end and removes an entry equal to any earlier one, so the first
		// occurrence is kept. Example: [add, A, A, B] becomes [add, A, B]; a current scheme equal
		// to the default is removed as well.
		for (int i = schemesIn.Count - 1; i >= 0; i--)
		{
			for (int j = 0; j < i; j++)
			{
				if (IsSameColors(schemesIn[i], schemesIn[j]))
				{
					schemesIn.RemoveAt(i);
					
					break;
				}
			}
		}

		// Compares against the unpadded palette colors; if no scheme matches, FirstOrDefault
		// yields index 0, the add item.
		var currentIndex = MoreEnumerable.Index(schemesIn).Where(x => IsSameColors(targetColors, x.Value)).Select(x => x.Key).FirstOrDefault();
		
		DefaultScheme.Value = defaultScheme;
		Schemes.Value = schemesIn;
		m_schemeList.Snap(currentIndex);

		// Snap again at the end of the next frame, once the recreated scheme items are in place
		Observable.Return(Unit.Default).DelayFrame(1, FrameCountType.EndOfFrame).Track().Subscribe(x => m_schemeList.Snap(currentIndex)).AddTo(this);
	}

	/// <summary>
	/// Linear search using the ordered, element-wise comparison of IsSameColors.
	/// </summary>
	private static bool ContainsSameColors(IList<IList<BrickColor>> schemes, IList<BrickColor> colors)
	{
		foreach(var scheme in schemes)
		{
			if (IsSameColors(scheme, colors)) return true;
		}

		return false;
	}

	/// <summary>
	/// Equal only with the same count and the same color at every position, so order matters.
	/// </summary>
	private static bool IsSameColors(IList<BrickColor> colors1, IList<BrickColor> colors2)
	{
		if (colors1.Count != colors2.Count) return false;

		for(int i = 0; i < colors1.Count; i++)
		{
			if (colors1[i] != colors2[i]) return false;
		}

		return true;
	}

	/// <summary>
	/// Pads the palette's colors with COLORS[0] up to four entries: a three-entry palette gains one
	/// COLORS[0]. Enumerable.Repeat throws for a negative count, so a palette longer than four
	/// entries is rejected.
	/// </summary>
	public static IList<BrickColor> GetSchemeForPalette(ModelSegmentColorScheme.PaletteEntry[] palette)
	{
		return palette.Select(x => x.BrickColor).Concat(Enumerable.Repeat(COLORS[0], 4 - palette.Length)).ToList().ToArray();
	}

	/// <summary>
	/// Called on every Schemes change. DestroyImmediate removes the old items at once, so the
	/// container's children line up with scheme indices before the new items are parented.
	/// </summary>
	protected virtual void InitSchemes(IList<IList<BrickColor>> schemes)
	{
		// Clear current
		m_schemeList.ItemContainer.transform.Cast<Transform>().Select(x => x.gameObject).Where(x => x != m_schemeListItemPrefab.gameObject).ToList().ToArray().Where(x => x != null).ToList().ForEach(x => DestroyImmediate(x));

		for (int i = 0; i < schemes.Count; i++)
		{
			var scheme = schemes[i];
			// Each item gets its type from its position, its colors and a click handler. The
			// handler fires for the selected item, or for the add item when clicks may open it,
			// and maps the click to a quadrant. Example: local (1,-1), the lower right, rotates to
			// (1,1) and gives 3; (1,1) gives 0, (-1,1) gives 1 and (-1,-1) gives 2.
			var item = Instantiate(m_schemeListItemPrefab);

			item.SchemeType.Value = GetSchemeType(i);
			item.gameObject.SetActive(true);
			item.Colors.Value = scheme;
			item.transform.SetParent(m_schemeList.ItemContainer.transform, false);

			item.m_button.OnPointerClickAsObservable()
				.Where(x => item == CurrentSchemeItem.Value || item.SchemeType.Value == SchemeType.ADD && !AutoInvokeAdd.Value && InvokeAddOnClick.Value)
				.Do(x => m_schemeList.Snap(item.transform as RectTransform, false))
				.Select(x => item.m_button.transform.InverseTransformPoint(x.position))
				.Select(pos => Quaternion.AngleAxis(90, Vector3.forward) * pos)									// rotate the click position into wheel space
				.Select(pos => pos.y < 0 ? (pos.x > 0 ? 2 : 1) : (pos.x > 0 ? 3 : 0))							// determine which wheel quadrant was clicked
				.Track()
				.Subscribe(x => {
					ShowColorPicker(x);
				})
				.AddTo(item.gameObject);
		}

		// Moving the deactivated prefab out of the container keeps it from being counted among the
		// items; CloneScheme counts children by position.
		if (m_schemeListItemPrefab.gameObject != null && m_schemeListItemPrefab.transform.parent == m_schemeList.ItemContainer.transform)
		{
			m_schemeListItemPrefab.gameObject.SetActive(false);
			m_schemeListItemPrefab.transform.SetParent(m_schemeList.transform, false);
		}
	}

	/// <summary>
	/// Opens the wheel on the given quadrant. For the add item it waits until the snapped tween
	/// first reaches 0.95, within two seconds, and then appends a clone: of the current scheme when
	/// AddClonesCurrent is true (null argument), otherwise of the default scheme.
	/// </summary>
	private void ShowColorPicker(int wheelPosition = 0)
	{
		m_wheel.gameObject.SetActive(true);
		m_wheel.Snap(wheelPosition);
		
		PickColor.Value = true;
		
		if (CurrentSchemeItem.Value.SchemeType.Value == SchemeType.ADD)
		{
			ColorWheelTweenSnapped
				.Select(x => x >= 0.95f)		// once the color wheel has tweened almost all the way in...
				.DistinctUntilChanged()
				.Where(x => x)
				.Where(x => CurrentSchemeItem.Value.SchemeType.Value == SchemeType.ADD)	// and the current scheme is the add scheme...
				.TakeUntil(Observable.Return(false).Delay(TimeSpan.FromSeconds(2)))		// within two seconds...
				.Track()
				.Subscribe(y => // clone a scheme
				{
					CloneScheme(!AddClonesCurrent.Value ? Schemes.Value[DEFAULT_SCHEME_ITEM_INDEX] : null);
					AnalyticsManager.Instance.LogEvent(AnalyticsManager.EVENT_BUILDER_COLOR_ADD, null, true, true);
				}).AddTo(this);
		}
	}

	/// <summary>
	/// Creates one list item per COLORS entry in order, so list index and color index agree; a
	/// prefab left inside the container is destroyed afterwards.
	/// </summary>
	protected virtual void InitColors()
	{
		for (int i = 0; i < COLORS.Count; i++)
		{
			var color	= COLORS[i];
			var item	= Instantiate(m_colorListItemPrefab);

			item.gameObject.SetActive(true);
			item.Color.Value = color;
			item.transform.SetParent(m_colorList.ItemContainer.transform, false);
			item.name = color.ToString();
		}

		if (m_colorListItemPrefab.transform.parent == m_colorList.ItemContainer.transform)
		{
			Destroy(m_colorListItemPrefab.gameObject);
		}
	}

	/// <summary>
	/// A color not in COLORS falls back to index 0.
	/// </summary>
	public int GetColorIndex(BrickColor color)
    {
		return Mathf.Max(0, COLORS.IndexOf(color));
    }

	/// <summary>
	/// Matches by exact Color equality; with no match, FirstOrDefault returns index 0, so
	/// GetBrickColor then yields COLORS[0].
	/// </summary>
	public int GetColorIndex(Color color)
    {
		return MoreEnumerable.Index(COLORS.Select(x => x.ToColor())).Where(x => x.Value == color).Select(x => x.Key).FirstOrDefault();
    }

	public BrickColor GetBrickColor(Color color)
    {
		return COLORS[GetColorIndex(color)];
    }

	/// <summary>
	/// Uses the wheel snap's position while a snap exists, otherwise the target's z rotation.
	/// </summary>
	private float TargetWheelRotation
    {
		get
        {
          	return m_wheel.CurrentSnap.Value.HasValue ? m_wheel.CurrentSnap.Value.Value.CurrentPosition : m_wheel.m_target.transform.localEulerAngles.z;
		}
    }

	/// <summary>
	/// Wires every reactive link of the picker; the property getters build their streams on first
	/// use here, which is why Start calls this method.
	/// </summary>
	protected virtual void StartReactive()
	{
		// Remake the scheme item list if schemes updates
		Schemes.Track().Subscribe(x => InitSchemes(x)).AddTo(this);

		// Remake the color item list
		InitColors();

		// When the target scheme item changes, the target index will change
		CurrentSchemeItem.Where(x => x != null).Track().Subscribe(x =>
		{
			// Store subscription so that color updates are only subscribed to the current scheme
			if (_currentSchemeColorsSubscription != null)
            {
				// Dropping the previous item's subscription keeps colors from a deselected item
				// out of the shared subject.
				_currentSchemeColorsSubscription.Dispose();
				_currentSchemeColorsSubscription = null;
            }

			_currentSchemeColorsSubscription = x.Colors.Track().Subscribe(y => _onCurrentSchemeColorsChangedInternal.OnNext(y)).AddTo(this);
		}).AddTo(this);

		// When the target item changes on the scheme wheel, scroll the color list to the equivalent
		m_wheel.TargetItem.Select(x => m_sectors[x].color).Select(color => GetColorIndex(color)).Track().Subscribe(x => m_colorList.Snap(x, false)).AddTo(this);

		// Randomize the initial colors of the wheel sectors
		MoreLinq.MoreEnumerable.ForEach<UnityEngine.UI.RawImage>(
			m_sectors, x => x.color = COLORS[UnityEngine.Random.Range(0, COLORS.Count)].ToColor()
		);
		
		// When the colors are picked, cancel the scheme tween
		PickColor.Where(x => x).Track().Subscribe(x =>
		{
			// Clearing the override hands ColorWheelTween back to its eased value when picking
			// starts again after a delete.
			ColorWheelTweenOverride.Value	= null;

			PickScheme.Value				= false;
		}).AddTo(this);

		PickScheme.Where(x => x).Track().Subscribe(x => PickColor.Value = false).AddTo(this);
		
		// Animate the scheme delete and color tweeners
		PickColor.Where(x => !x).Merge(PickColor.Throttle(TimeSpan.FromSeconds(0.35f)).Where(x => x))
			.DistinctUntilChanged()
			.Select(x => x ? 0.0f : 1.0f)
			.CombineLatest(
				m_forceController.FakeForceActive.CombineLatest(ForceDestroyAnimating, (l, r) => l || r).Throttle(TimeSpan.FromSeconds(0.1)),
				(l, r) => new { tween = l, fake = r ? 1 : 0 }
			)
			.Track()
			.Subscribe(x =>
			{
				// Delete and color tweeners get 0 while picking colors and 1 otherwise; showing
				// waits 0.35 s and hiding is immediate. The color tweeners take the larger of that
				// and the fake force flag (throttled 0.1 s), so they stay at 1 while a force
				// delete is held or animating.
				MoreLinq.MoreEnumerable.ForEach(m_schemeDeleteTweeners, y => y.globalAmount = x.tween);
				MoreLinq.MoreEnumerable.ForEach(m_colorTweeners, y => y.globalAmount = Mathf.Max(x.tween, x.fake));
			}).AddTo(this);

		// Animate the scheme tweeners
		PickScheme.Where(x => !x).Merge(
			PickScheme.ThrottleFrame(1).Throttle(TimeSpan.FromSeconds(0.075f)).Where(x => x)
		)
		.DistinctUntilChanged()
		.Select(x => x ? 0f : 1.0f)
		.Track()
		.Subscribe(x =>
		{
			// Scheme tweeners drop to 0 one frame plus 0.075 s after scheme picking starts and
			// return to 1 as soon as it stops.
			MoreLinq.MoreEnumerable.ForEach(m_schemeTweeners, y => y.globalAmount = x);
		}).AddTo(this);

		// Scale the wheel up from the scale of the current scheme item
		ColorWheelTween.CombineLatest(
			this.ObserveEveryValueChanged(x => x.CurrentSchemeItem.Value == null ? Vector3.one : x.CurrentSchemeItem.Value.transform.localScale).DistinctUntilChanged(),
			(tween, scale) => Vector3.Lerp(scale, Vector3.one * 2.0f, tween)
		).DistinctUntilChanged().Track().Subscribe(x => m_wheel.transform.localScale = x).AddTo(this);

		// Background scale is Lerp(0.75, 1, tween) times Lerp(0.7, 1, (1 - power)^4). Example:
		// tween 1 and power 0.5 give 0.0625, so the scale is about 0.72.
		ColorWheelTween.Select(x => Mathf.Lerp(0.75f, 1.0f, x) * Vector3.one).CombineLatest(m_forceController.fakePower.Select(x => 1.0f - x).Select(x => Mathf.Pow(x, 4f)), (scale, fake) => scale * Mathf.Lerp(0.7f, 1.0f, fake)).DistinctUntilChanged().Track().Subscribe(x =>
		{
			MoreLinq.MoreEnumerable.ForEach(m_pickerWheelBackgroundScale, y => y.transform.localScale = x);
		}).AddTo(this);

		// Fade the wheel background
		ColorWheelTween.Select(x => Mathf.InverseLerp(0.2f, TWEEN_CUTOFF, x)).Select(x => Mathf.Lerp(1.0f, 0.0f, x)).DistinctUntilChanged().CombineLatest(m_forceController.fakePower, (tween, force) =>
		{
			// Brightness falls with force: 0 gives 1, 0.125 gives 1 - sqrt(0.25) = 0.5, and 0.5 or
			// more gives 0. Alpha keeps the tween value up to force 0.5 and fades to 0 at force 1;
			// the tween value itself is 0 when closed and 1 once ColorWheelTween reaches 0.2.
			var brightness = 1.0f - Mathf.Sqrt(Mathf.InverseLerp(0.0f, 0.5f, force));
			var alpha = tween * (1.0f - Mathf.InverseLerp(0.5f, 1.0f, force));
			
			return new Color(brightness, brightness, brightness, alpha);
		}).DistinctUntilChanged().Track().Subscribe(x => m_pickerWheelBackground.color = x).AddTo(this);

		// Tween the color wheel into place from the current scheme item
		ColorWheelTweenSnapped.CombineLatest(
			this.ObserveEveryValueChanged(x => x.CurrentSchemeItem.Value == null ? Vector3.zero : m_wheel.transform.parent.InverseTransformPoint(x.CurrentSchemeItem.Value.SchemeType.Value == SchemeType.ADD ? x.CurrentSchemeItem.Value.m_wheelObject.transform.TransformPoint(Vector3.right * x.CurrentSchemeItem.Value.m_background.rectTransform.rect.width * 2f) : x.CurrentSchemeItem.Value.m_wheelObject.transform.TransformPoint(Vector3.zero))).DistinctUntilChanged(),
			(tween, pos) => Mathf.SmoothStep(1.0f, 0.0f, tween) * pos
		).DistinctUntilChanged().Track().Subscribe(x => m_wheel.transform.localPosition = x).AddTo(this);
		
		// Show Color Wheel
		var showColorPickerBeginThreshold = ColorWheelTween.Select(x => x > TWEEN_CUTOFF).DistinctUntilChanged();
		showColorPickerBeginThreshold.Track().Subscribe(x => m_wheel.gameObject.SetActive(true)).AddTo(this);
		showColorPickerBeginThreshold.Track().Subscribe(x => m_wheel.gameObject.SetActive(x)).AddTo(this);
		// Enables the wheel component when the tween rises past the cutoff and disables it when
		// the tween drops under 0.95, so it stays enabled from the start of opening until closing
		// begins.
		showColorPickerBeginThreshold.Where(x => x)
			.Merge(ColorWheelTween.Select(x => x > 0.95f).DistinctUntilChanged().Where(x => !x))
			.DistinctUntilChanged().Track().Subscribe(x => m_wheel.enabled = x).AddTo(this);

		// Used below as the duration, in seconds, of the highlight tween.
		const float QUAD_SCALE_UP_AMOUNT_INC	= 0.5f;

		// Highlight the scheme selection once it has settled and colors are not being picked
		var schemeSettled = Observable.Merge(
			m_schemeList.TargetItemIndex.CombineLatest(m_schemeList.CurrentItemIndex, (target, current) => target == current).DistinctUntilChanged().Where(x => !x),
			m_schemeList.TargetItemIndex.CombineLatest(m_schemeList.CurrentItemIndex, (target, current) => target == current).DistinctUntilChanged().Throttle(TimeSpan.FromSeconds(0.4f)).Where(x => x)
		).DistinctUntilChanged();

		// Like schemeSettled, which turns false at once and turns true only after target and
		// current index have agreed for 0.4 s, this turns false as soon as a drag starts and true
		// once dragging has stopped for 0.4 s.
		var schemeNotDragging = Observable.Merge(
			Observable.Return(false),
			m_schemeList.Dragging.Where(x => x),
			m_schemeList.Dragging.DistinctUntilChanged().Throttle(TimeSpan.FromSeconds(0.4f)).Where(x => !x)
		).Select(x => !x).DistinctUntilChanged();

		// The highlight target is 0 when the wheel is under 0.1 and the list is settled and not
		// dragged, otherwise 1, eased over 0.5 s. At 0 the highlight has scale 1 and alpha 1; at
		// 1, scale 1.25 and alpha 0.4. Updates are limited to 1 % steps by rounding.
		ColorWheelTween.Select(x => x > 0.1f).DistinctUntilChanged()
			.CombineLatest(
				Observable.Merge(Observable.CombineLatest(schemeSettled, schemeNotDragging, Observable.Return(true)).Select(x => x.All(y => y))),
				(colorPicking, allowed) => !colorPicking && allowed
			)
			.DistinctUntilChanged()
			.Select(x => x ? 0.0f : 1.0f)
			.Interpolate(QUAD_SCALE_UP_AMOUNT_INC, y => Mathf.Sqrt(Mathf.SmoothStep(0f, 1f, y)))
			.DistinctUntilChanged(x => Mathf.Round(x * 100))
			.Track()
			.Subscribe(x => {
				m_schemeHighlight.transform.localScale = Vector3.one * Mathf.SmoothStep(1.0f, 1.25f, x);
				m_schemeHighlight.color = new Color(1.0f, 1.0f, 1.0f, Mathf.SmoothStep(1.0f, 0.4f, x));
			}).AddTo(this);

		showColorPickerBeginThreshold
			.CombineLatest(CurrentSchemeItem.Where(x => x != null && x.gameObject.activeSelf), (active, item) => Tuple.Create(item != null ? item : null, !active))
			.Where(x => x.Item1 != null)
			.Track()
			.Subscribe(x => m_schemeList.ItemContainer.Cast<Transform>().Select(y => y.GetComponent<PaintingSchemeItem>()).ToList().ForEach(y =>
			{
				// While the wheel is shown, the selected item's small wheel is hidden so the large
				// one stands in for it; add items never show one.
				y.m_wheelObject.SetActive((x.Item2 || y != x.Item1) && !(y.SchemeType.Value == SchemeType.ADD));
			}))
			.AddTo(this);

		// Restore the wheel object of the previously selected scheme item
		CurrentSchemeItem.DistinctUntilChanged().Buffer(2, 1).Where(x => x.Count > 1 && x[0] != null && x[1] != null && x[1].gameObject != null && x[1].gameObject.activeSelf).Select(x => x[0])
			.Track()
			.Subscribe(x => x.m_wheelObject.SetActive(!(x.SchemeType.Value == SchemeType.ADD))).AddTo(this);

		// Wheel rotation
		ColorWheelTweenSnapped
			.CombineLatest(Observable.Return(Unit.Default).Merge(PickColor.AsUnitObservable()), (a, b) => a).Select(x => Quaternion.Slerp(Quaternion.AngleAxis(45.0f - m_wheel.m_target.transform.localEulerAngles.z, Vector3.forward), Quaternion.identity, x))
			.Track()
			.Subscribe(x => m_wheel.transform.localRotation = x).AddTo(this);

		ColorWheelTweenSnapped
			.CombineLatest(Observable.Return(Unit.Default).Merge(PickColor.AsUnitObservable()), (a, b) => a).Select(x => Quaternion.Slerp(Quaternion.AngleAxis(45.0f + 180.0f, Vector3.forward), Quaternion.AngleAxis(45.0f - 180.0f, Vector3.forward), x))
			.Track()
			.Subscribe(x => m_pickerWheelGradient.transform.localRotation = x).AddTo(this);
		
		// Gradient alpha is Lerp(1, 0.25, tween) times (1 - power): fully open with no force gives
		// 0.25.
		ColorWheelTween.Select(x => Mathf.Lerp(1.0f, 0.25f, x)).CombineLatest(m_forceController.fakePower, (l, r) => l * (1.0f - r))
			.Track()
			.Subscribe(x => m_pickerWheelGradient.color = new Color(1f, 1f, 1f, x)).AddTo(this);

		// Prepare the wheel when selecting a scheme
		Schemes.CombineLatest(m_schemeList.TargetItemIndex, (schemes, index) => Tuple.Create(schemes, index))
			.Where(x => x.Item2 < x.Item1.Count)
			.Where(x => !PickColor.Value)
			.Track()
			.Subscribe(x => PrepareWheel(x.Item2)).AddTo(this);

		// Delete Scheme Button
		DeleteSchemeAllowed.Where(x => x).Merge(PickColor.DistinctUntilChanged().Where(x => x).Select(x => DeleteSchemeAllowed.Value).Where(x => !x))
			.Select(x => x ? 0.0f : 1.0f)
			.Where(x => m_deleteButtonTweener != null)
			.Track()
			.Subscribe(x => m_deleteButtonTweener.globalAmount = x).AddTo(this);

		// Clone Scheme Button
		ShowCloneButton.Where(x => x).Merge(PickColor.DistinctUntilChanged().Where(x => x).Select(x => ShowCloneButton.Value).Where(x => !x))
			.Where(x => m_cloneButton != null)
			.Track()
			.Subscribe(x => m_cloneButton.SetActive(x)).AddTo(this);

		// When picking a color via scrolling, also set the current wheel color
		m_colorList.Dragging.DistinctUntilChanged().Where(x => !x).Skip(1).DelayFrame(1).Track().Subscribe(x => SetColor(m_colorList.TargetItemTransform.Value.GetComponentInChildren<PaintingColorPickerItem>().Color.Value.ToColor())).AddTo(this);
		// While the color list is dragged, the sector under the wheel previews the centered item's
		// color; one frame after a drag ends, the line above commits the target item's color with
		// SetColor. Skip(1) drops the first not-dragging value, so no commit happens without a
		// drag.
		m_colorList.Dragging.CombineLatest(m_colorList.CurrentItemTransform, (dragging, item) => dragging ? item : null).Where(x => x != null).Select(x => x.GetComponent<PaintingColorPickerItem>().Color.Value.ToColor()).Track().Subscribe(x => CurrentSector.Value.color = x).AddTo(this);

		// Add schemes when auto invoke becomes available
		AutoInvokeAdd.CombineLatest(
			Schemes.CombineLatest(
				CurrentSchemeItem.CombineLatest(m_schemeList.Dragging, (item, dragging) => dragging ? null : item),
				(schemes, item) => schemes.Count > 0 && item != null && item.SchemeType.Value == SchemeType.ADD
			),
			(autoInvoke, isAdd) => autoInvoke && isAdd
		).CombineLatest(PickColor.CombineLatest(PickScheme, (color, scheme) => scheme && !color), (shouldPick, correctState) => shouldPick && correctState)
		.DistinctUntilChanged().Throttle(TimeSpan.FromSeconds(0.5f)).Where(x => x).Track().Subscribe(x => ShowColorPicker()).AddTo(this);

		// Setup force destroy mechanic
		SetupForceDestroy();
	}

	/// <summary>
	/// Uses the world camera of the first Canvas on this object or its ancestors that is not
	/// screen-space overlay; falls back to Camera.main when there is none or that camera is null.
	/// </summary>
	public Camera UiCamera
	{
		get
		{
			return new[] { transform }.Concat(transform.GetAncestors()).Select(x => x.GetComponent<Canvas>()).Where(x => x != null && x.renderMode != UnityEngine.RenderMode.ScreenSpaceOverlay).Select(x => x.worldCamera).FirstOrDefault() ?? UnityEngine.Camera.main;
		}
	}
	
    /// <summary>
    /// Pressing the delete button places the fake force at the button's screen center and activates
    /// it while delete is allowed. Release, or power reaching 1, deactivates it; reaching 1 also
    /// calls DeleteScheme. Meanwhile the wheel shakes by noise scaled by 50 times power squared.
    /// </summary>
    private void SetupForceDestroy()
    {
		// Current force position
		m_forceDeleteButton.OnPointerDownAsObservable().Select(x => UiCamera.WorldToScreenPoint(UiCamera.transform.TransformPoint(m_forceDeleteButton.transform.TransformPoint((m_forceDeleteButton.transform as RectTransform).rect.center)))).Track().Subscribe(x => m_forceController.FakeForcePosition.Value = x).AddTo(this);

		// Force fake activation availability
		Observable.Merge(m_forceDeleteButton.OnPointerDownAsObservable().Select(x => true), m_forceDeleteButton.OnPointerUpAsObservable().Select(x => false), m_forceController.fakePower.Select(power => power >= 1.0f).DistinctUntilChanged().Where(complete => complete).Select(x => false))
			.CombineLatest(DeleteSchemeAllowed, (l, r) => l && r)
			.Track()
			.Subscribe(x => m_forceController.FakeForceActive.Value = x).AddTo(this);

		// Fires once per rise to full power, since DistinctUntilChanged only lets the change to
		// true through.
		m_forceController.fakePower.Select(power => power >= 1.0f)
			.DistinctUntilChanged().Where(x => x).Track().Subscribe(x => DeleteScheme()).AddTo(this);

		// Wheel shake
		m_forceController.fakePower.Select(x => x * x).Select(x => x * 50.0f * SineFakeSmoothNoise.SineFakeSmoothNoise3d(Time.time * 12.0f + 7.5f * x, 12345)).DistinctUntilChanged()
			.Track()
			.Subscribe(x => m_wheel.transform.localPosition = x).AddTo(this);
    }

	/// <summary>
	/// Sector k gets scheme[QUADRANT_TO_COLOR[k]]; for a four-color scheme the sectors show colors
	/// 0, 2, 1, 0. Zip stops at the shorter sequence, so an empty scheme leaves the sectors
	/// unchanged.
	/// </summary>
	private void UpdateWheelSectors(IList<BrickColor> scheme)
	{
		MoreLinq.MoreEnumerable.ForEach<Tuple<RawImage, BrickColor>>(
			m_sectors.Zip(Enumerable.Range(0, scheme.Count).Select(x => scheme[QUADRANT_TO_COLOR[x]]), (a, b) => Tuple.Create(a, b)),
			color => color.Item1.color = color.Item2.ToColor()
		);
	}

	/// <summary>
	/// Index 0, the add item, is redirected to the scheme equal to CurrentScheme (0 if none) or to
	/// the default, depending on AddClonesCurrent. The index is then clamped, the wheel reset to
	/// sector 0, the sectors painted and the color list scrolled to the scheme's first color.
	/// </summary>
	private void PrepareWheel(int schemeIndex)
	{
		if(schemeIndex == ADD_SCHEME_ITEM_INDEX)
		{
			if (AddClonesCurrent.Value)
			{
				schemeIndex = MoreEnumerable.Index(Schemes.Value).Where(x => IsSameColors(CurrentScheme.Value, x.Value)).Select(x => x.Key).FirstOrDefault();
			}
			else
            {
				schemeIndex = DEFAULT_SCHEME_ITEM_INDEX;
            }
		}

		schemeIndex = Mathf.Clamp(schemeIndex, 0, Schemes.Value.Count - 1);
		var scheme	= Schemes.Value[schemeIndex];

		m_wheel.Snap(0);

		UpdateWheelSectors(scheme);

		if (scheme.Count > 0)
        {
			m_colorList.Snap(GetColorIndex(scheme[0]), false);
        }
	}

	/// <summary>
	/// Copies the current scheme and replaces the entry that the target sector shows. Example:
	/// target sector 1 maps to color 2, so scheme[2] changes. A mapped index past the scheme's end
	/// leaves the copy unchanged.
	/// </summary>
	public void SetColor(Color color)
	{
		var oldScheme			= CurrentScheme.Value.ToList().ToArray();
		var scheme				= CurrentScheme.Value.ToList().ToArray();
		int quadrant			= QUADRANT_TO_COLOR[m_wheel.TargetItem.Value];
		var brickColor			= GetBrickColor(color);
		for (int i = 0; i < scheme.Length; i++)
		{
			if (i == quadrant)
			{
				scheme[i]		= brickColor;
			}
		}

		// A protected item is first copied by CloneScheme, which appends the copy and snaps the
		// scheme list to it.
		if (!oldScheme.SequenceEqual(scheme))
        {
			if (CurrentSchemeItem.Value.Protected.Value && AutoCloneProtected.Value)
            {
				CloneScheme(null, true);
            }

			CurrentSector.Value.color				= color;
			// Writing into the existing list, not setting Schemes.Value, keeps InitSchemes from
			// rebuilding the items; setting the item's Colors pushes the new scheme through the
			// shared subject.
			CurrentSchemeItem.Value.Colors.Value	= Schemes.Value[CurrentSchemeIndex.Value] = scheme;
			UpdateWheelSectors(scheme);
        }

		AnalyticsManager.Instance.LogEvent(AnalyticsManager.EVENT_BUILDER_COLOR_EDIT, new[] { Tuple.Create(AnalyticsManager.PARAM_COLOR_ID, brickColor.ToHexString()) }.ToDictionary(k => k.Item1, v => v.Item2), true, true);

		// Runs after every call, whether or not the scheme changed.
		Save();
	}
	
	private void Save()
	{
		// Persists every scheme, the empty add entry included, under the current material names.
		ColorSchemeManager.Instance.SaveColorSchemes(TargetMaterials.Value, Schemes.Value);
	}

	public void AcceptScheme()
    {
		// Switching to scheme picking also clears PickColor, which starts the wheel's close tween.
		PickScheme.Value = true;

		SoundManager.instance.playSound(SoundEvent.GENERIC_OK);
        SoundManager.instance.playSoundDelayed(SoundEvent.PAINTMODE_HIDE_WHEEL, 0.1f);
    }

	/// <summary>
	/// Appends a copy of toClone, or of CurrentScheme when null; the Schemes assignment rebuilds
	/// the items before the snap. Example: with four schemes the copy lands at index 4 and gets
	/// type NORMAL.
	/// </summary>
	public void CloneScheme(IList<BrickColor> toClone = null, bool snapImmediate = true)
	{
		Schemes.Value = Schemes.Value.Concat(new[] { (toClone ?? CurrentScheme.Value).ToList() }).ToList().ToArray();
		
		int newIndex = Schemes.Value.Count - 1;
		m_schemeList.Snap(newIndex, snapImmediate);

		var newScheme = Schemes.Value[newIndex].ToList().ToArray();
		CurrentSchemeItem.Value.Colors.Value = Schemes.Value[newIndex] = newScheme;
		CurrentSchemeItem.Value.SchemeType.Value = GetSchemeType(newIndex);

		// Counts every child by position, which lines up with scheme indices because InitSchemes
		// moves the prefab out of the container.
		var targetChild = m_schemeList.ItemContainer.transform.Cast<Transform>().Skip(newIndex).FirstOrDefault().GetComponent<PaintingSchemeItem>();
		targetChild.m_wheelObject.SetActive(false);

		// Hides the new item's small wheel again at the end of this frame and the next two, since
		// other subscriptions can turn it back on while the list settles.
		Observable.Merge(
			Observable.Return(Unit.Default).DelayFrame(0, FrameCountType.EndOfFrame),
			Observable.Return(Unit.Default).DelayFrame(1, FrameCountType.EndOfFrame),
			Observable.Return(Unit.Default).DelayFrame(2, FrameCountType.EndOfFrame)
		).Track().Subscribe(x => targetChild.m_wheelObject.SetActive(false)).AddTo(this);
	}

	private const float FORCE_DESTROY_ANIMATION_DURATION	= 1.125f;
	private const float FORCE_DESTROY_DELAY_DURATION		= 0.525f;

	/// <summary>
	/// Replaces the wheel with a visual-only copy that falls away and breaks apart, removes the
	/// selected scheme, then after a delay selects the default slot again.
	/// </summary>
	public void DeleteScheme()
    {
		if (!DeleteSchemeAllowed.Value) return;

		// Holds the color tweeners at full while the copy animates; reset when the fall completes.
		ForceDestroyAnimating.Value	= true;

		var clone = Instantiate(m_wheel.gameObject);

		// Strip the clone down to visuals only
		MoreLinq.MoreEnumerable.ForEach(clone.GetComponentsInChildren<MonoBehaviour>().Where(x => !(x is UIBehaviour)).Where(x => x != null), component => DestroyImmediate(component));
		// Removing the background-scale objects by name keeps those parts out of the falling copy;
		// the earlier step strips scripts other than UI components so the copy does not react to
		// input or streams.
		MoreLinq.MoreEnumerable.ForEach(clone.GetComponentsInChildren<Transform>().Where(x => m_pickerWheelBackgroundScale.Select(y => y.name).Contains(x.name)).Select(x => x.gameObject).Where(x => x != null), x => Destroy(x));
		
		clone.transform.SetParent(m_wheel.transform.parent, false);

		var destroyGraphicsAnimating = Observable.Return(Unit.Default).Delay(TimeSpan.FromSeconds(FORCE_DESTROY_ANIMATION_DURATION)).Publish().RefCount();

		// Animate the wheel being destroyed
		Observable.Return(clone.transform.GetAncestors().Select(x => x.GetComponent<Canvas>()).Where(x => x != null).Select(x => Vector3.down * 10000.0f).FirstOrDefault())
			.Interpolate(FORCE_DESTROY_ANIMATION_DURATION, y => y * y * y, clone.transform.position)
			.TakeUntil(destroyGraphicsAnimating)
			.Track()
			.Subscribe(x => clone.transform.localPosition = x, () => {
				Destroy(clone);
				ForceDestroyAnimating.Value = false;
				Save();
			}).AddTo(this);

		m_wheel.gameObject.SetActive(false);
		clone.SetActive(true);

		// Animate the wheel's parts being destroyed
		var quadrants = clone.transform
			.GetComponentsInChildren<UnityEngine.UI.RawImage>(true).Where(x => x.name.StartsWith("Quadrant ")).ToArray().Zip(clone.transform
			.GetComponentsInChildren<UnityEngine.UI.Image>(true).Where(x => x.name.StartsWith("Slug ")).ToArray(), (l, r) => { r.transform.SetParent(l.transform, true); return l; } )
			.Select(x => x.transform)
			.ToArray();

		// Each quadrant, with its slug, flies outward along its offset from the wheel center by
		// 12.5 plus up to 7.5 times that offset, and turns by up to 180 degrees about a random
		// axis. Both animations stop when destroyGraphicsAnimating fires after 1.125 s.
		quadrants.ToObservable().SelectMany(quadrant =>
		{
			float slugDistance	= 12.5f;
			float slugDriftMax	= 7.5f;
			float angleMax		= 180.0f;

			var position		= quadrant.localPosition;
			var direction		= quadrant.transform.TransformPoint(((quadrant as RectTransform).rect.center)) - clone.transform.position;
			var positionTo		= quadrant.parent.InverseTransformPoint(quadrant.position + direction * slugDistance + direction * UnityEngine.Random.value * slugDriftMax);

			var rotation		= quadrant.localRotation;
			var rotationTo		= rotation * Quaternion.AngleAxis(UnityEngine.Random.value * angleMax, UnityEngine.Random.insideUnitSphere.normalized);

			return Observable.Zip(
				Observable.Return(positionTo).Interpolate(FORCE_DESTROY_ANIMATION_DURATION, x => x * x, position),
				Observable.Return(rotationTo).Interpolate(FORCE_DESTROY_ANIMATION_DURATION, x => x, rotation),
				(l, r) => Tuple.Create(quadrant, l, r)
			);
		}).TakeUntil(destroyGraphicsAnimating)
		.Track()
		.Subscribe(x =>
		{
			x.Item1.localPosition = x.Item2;
			x.Item1.localRotation = x.Item3;
		}).AddTo(this);

		// Computed before removal: with three schemes this is 1, and with a single scheme it is
		// clamped to 0.
		var targetIndex = Mathf.Clamp(DEFAULT_SCHEME_ITEM_INDEX, 0, Schemes.Value.Count - 1);

		AnalyticsManager.Instance.LogEvent(AnalyticsManager.EVENT_BUILDER_COLOR_DELETE, null, true, true);
		
		// Removes the selected scheme by position; the Schemes assignment rebuilds the scheme
		// items.
		Schemes.Value = MoreEnumerable.Index(Schemes.Value).Where(x => x.Key != CurrentSchemeIndex.Value).Select(x => x.Value).ToArray();

		// Select next scheme
		Observable.Return(Unit.Default).Delay(TimeSpan.FromSeconds(FORCE_DESTROY_DELAY_DURATION)).Track().Subscribe(x =>
		{
		}, () =>
		{
			// After the 0.525 s delay and two more frames, scheme picking is turned back on, the
			// target slot is prepared and snapped to if it still exists, and its item gets a fresh
			// copy of its colors. Two frames later, the override pins ColorWheelTween at 0 until
			// PickColor turns on again.
			Observable.Return(Unit.Default).DelayFrame(2, FrameCountType.EndOfFrame).Do(x => PickScheme.Value = true).Do(x =>
			{
				if (targetIndex < Schemes.Value.Count)
				{
					PrepareWheel(targetIndex);
					m_schemeList.Snap(targetIndex);

					var scheme = Schemes.Value[targetIndex].ToList().ToArray();
					CurrentSchemeItem.Value.Colors.Value = Schemes.Value[targetIndex] = scheme;
					CurrentSchemeItem.Value.SchemeType.Value = GetSchemeType(targetIndex);
				}

				m_wheel.gameObject.SetActive(false);

			}).DelayFrame(2, FrameCountType.EndOfFrame).Track().Subscribe(x =>
			{
				// Restore wheel dynamics
				ColorWheelTweenOverride.Value = 0;
			}).AddTo(this);
		}).AddTo(this);
	}

	/// <summary>
	/// Sounds for selection, dragging and wheel turns play only in the matching mode and while the
	/// picker is visible.
	/// </summary>
	private void StartSoundReactive()
	{
		CurrentSchemeIndex.Where(x => PickScheme.Value && Visible.Value).Track().Subscribe(x => SoundManager.instance.playSoundDelayed(SoundEvent.PAINTMODE_SELECT_SCHEME, 0.5f)).AddTo(this);
		m_schemeList.Dragging.Where(x => x).Track().Subscribe(x => SoundManager.instance.playSound(SoundEvent.PAINTMODE_UNSELECT_SCHEME)).AddTo(this);

		PickColor.Where(x => x).Track().Subscribe(x =>
		{
			SoundManager.instance.playSound(SoundEvent.PAINTMODE_SHOW_WHEEL);
			AnalyticsManager.Instance.LogEvent(AnalyticsManager.EVENT_BUILDER_COLOR_PALETTE, null, true, true);
		}).AddTo(this);

		CurrentColorIndex.Where(x => PickColor.Value && Visible.Value).Track().Subscribe(x =>
		{
			SoundManager.instance.playSoundDelayed(SoundEvent.PAINTMODE_PICK_COLOR, 0.25f);
			SoundManager.instance.playSound(SoundEvent.GENERIC_OK2);
		}).AddTo(this);

		m_wheel.TargetItem.Where(x => PickColor.Value && Visible.Value).Track().Subscribe(x => SoundManager.instance.playSound(SoundEvent.PAINTMODE_TURN_WHEEL)).AddTo(this);
	}


	/// <summary>
	/// Completing the subject ends the streams built on it; the stored item subscription is
	/// disposed as well.
	/// </summary>
	private void OnDestroy()
	{
		_onCurrentSchemeColorsChangedInternal.OnCompleted();

		if (_currentSchemeColorsSubscription != null)
        {
			_currentSchemeColorsSubscription.Dispose();
			_currentSchemeColorsSubscription = null;
        }
	}

	/// <summary>
	/// Assigned by position in the scheme list through GetSchemeType.
	/// </summary>
	public enum SchemeType
    {
		NORMAL,
		ADD,
		DEFAULT,
    }
}
