/*
 * Drives a progress shader on a UI graphic from two inputs, Progress and Thickness. Five derived
 * values are built lazily as cached reactive properties that drop repeated values, and
 * StartReactive binds each one to a float on a per-instance copy of the material. Init creates
 * that copy, so it must run before the bindings; Start runs both in that order, and Prepare runs
 * Init early.
 */
using System;
using UnityEngine;
using UniRx;
using UnityEngine.UI;

public class ProgressShaderController : MonoBehaviour
{
	private const float PI3 = 3 * Mathf.PI;
	private const float PI3_SQ = PI3 * PI3;

	public Graphic target;

	public Material material { get; private set; }

	public FloatReactiveProperty Progress = new FloatReactiveProperty(0);
	public FloatReactiveProperty Thickness = new FloatReactiveProperty(0.3675f);

	private IReadOnlyReactiveProperty<float> _width = null;
	public IReadOnlyReactiveProperty<float> Width {
		get {
			// Width follows progress up to the thickness. With the default thickness of 0.3675 and
			// PI3_SQ ≈ 88.83, it saturates at progress ≈ 0.0041. At progress 0 the clamp floor
			// gives 0.3675 × 0.0002 = 0.0000735, which keeps the divisions below finite for a
			// positive thickness.
			return _width ?? (_width = Thickness.CombineLatest(Progress, (thickness, progress) => thickness * Mathf.Clamp(progress * PI3_SQ / thickness, 0.0002f, 1))
				.DistinctUntilChanged()
				.ToReadOnlyReactiveProperty()
				.AddTo(this));
		}
	}

	private IReadOnlyReactiveProperty<float> _offsetMultiplier = null;
	public IReadOnlyReactiveProperty<float> OffsetMultiplier {
		get {
			return _offsetMultiplier ?? (_offsetMultiplier = Width.Select(x => -2 / x)
				.DistinctUntilChanged()
				.ToReadOnlyReactiveProperty()
				.AddTo(this));
		}
	}

	private IReadOnlyReactiveProperty<float> _offsetInner = null;
	public IReadOnlyReactiveProperty<float> OffsetInner {
		get {
			// At a saturated width of 0.3675 the inner term is -0.6325 and the multiplier is -2 /
			// 0.3675 ≈ -5.44, giving 5.44 × 0.6325 + 1 ≈ 4.44.
			return _offsetInner ?? (_offsetInner = Width.CombineLatest(Thickness, (width, thickness) => width - 1 + (width - thickness) * -0.5f)
				.CombineLatest(OffsetMultiplier, (inner, offsetMultiplier) => offsetMultiplier * inner + 1)
				.DistinctUntilChanged()
				.ToReadOnlyReactiveProperty()
				.AddTo(this));
		}
	}

	private IReadOnlyReactiveProperty<float> _capMultiplier = null;
	public IReadOnlyReactiveProperty<float> CapMultiplier {
		get {
			return _capMultiplier ?? (_capMultiplier = Width.Select(x => PI3 / x)
				.DistinctUntilChanged()
				.ToReadOnlyReactiveProperty()
				.AddTo(this));
		}
	}

	private IReadOnlyReactiveProperty<float> _endCapOffset = null;
	public IReadOnlyReactiveProperty<float> EndCapOffset {
		get {
			// With width saturated at 0.3675 the cap multiplier is 9.42 / 0.3675 ≈ 25.6, so
			// progress 0.5 gives an end cap offset of about -12.8.
			return _endCapOffset ?? (_endCapOffset = Progress.CombineLatest(CapMultiplier, (progress, capMultiplier) => -progress * capMultiplier)
				.DistinctUntilChanged()
				.ToReadOnlyReactiveProperty()
				.AddTo(this));
		}
	}

	private bool _initialized = false;
	void Start()
	{
		Init();
		StartReactive();
	}

	void Init()
	{
		if (_initialized)
		{
			return;
		}
		_initialized = true;

		if (target == null)
		{
			target = GetComponent<Graphic>();
		}

		if (material == null)
		{
			// Copies the graphic's material and assigns the copy back, so the shader writes below
			// affect only this graphic.
			target.material = material = new Material(target.material);
		}

		// Hides the graphic while progress is zero or less, and shows it once progress goes above
		// zero.
		Progress.Select(x => x > 0)
			.DistinctUntilChanged()
			.Where(x => target != null)
			.Subscribe(x =>
				{
					target.enabled = x;
				})
			.AddTo(this);
	}

	protected virtual void StartReactive()
	{
		Width.BindShaderProperty(this, "_Width");
		OffsetMultiplier.BindShaderProperty(this, "_OffsetMultiplier");
		OffsetInner.BindShaderProperty(this, "_OffsetInner");
		CapMultiplier.BindShaderProperty(this, "_CapMultiplier");
		EndCapOffset.BindShaderProperty(this, "_EndCapOffset");
	}

	public static ProgressShaderController Prepare(GameObject go)
	{
		var c = go.GetComponent<ProgressShaderController>();
		if (c == null)
		{
			c = go.AddComponent<ProgressShaderController>();
		}
		c.Init();
		return c;
	}
}

public static class ProgressShaderControllerExts
{
	public static IDisposable BindShaderProperty(this IObservable<float> src, ProgressShaderController dst, string shaderProperty, bool addToController = true)
	{
		return BindShaderProperty(src, dst, Shader.PropertyToID(shaderProperty), addToController);
	}

	public static IDisposable BindShaderProperty(this IObservable<float> src, ProgressShaderController dst, int shaderPropertyId, bool addToController = true)
	{
        var d = src.Subscribe(v => dst.material.SetFloat(shaderPropertyId, v));
    	if (addToController)
	        return d.AddTo(dst.gameObject);
        else
            return d;
	}
}
