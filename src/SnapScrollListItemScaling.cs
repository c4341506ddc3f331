/*
 * Drives an item's scale and position from where it sits in a snap scroll list. Offset is a
 * normalized signed distance, recomputed when the item moves or is reparented; three shaped copies
 * of it, each with its own exponent, feed one scale curve and two translation curves. The derived
 * properties are built lazily on first access and disposed with this component, and StartReactive
 * subscribes them once in Start, writing ScaleTransform.localScale and
 * TranslateTransform.localPosition.
 */
using UniRx;
using UniRx.Triggers;
using UnityEngine;
using System.Linq;

public class SnapScrollListItemScaling : MonoBehaviour
{
	public SnapScrollList m_snapScrollList;
	
	public Canvas m_canvas;
	
	public SnapScrollList SnapScrollList { get { return m_snapScrollList != null ? m_snapScrollList : TransformAncestry.GetAncestors (transform).Select (x => x.GetComponent<SnapScrollList>()).First (x => x != null); } }

	public Canvas Canvas { get { return m_canvas != null ? m_canvas : TransformAncestry.GetAncestors (transform).Select (x => x.GetComponent<Canvas>()).First (x => x != null); } }

	public Transform ScaleTransform;

	public Transform TranslateTransform;

	public FloatReactiveProperty ScaleExponent = new FloatReactiveProperty(1);

	public FloatReactiveProperty TranslationExponent = new FloatReactiveProperty(1);

	public FloatReactiveProperty TranslationExponentMid = new FloatReactiveProperty(1);
	
	public FloatReactiveProperty ScaleMin = new FloatReactiveProperty(0.75f);

	public FloatReactiveProperty ScaleMax = new FloatReactiveProperty(1);

	public Vector3ReactiveProperty TranslationMin = new Vector3ReactiveProperty(Vector3.zero);

	public Vector3ReactiveProperty TranslationMax = new Vector3ReactiveProperty(Vector3.zero);
	
	public Vector3ReactiveProperty TranslationMidMin = new Vector3ReactiveProperty(Vector3.zero);

	public Vector3ReactiveProperty TranslationMidMax = new Vector3ReactiveProperty(Vector3.zero);
	
	private float CalculateOffset()
	{
		// Doubles the list's offset for this item and divides by the canvas world span, so an
		// offset of 100 over a span of 400 gives 0.5.
		return 2.0f*SnapScrollList.CalculateOffset(transform as RectTransform)/SnapScrollList.GetWorldSpan(Canvas.transform as RectTransform, true);
	}

	IReadOnlyReactiveProperty<float> _offset = null;
	public IReadOnlyReactiveProperty<float> Offset
	{
		get
		{
			if (_offset == null)
			{
				// Return gives the property a value at once, position is polled every frame, and
				// DistinctUntilChanged drops repeated values so the curves downstream update only
				// on real change.
				_offset = Observable.Merge
				(
					Observable.Return(Unit.Default),
					this.ObserveEveryValueChanged(x => transform.position).AsUnitObservable(),
					this.OnTransformParentChangedAsObservable()
				)
				.Select(x=>CalculateOffset())
							.DistinctUntilChanged()
							.Track()
							.ToReadOnlyReactiveProperty()
							.AddTo(this);
			}
			return _offset;
		}
	}
	
	IReadOnlyReactiveProperty<float> _scaleOffset = null;
	private IReadOnlyReactiveProperty<float> ScaleOffset
	{
		get
		{
			if (_scaleOffset == null)
			{
				// The signed power keeps direction while reshaping magnitude: offset -0.5 with
				// exponent 2 gives -0.25.
				_scaleOffset = Offset
							.CombineLatest(ScaleExponent, (offset, exponent) => Mathf.Sign(offset)*Mathf.Pow(Mathf.Abs(offset), exponent))
							.Track()
							.ToReadOnlyReactiveProperty()
							.AddTo(this);
			}
			return _scaleOffset;
		}
	}

	IReadOnlyReactiveProperty<float> _translationOffset = null;
	public IReadOnlyReactiveProperty<float> TranslationOffset
	{
		get
		{
			if (_translationOffset == null)
			{
				_translationOffset = Offset
							.CombineLatest(TranslationExponent, (offset, exponent) => Mathf.Sign(offset)*Mathf.Pow(Mathf.Abs(offset), exponent))
							.Track()
							.ToReadOnlyReactiveProperty()
							.AddTo(this);
			}
			return _translationOffset;
		}
	}

	IReadOnlyReactiveProperty<float> _translationOffsetMid = null;
	public IReadOnlyReactiveProperty<float> TranslationOffsetMid
	{
		get
		{
			if (_translationOffsetMid == null)
			{
				// Bell shape that is 0 at magnitude 0 and 1 and peaks at 1 when magnitude is 0.5;
				// magnitude 0.25 gives 0.5 before the exponent, with the offset's sign kept.
				_translationOffsetMid = Offset
							.CombineLatest(TranslationExponentMid, (offset, exponent) => Mathf.Sign(offset)*Mathf.Pow(0.5f-0.5f*Mathf.Cos(Mathf.Abs(offset)*Mathf.PI*2f), exponent))
							.Track()
							.ToReadOnlyReactiveProperty()
							.AddTo(this);
			}
			return _translationOffsetMid;
		}
	}

	void Start()
	{
		StartReactive();
	}

	protected virtual void StartReactive()
	{
		Observable.CombineLatest(ScaleOffset, ScaleMin, ScaleMax)
			.Select(x=>Mathf.SmoothStep(x[2], x[1], Mathf.Abs(x[0])))
			.Where(x=>ScaleTransform!=null)
			.Track()
			.Subscribe(x=>
			{
				ScaleTransform.localScale = Vector3.one*x;
			})
			.AddTo(this);

		TranslationOffset
			.CombineLatest(Observable.CombineLatest(TranslationMin, TranslationMax), (offset, range) => UniRx.Tuple.Create(offset, range))
			.Select(x=>Mathf.SmoothStep(0, 1, Mathf.Clamp01(-x.Item1))*x.Item2[0]+Mathf.SmoothStep(0, 1, Mathf.Clamp01(x.Item1))*x.Item2[1])
			.CombineLatest(TranslationOffsetMid.CombineLatest(Observable.CombineLatest(TranslationMidMin, TranslationMidMax), (offset, range) => UniRx.Tuple.Create(offset, range))
				.Select(x=>Mathf.SmoothStep(0, 1, Mathf.Clamp01(-x.Item1))*x.Item2[0]+Mathf.SmoothStep(0, 1, Mathf.Clamp01(x.Item1))*x.Item2[1]), (ext, mid) => ext+mid)
			.Where(x=>TranslateTransform!=null)
			.Track()
			.Subscribe(x=>
			{
				TranslateTransform.localPosition = x;
			})
			.AddTo(this);
	}
}
