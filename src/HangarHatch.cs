/*
 * Moves the garage hatch and the ship on it. Open lowers both by 3.5 local units over 2 s. Close
 * snaps both to the lowered spot and raises them over 0.9 s after a 0.1 s delay. IsOpen and
 * Animating are reactive flags: the countdown in Update clears Animating, and FullyOpen and
 * FullyClosed combine the two flags into settled states.
 */
using UniRx;
using UnityEngine;

public class HangarHatch : MonoBehaviour
{
    public readonly BoolReactiveProperty Animating = new BoolReactiveProperty(false);
    public readonly BoolReactiveProperty IsOpen = new BoolReactiveProperty(false);
    public GameObject _hatchMask;
    public GameObject _ship;
    private IReadOnlyReactiveProperty<bool> _fullyOpen;
    private IReadOnlyReactiveProperty<bool> _fullyClosed;
    private float _animationProgress = 0;

    public IReadOnlyReactiveProperty<bool> FullyOpen
    {
        get
        {
            // Built on first read and disposed with this component. ThrottleFrame(1) waits one
            // frame, so IsOpen and Animating changing in the same call settle before a combined
            // value is sent, and DistinctUntilChanged drops repeated values.
            return _fullyOpen ?? (_fullyOpen = IsOpen.CombineLatest(Animating, (l, r) => l && !r)
                                                         .ThrottleFrame(1)
                                                         .DistinctUntilChanged()
			                                              .Track()
                                                         .ToReadOnlyReactiveProperty()
                                                         .AddTo(this));
        }
    }

    public IReadOnlyReactiveProperty<bool> FullyClosed
    {
        get
        {
            // Same pipeline as FullyOpen, with IsOpen negated first.
            return _fullyClosed ?? (_fullyClosed = IsOpen.Select(x => !x)
                                                         .CombineLatest(Animating, (l, r) => l && !r)
                                                         .ThrottleFrame(1)
                                                         .DistinctUntilChanged()
                                                         .Track()
                                                         .ToReadOnlyReactiveProperty()
                                                         .AddTo(this));
        }
    }

    // Use this for initialization
    private void Start()
    {
        StartReactive();
    }

    protected virtual void StartReactive()
    {
        // Shows the mask object only while animating; the null check runs on each change.
        Animating.Where(x => _hatchMask != null).Track().Subscribe(x => _hatchMask.SetActive(x)).AddTo(this);
    }

    // Update is called once per frame
    private void Update()
    {
        if (Animating.Value)
        {
            _animationProgress -= Time.deltaTime;
            if (_animationProgress <= 0)
            {
                Animating.Value = false;
            }
        }
    }

    public void Open()
    {
        // Calls made during a move are ignored, so a toggle in the middle of a move does nothing.
        if (Animating.Value)
            return;

        IsOpen.Value = true;
        Animating.Value = true;
        // This value is both the countdown length and the tween time.
        _animationProgress = 2;

        iTween.MoveBy(gameObject, iTween.Hash("y", -3.5, "islocal", true, "time", _animationProgress));
        iTween.MoveBy(_ship, iTween.Hash("z", -3.5, "islocal", true, "time", _animationProgress));
    }

    public void Close()
    {
        if (Animating.Value)
            return;

        IsOpen.Value = false;
        Animating.Value = true;
        _animationProgress = 0.9f;

        // Snapping first makes the raise start from the lowered spot, even if the hatch was never
        // opened in this scene, as when arriving from the garage.
        Vector3 position = gameObject.transform.localPosition;
        position.y = -3.5f;
        gameObject.transform.localPosition = position;

        position = _ship.transform.localPosition;
        position.z = -3.5f;
        _ship.transform.localPosition = position;

        iTween.MoveBy(gameObject, iTween.Hash("y", 3.5, "islocal", true, "delay", 0.1f, "time", _animationProgress));
        iTween.MoveBy(_ship, iTween.Hash("z", 3.5, "islocal", true, "delay", 0.1f, "time", _animationProgress));
    }

    public void Toggle()
    {
        if (IsOpen.Value)
        {
            Close();
        }
        else
        {
            Open();
        }
    }
}
