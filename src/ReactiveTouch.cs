/*
 * Merges mouse button 0, touches and the fakeTouch flag into per-frame reactive state: active,
 * down and up flags for each source and combined, a pointer position, timed last-down and last-up
 * records, click events, and multi-touch span and pinch. Update calls UpdateState each frame,
 * which samples Input and writes the private ReactiveProperty fields. The public read-only views
 * are built lazily on first access and are disposed with the component. StartReactive turns the
 * combined down and up edges into LastDown and LastUp, then emits Click either from clickButton's
 * onClick or from a time and distance test on that pair. A left-button drag with a modifier key
 * held stands in for a second finger.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using UniRx;
using System.Linq;
using UnityEngine.UI;

using UnityEngine.EventSystems;

[DisallowMultipleComponent]
public class ReactiveTouch : MonoBehaviour
{
	/// <summary>
	/// Last frame's combined active state, which UpdateState compares against to produce one-frame
	/// AnyDown and AnyUp edges.
	/// </summary>
	bool _prevAnyActive;

	/// <summary>
	/// Set when a press starts over a UI element and held until that press ends, so the source
	/// reports nothing for it. Mouse uses button-0 down and up; touch uses the touch count leaving
	/// and returning to zero.
	/// </summary>
	bool _ignoreMouse, _ignoreTouch;

	readonly ReactiveProperty<bool> _mouseActive = new ReactiveProperty<bool>();
	readonly ReactiveProperty<bool> _mouseDown = new ReactiveProperty<bool>();
	readonly ReactiveProperty<bool> _mouseUp = new ReactiveProperty<bool>();

	readonly ReactiveProperty<bool> _touchActive = new ReactiveProperty<bool>(), _touchDown = new ReactiveProperty<bool>(), _touchUp = new ReactiveProperty<bool>();
	readonly ReactiveProperty<bool> _anyActive = new ReactiveProperty<bool>(), _anyDown = new ReactiveProperty<bool>(), _anyUp = new ReactiveProperty<bool>();
	/// <summary>
	/// Each public view is created on first access and cached in the field below it. AddTo ties its
	/// disposal to this component.
	/// </summary>
	public IReadOnlyReactiveProperty<bool> MouseActive => _mouseActiveRO ?? (_mouseActiveRO = LeakTrackingRx.Track<bool>(_mouseActive).ToReadOnlyReactiveProperty().AddTo(this));
	IReadOnlyReactiveProperty<bool> _mouseActiveRO;
	public IReadOnlyReactiveProperty<bool> MouseDown => _mouseDownRO ?? (_mouseDownRO = LeakTrackingRx.Track<bool>(_mouseDown).ToReadOnlyReactiveProperty().AddTo(this));
	IReadOnlyReactiveProperty<bool> _mouseDownRO;
	public IReadOnlyReactiveProperty<bool> MouseUp => _mouseUpRO ?? (_mouseUpRO = LeakTrackingRx.Track<bool>(_mouseUp).ToReadOnlyReactiveProperty().AddTo(this));
	IReadOnlyReactiveProperty<bool> _mouseUpRO;
	public IReadOnlyReactiveProperty<bool> TouchActive => _touchActiveRO ?? (_touchActiveRO = LeakTrackingRx.Track<bool>(_touchActive).ToReadOnlyReactiveProperty().AddTo(this));
	IReadOnlyReactiveProperty<bool> _touchActiveRO;
	public IReadOnlyReactiveProperty<bool> TouchDown => _touchDownRO ?? (_touchDownRO = LeakTrackingRx.Track<bool>(_touchDown).ToReadOnlyReactiveProperty().AddTo(this));
	IReadOnlyReactiveProperty<bool> _touchDownRO;
	public IReadOnlyReactiveProperty<bool> TouchUp => _touchUpRO ?? (_touchUpRO = LeakTrackingRx.Track<bool>(_touchUp).ToReadOnlyReactiveProperty().AddTo(this));
	IReadOnlyReactiveProperty<bool> _touchUpRO;
	public IReadOnlyReactiveProperty<bool> AnyActive => _anyActiveRO ?? (_anyActiveRO = LeakTrackingRx.Track<bool>(_anyActive).ToReadOnlyReactiveProperty().AddTo(this));
	IReadOnlyReactiveProperty<bool> _anyActiveRO;
	public IReadOnlyReactiveProperty<bool> AnyDown => _anyDownRO ?? (_anyDownRO = LeakTrackingRx.Track<bool>(_anyDown).ToReadOnlyReactiveProperty().AddTo(this));
	IReadOnlyReactiveProperty<bool> _anyDownRO;
	public IReadOnlyReactiveProperty<bool> AnyUp => _anyUpRO ?? (_anyUpRO = LeakTrackingRx.Track<bool>(_anyUp).ToReadOnlyReactiveProperty().AddTo(this));
	IReadOnlyReactiveProperty<bool> _anyUpRO;

	/// <summary>
	/// When inclusiveUI is true, every qualifying UI element blocks input; when false, only those
	/// under includeUI do. Anything under excludeUI never blocks.
	/// </summary>
	public bool inclusiveUI = true;
	public Transform[] includeUI = new Transform[0];
	public Transform[] excludeUI = new Transform[0];

	/// <summary>
	/// Added to the averaged pointer position so the reported position doesn't jump when contacts
	/// are added or removed; it is reset to zero when nothing is active.
	/// </summary>
	Vector2 _currentOffset;

	readonly ReactiveProperty<Vector2?> _currentPosition = new ReactiveProperty<Vector2?>();
	public IReadOnlyReactiveProperty<Vector2?> CurrentPosition => _currentPositionRO ?? (_currentPositionRO = LeakTrackingRx.Track<Vector2?>(_currentPosition).ToReadOnlyReactiveProperty().AddTo(this));
	IReadOnlyReactiveProperty<Vector2?> _currentPositionRO;
	/// <summary>
	/// Drops the null frames, so it keeps the last known position after release. It is read when
	/// recording LastUp and clicks.
	/// </summary>
	public IReadOnlyReactiveProperty<Vector2> LastPosition => _lastPositionRO ?? (_lastPositionRO = LeakTrackingRx.Track<Vector2>(CurrentPosition.Where(x => x.HasValue).Select(x => x.Value)).ToReadOnlyReactiveProperty().AddTo(this));
	IReadOnlyReactiveProperty<Vector2> _lastPositionRO;

	/// <summary>
	/// Pairs of (Time.time, position), null until the first press or release is recorded.
	/// </summary>
	readonly ReactiveProperty<Tuple<float, Vector2> > _lastDown = new ReactiveProperty<Tuple<float, Vector2> >();
	readonly ReactiveProperty<Tuple<float, Vector2> > _lastUp = new ReactiveProperty<Tuple<float, Vector2> >();
	public IReadOnlyReactiveProperty<Tuple<float, Vector2> > LastDown => _lastDownRO ?? (_lastDownRO = LeakTrackingRx.Track<Tuple<float, Vector2> >(_lastDown).ToReadOnlyReactiveProperty().AddTo(this));
	IReadOnlyReactiveProperty<Tuple<float, Vector2> > _lastDownRO;
	public IReadOnlyReactiveProperty<Tuple<float, Vector2> > LastUp => _lastUpRO ?? (_lastUpRO = LeakTrackingRx.Track<Tuple<float, Vector2> >(_lastUp).ToReadOnlyReactiveProperty().AddTo(this));
	IReadOnlyReactiveProperty<Tuple<float, Vector2> > _lastUpRO;

	/// <summary>
	/// Touch count seen on the previous UpdateState; a mismatch with Input.touchCount marks a
	/// change of fingers.
	/// </summary>
	IntReactiveProperty _touchCount = new IntReactiveProperty(0);
	public IReadOnlyReactiveProperty<int> TouchCount => _touchCountRO ?? (_touchCountRO = LeakTrackingRx.Track<int>(_touchCount).ToReadOnlyReactiveProperty().AddTo(this));
	IReadOnlyReactiveProperty<int> _touchCountRO;

	/// <summary>
	/// Key names passed to Input.GetKey; the polled value emits only when it changes.
	/// </summary>
	public string[] multiTouchModifiers = new string[] { "left ctrl", "right ctrl" };
	public IReadOnlyReactiveProperty<bool> MultiTouchModifierPressed => _multiTouchModifierPressed ?? (_multiTouchModifierPressed = LeakTrackingRx.Track<bool>(this.ObserveEveryValueChanged(x => multiTouchModifiers == null ? false : multiTouchModifiers.Any(y => Input.GetKey(y)))).ToReadOnlyReactiveProperty().AddTo(this));
	IReadOnlyReactiveProperty<bool> _multiTouchModifierPressed;

	/// <summary>
	/// Mouse position of the latest left-button release made without a modifier held. It anchors
	/// the simulated second finger.
	/// </summary>
	public IReadOnlyReactiveProperty<Vector2?> MultiTouchModifierPositionBase => _multiTouchModifierPositionBase ?? (_multiTouchModifierPositionBase = LeakTrackingRx.Track<Vector2?>(Observable.EveryUpdate().Select(x => Input.GetMouseButtonUp(0)).Where(x => x && !MultiTouchModifierPressed.Value).Select(x => (Vector2?)(Vector2)Input.mousePosition).DistinctUntilChanged()).ToReadOnlyReactiveProperty().AddTo(this));
	IReadOnlyReactiveProperty<Vector2?> _multiTouchModifierPositionBase;
	/// <summary>
	/// Mouse position each frame while button 0 and a modifier are both held, otherwise null.
	/// </summary>
	public IReadOnlyReactiveProperty<Vector2?> MultiTouchModifierPositionCurrent => _multiTouchModifierPositionCurrent ?? (_multiTouchModifierPositionCurrent = LeakTrackingRx.Track<Vector2?>(Observable.EveryUpdate().Select(x => Input.GetMouseButton(0)).CombineLatest(MultiTouchModifierPressed, (mouse, modifier) => mouse && modifier).Select(x => x ? (Vector2?)(Vector2)Input.mousePosition : null)).ToReadOnlyReactiveProperty().AddTo(this));
	IReadOnlyReactiveProperty<Vector2?> _multiTouchModifierPositionCurrent;

	/// <summary>
	/// True with two or more touches, or with an active mouse plus a held modifier, which counts as
	/// two (1 + 1 &gt; 1). A mouse press that started over UI isn't active, so it doesn't count.
	/// </summary>
	public IReadOnlyReactiveProperty<bool> MultiTouching => _multiTouching ?? (_multiTouching = LeakTrackingRx.Track<bool>(TouchCount.CombineLatest(MouseActive.CombineLatest(MultiTouchModifierPressed, (mouse, modifier) => (mouse ? 1 : 0) + (modifier ? 1 : 0)), (touchCount, mouseCount) => touchCount > 1 || mouseCount > 1).DistinctUntilChanged()).ToReadOnlyReactiveProperty().AddTo(this));
	IReadOnlyReactiveProperty<bool> _multiTouching;

	/// <summary>
	/// Combining with EveryUpdate reruns the selector every frame while multi-touching. The result
	/// is the mean distance of the contacts from GetMultiTouchCenter, or 0 when not multi-touching
	/// or there is no center.
	/// </summary>
	public IReadOnlyReactiveProperty<float> MultiTouchSpan => _multiTouchSpan ?? (_multiTouchSpan = LeakTrackingRx.Track<float>(MultiTouching.CombineLatest(Observable.EveryUpdate(), (mt, every) => mt).Select(x => {
		if (!x)
			return 0f;
		var center = GetMultiTouchCenter();
		if (!center.HasValue)
			return 0f;
		int touchCount = 0;
		float result = 0;
		foreach (var touch in Input.touches) {
			result += Vector2.Distance(touch.position, center.Value);
			++touchCount;
		}
		// The simulated pair adds two contacts. Example: base (0,0), current (100,0), center
		// (50,0) gives (50 + 50) / 2 = 50. Without a base, the current position stands in for it.
		if (MultiTouchModifierPositionCurrent.Value.HasValue) {
			result += Vector2.Distance(MultiTouchModifierPositionBase.Value ?? MultiTouchModifierPositionCurrent.Value.Value, center.Value);
			result += Vector2.Distance(MultiTouchModifierPositionCurrent.Value.Value, center.Value);
			touchCount += 2;
		}
		return result / touchCount;
	}).DistinctUntilChanged()).ToReadOnlyReactiveProperty().AddTo(this));
	IReadOnlyReactiveProperty<float> _multiTouchSpan;

	/// <summary>
	/// Samples state at the end of each frame, and Buffer(2,1) pairs each frame with the one
	/// before. It emits the span change only when both frames are multi-touching with the same
	/// touch count, so adding a finger causes no jump. Example: a span going from 80 to 95 gives
	/// 15. The value is delivered one frame later.
	/// </summary>
	public IReadOnlyReactiveProperty<float> Pinch => _pinch ?? (_pinch = LeakTrackingRx.Track<float>(Observable.EveryEndOfFrame().Select(x => new { touchCount = TouchCount.Value, multiTouching = MultiTouching.Value, span = MultiTouchSpan.Value }).Buffer(2, 1).Where(x => x[0].touchCount == x[1].touchCount && x[1].multiTouching && x[0].multiTouching && x[1].span != x[0].span).Select(x => x[1].span - x[0].span).DelayFrame(1)).ToReadOnlyReactiveProperty().AddTo(this));
	IReadOnlyReactiveProperty<float> _pinch;

	readonly Subject<Vector2> _click = new Subject<Vector2>();
	public IObservable<Vector2> Click => _click;

	/// <summary>
	/// When true, counts as active in the combined state even with no pointer down. Position then
	/// comes only from LastPosition.
	/// </summary>
	public BoolReactiveProperty fakeTouch = new BoolReactiveProperty();

	/// <summary>
	/// Set true to drop the click of the current press. AwakeReactive clears it one frame after the
	/// next combined release.
	/// </summary>
	public BoolReactiveProperty SkipCurrentClick = new BoolReactiveProperty(false);

	void Awake()
	{
		this.AwakeReactive();
	}

	protected virtual void AwakeReactive()
	{
		// Once a press that was marked to be skipped is released, the flag is cleared a frame later,
		// after the release's click was dropped, so the next click is delivered.
		LeakTrackingRx.Track<bool>(AnyUp.CombineLatest(SkipCurrentClick, (up, skip) => up && skip).Where(x => x).DelayFrame(1)).Subscribe(x => SkipCurrentClick.Value = false).AddTo(this);
	}

	void Start()
	{
		this.StartReactive();
	}

	protected virtual void StartReactive()
	{
		// Records the press one frame late because AnyDown is set in UpdateState before the
		// position is updated that frame. Reading it at once would give the previous, null,
		// position. Presses with no position record nothing.
		LeakTrackingRx.Track<Vector2>(AnyDown.
			Where(x => x).
			DelayFrame(1).
			Select(x => CurrentPosition.Value).
			Where(x => x.HasValue).
			Select(x => x.Value)).
			Subscribe(x => _lastDown.Value = Tuple.Create(Time.time, x)).
			AddTo(this)
		;
		// On the release frame the position is not yet cleared, and LastPosition keeps the last
		// non-null value either way.
		LeakTrackingRx.Track<Vector2>(AnyUp.
			Where(x => x).
			Select(x => LastPosition.Value)).
			Subscribe(x => _lastUp.Value = Tuple.Create(Time.time, x)).
			AddTo(this)
		;
		if (clickButton != null)
		{
			// Filters each button click. Distance is measured against the screen height: 0.105 ×
			// 1080 px allows about 113 px. The time since the press must be at most 0.65 s. If
			// either record is still null, the click passes.
			LeakTrackingRx.Track<Vector2>(clickButton.OnClickAsObservable().
			Select(x => LastPosition.Value).
				Where(x => !SkipCurrentClick.Value && (LastDown.Value == null || LastUp.Value == null || Vector2.Distance(LastDown.Value.Item2, x) / Camera.main.pixelHeight <= clickDistanceThreshold && Time.time - LastDown.Value.Item1 <= clickTimeThreshold))).
				Subscribe(x => _click.OnNext(x)).
				AddTo(this)
			;
		}
		else
		{
			LeakTrackingRx.Track<Vector2>(LastDown.
				CombineLatest(LastUp, (down, up) => {
					// Reruns whenever LastDown or LastUp changes. A new press pairs a fresh down
					// with the old up, so up.Item1 > down.Item1 fails and no duplicate click
					// fires. Distance is measured against the screen diagonal: 1920×1080 gives
					// about 2203 px, so up to about 231 px.
					if (down != null && up != null && up.Item1 > down.Item1 && up.Item1 - down.Item1 <= clickTimeThreshold && Vector2.Distance(up.Item2, down.Item2) / Mathf.Sqrt(Camera.main.pixelWidth * Camera.main.pixelWidth + Camera.main.pixelHeight * Camera.main.pixelHeight) <= clickDistanceThreshold)
						return (Vector2?)up.Item2;
					return null;
				}).
				Where(x => x.HasValue).
				Select(x => x.Value).
				Where(x => !SkipCurrentClick.Value)).
				Subscribe(x => _click.OnNext(x)).
				AddTo(this)
			;
		}
	}

	/// <summary>
	/// Walks up the parent chain starting at current itself, so an object counts as its own
	/// ancestor.
	/// </summary>
	private static bool IsAncestor(Transform current, Transform checkFor)
	{
		while (current != null) {
			if (current == checkFor)
				return true;
			current = current.parent;
		}
		return false;
	}
	private static bool IsAncestor(Transform current, Transform[] checkFor)
	{
		if (checkFor == null)
			return false;
		return checkFor.Any(x => IsAncestor(current, x));
	}

	/// <summary>
	/// Counts Button, InputField, or any UIBehaviour that has a parent. Exclusion is checked first
	/// and overrides inclusion.
	/// </summary>
	public static bool IsUIElement(GameObject obj, bool inclusive = true, Transform[] include = null, Transform[] exclude = null)
	{
		if (obj.GetComponent<Button>() != null || obj.GetComponent<InputField>() != null || (obj.GetComponent<UIBehaviour>() != null && obj.transform.parent != null))
		{
			if (IsAncestor(obj.transform, exclude))
				return false;
			return (inclusive || IsAncestor(obj.transform, include));
		}
		return false;
	}
	public bool IsOverUIElement(Vector2 position)
	{
		return IsOverUIElement(position, inclusiveUI, includeUI, excludeUI);
	}
	/// <summary>
	/// Raycasts through every raycaster of the current EventSystem at the screen position. It is
	/// also true when the selected object qualifies, such as a focused input field, wherever the
	/// pointer is.
	/// </summary>
	public static bool IsOverUIElement(Vector2 position, bool inclusive, Transform[] include, Transform[] exclude)
	{
		var pointer = new PointerEventData(EventSystem.current);
		pointer.position = position;
		var raycastResults = new List<RaycastResult>();
		EventSystem.current.RaycastAll(pointer, raycastResults);
		bool found = false;
		foreach (var ray in raycastResults) {
			if (IsUIElement(ray.gameObject, inclusive, include, exclude)) {
				found = true;
				break;
			}
		}
		return found || (EventSystem.current.currentSelectedGameObject != null && IsUIElement(EventSystem.current.currentSelectedGameObject, inclusive, include, exclude));
	}

	/// <summary>
	/// Order matters: per-source flags feed the combined flags, and those feed the position update.
	/// </summary>
	protected virtual void UpdateState()
	{
		// mouse
		if (Input.GetMouseButtonDown(0))
		{
			// Decided once at press start, from where the press began.
			_ignoreMouse = IsOverUIElement(Input.mousePosition);
		}

		_mouseDown.Value = !_ignoreMouse && Input.GetMouseButtonDown(0);
		_mouseUp.Value = !_ignoreMouse && Input.GetMouseButtonUp(0);
		_mouseActive.Value = !_ignoreMouse && Input.GetMouseButton(0);
		// The release of an ignored press is ignored too; the flag is cleared after it.
		if (Input.GetMouseButtonUp(0) && !Input.GetMouseButtonDown(0))
		{
			_ignoreMouse = false;
		}

		// touch
		var touchCountChanged = Input.touchCount != _touchCount.Value;
		if (touchCountChanged)
		{
			// A count rising from zero starts a gesture, and the first touch decides whether the
			// whole gesture is ignored until every finger lifts.
			if (_touchCount.Value == 0)
			{
				_ignoreTouch = IsOverUIElement(Input.touches[0].position);
			}
			else if (Input.touchCount == 0)
			{
				_ignoreTouch = false;
			}
			_touchCount.Value = Input.touchCount;
		}
		// Down and up are reported only on frames where the touch count changed.
		_touchDown.Value = !_ignoreTouch && touchCountChanged && Input.touches.Any(x => x.phase == TouchPhase.Began);
		_touchUp.Value = !_ignoreTouch && touchCountChanged && Input.touches.Any(x => x.phase == TouchPhase.Canceled || x.phase == TouchPhase.Ended);
		_touchActive.Value = !_ignoreTouch && Input.touchCount > 0 && Input.touches.Any(x => x.phase != TouchPhase.Canceled && x.phase != TouchPhase.Ended);

		// check combined
		_anyActive.Value = _mouseActive.Value || _touchActive.Value || fakeTouch.Value;
		// Edges compare against the previous frame, so each is true for exactly one frame per
		// transition.
		_anyDown.Value = _anyActive.Value && !_prevAnyActive;
		_anyUp.Value = !_anyActive.Value && _prevAnyActive;
		_prevAnyActive = AnyActive.Value;

		// current position and offset
		if (!AnyActive.Value)
		{
			_currentPosition.Value = null;
			_currentOffset = Vector2.zero;
		}
		else
		{
			var prevPosition = _currentPosition.Value;
			Vector2 position = Vector2.zero;
			// Averages all touches plus the mouse when it is active.
			int pointerCount = Input.touchCount;
			foreach (var touch in Input.touches)
			{
				position += touch.position;
			}
			if (_mouseActive.Value)
			{
				++pointerCount;
				position += (Vector2)Input.mousePosition;
			}
			if (pointerCount > 0)
			{
				var newPosition = position / pointerCount;
				if (prevPosition.HasValue)
				{
					// The offset is re-based only on frames where the contact set changes.
					// Example: the previous position is (100,100) and a second finger moves the
					// average to (150,100). The offset becomes (-50,0), so (100,100) is still
					// reported.
					if (_mouseDown.Value || _mouseUp.Value || touchCountChanged)
					{
						_currentOffset = prevPosition.Value - newPosition;
					}
				}
				_currentPosition.Value = newPosition + _currentOffset;
			}
			else if (!_currentPosition.Value.HasValue)
			{
				_currentPosition.Value = LastPosition.Value; // on last frame there was a position, so we have to report this in order to raise up
			}
		}
	}
	
	void Update()
	{
		UpdateState();
	}

	void OnDestroy()
	{
		// Ends the Click stream for its subscribers.
		_click.OnCompleted();
	}

	/// <summary>
	/// Returns the touch centroid when more than one touch is down. Otherwise, while button 0 is
	/// held with both simulated positions known, returns their midpoint. Returns null in every
	/// other case.
	/// </summary>
	public Vector2? GetMultiTouchCenter()
	{
		if (Input.touchCount > 1)
		{
			return Input.touches.Select(x => x.position).Aggregate(Vector2.zero, (acc, it) => acc + it) / Input.touchCount;
		}
		else if (Input.GetMouseButton(0))
		{
			if (MultiTouchModifierPositionCurrent.Value.HasValue && MultiTouchModifierPositionBase.Value.HasValue)
			{
				return (MultiTouchModifierPositionBase.Value.Value + MultiTouchModifierPositionCurrent.Value.Value) * 0.5f;
			}
		}
		return null;
	}

	/// <summary>
	/// Click limits: seconds from press to release, and the allowed movement as a fraction of
	/// screen size.
	/// </summary>
	const float clickTimeThreshold = 0.65f;
	const float clickDistanceThreshold = 0.105f;
	/// <summary>
	/// Checked only once in StartReactive, so assigning it later doesn't switch click detection.
	/// </summary>
	public Button clickButton;
}
