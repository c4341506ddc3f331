/*
 * Shows the user's ships in a horizontally snapping scroll list. Each frame it slides a container
 * of 3D ships to match the scroll position, shows or hides the end arrows, and tilts and spins one
 * ship. Changes of the list's index refresh stat bars summed from that ship's parts. ReloadShips
 * rebuilds both containers and snaps the list back to the current ship one frame later. Button
 * handlers hand off to GameStateManager scene loads and the delete dialog.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Linq;
using MoreLinq;
using System.Collections.Generic;
using UniRx;
using System;

public class GarageHUD : MonoBehaviour {

	public bool showArrows = true;

	public GarageDeleteHUD _deleteHud;
	public PowerBar _speedBar;
	public PowerBar _maneuverBar;
	public PowerBar _firePowerBar;
	public PowerBar _sizeBar;
	public ScrollRect _scrollRect;
	public SnapScrollList _snapScrollList;
	public GarageShipContainer _shipContainer;
	public Garage3DShipContainer _ship3DContainer;
	public Button _deleteButton;
	public Button _leftArrow;
	public Button _rightArrow;	
	public GameObject _shipsContainer;

	Vector3 m_shipAxis;
	Quaternion m_shipRotation;
	Quaternion m_shipRotationFlat;
	Quaternion m_shipRotationInv;



	/// <summary>
	/// A float, so the offset and arrow arithmetic run in floats.
	/// </summary>
	public float _numberOfShips {
		get {
            return GameStateManager.instance.specificationsManager.userModelSpecifications.Count;
		}
	}

	int scrollIndex {
		get {return _snapScrollList.CurrentItemIndex.Value;}
	}

	void Update () {
		// Maps normalized 0..1 scroll to an offset of 0..-(n-1), one unit per ship. For example,
		// with 4 ships at 0.5 the offset is -1.5.
		float scrollPosition = -(_scrollRect.horizontalNormalizedPosition * (_numberOfShips - 1));
		_shipsContainer.transform.localPosition = new Vector3(scrollPosition, 0, 0);
		UpdateArrowState();

		// Picks at most one child, the one at index scrollIndex+1. Nothing rotates if there are
		// fewer children.
		_shipsContainer.transform.Cast<Transform>().Skip(scrollIndex + 1).Take(1)
            .ForEach(RotateShip);
	}

    void RotateShip(Transform toRotate) 
    {
        // Yaw decreases at 20 deg/s, wrapped to -360..0.
        float shipRotationAngle = -(20 * Time.time % 360);

        // -cos of the distance from 170 degrees: -1 at 170 and +1 at -10.
        float invShipTransitionT = -Mathf.Cos((Mathf.PI * Mathf.Abs(Mathf.DeltaAngle(shipRotationAngle,   170))) / 180);

        var targetRotation = m_shipRotation;
        float rotT = invShipTransitionT;
        //we are in the second half of the rotation.
        if(invShipTransitionT < 0)
        {
            targetRotation = m_shipRotationInv;
            // With a = -t in (0,1], rotT = a - a²/2, so the mirrored tilt peaks at 0.5, for
            // example at a = 1.
            rotT = Mathf.Lerp(-invShipTransitionT, -invShipTransitionT * 0.5f, -invShipTransitionT);
        }

        toRotate.rotation = Quaternion.AngleAxis(shipRotationAngle, Vector3.up) * Quaternion.Slerp(m_shipRotationFlat, targetRotation, rotT);
    }

	void UpdateArrowState() {
		// Arrows need more than one ship. The left arrow hides at the first index and the right at
		// the last.
		bool arrowsActive = _numberOfShips > 1 && showArrows;
		_leftArrow.gameObject.SetActive(arrowsActive && scrollIndex != 0);
		_rightArrow.gameObject.SetActive(arrowsActive && scrollIndex != (int)_numberOfShips - 1);
	}

	void Start() 
    {
        StartReactive();

        // Needs at least one child, because FirstOrDefault yields null here.
        m_shipRotation = _shipsContainer.transform.Cast<Transform>().FirstOrDefault().rotation;
        m_shipRotationFlat = Quaternion.Euler(m_shipRotation.eulerAngles.x,m_shipRotation.eulerAngles.y,0);
        // If the original is flat*D, this is flat*D⁻¹, i.e. the tilt reversed about the flat pose.
        m_shipRotationInv = m_shipRotationFlat * Quaternion.Inverse(Quaternion.Inverse(m_shipRotationFlat) * m_shipRotation);
        m_shipAxis = _shipsContainer.transform.Cast<Transform>().FirstOrDefault().up;

		ReloadShips ();
	}

    protected virtual void StartReactive()
    {
        // AddTo ties the subscription to this component's lifetime.
        _snapScrollList.CurrentItemIndex
            .Track()
            .Subscribe(index =>
            {
                RefreshStatistics();
            })
            .AddTo(this); 
    }

	void RefreshStatistics() {
		float sizeStatistic = 0, speedStatistic = 0, maneuverStatistic = 0, firePowerStatistic = 0;
		// When the index is out of range or there are no ships, every bar shows 0.
		if (_ship3DContainer.modelSpecifications.Count > 0 && scrollIndex <= _ship3DContainer.modelSpecifications.Count - 1) {
			Dictionary<string, Part> parts = _ship3DContainer.modelSpecifications [scrollIndex].allPartsDictionary ();
			foreach (Part part in parts.Values) {
				firePowerStatistic += part.firePower;
				maneuverStatistic += part.maneuver;
				sizeStatistic += part.size;
				speedStatistic += part.speed;
			}
		}
		// For example, part speeds of 4, 6 and 5 sum to 15 and give a bar of 0.75.
		_sizeBar.power = sizeStatistic / 20;
		_speedBar.power = speedStatistic/20;
		_maneuverBar.power = maneuverStatistic/20;
		_firePowerBar.power = firePowerStatistic/20;
	}

	public void BackClicked() {
		GameStateManager.instance.back();
	}

	public void DeleteClicked() {
		_deleteHud.indexToRemove =  scrollIndex;
		_deleteHud.Show();
	}

	public void SelectClicked() {
        GameStateManager.instance.specificationsManager.currentShip = GameStateManager.instance.specificationsManager.userModelSpecifications [scrollIndex];
		GameStateManager.instance.loadScene (Scene.HANGAR);
	}

	public void AddClicked() {

        var analyticsData = new Tuple<string, string>[] 
        {
            Tuple.Create<string, string>(AnalyticsManager.PARAM_NUMBER_OF_SHIPS, (GameStateManager.instance.specificationsManager.userModelSpecifications.Count + 1).ToString())
        }.ToDictionary(k => k.Item1, v => v.Item2);
        AnalyticsManager.Instance.LogEvent(AnalyticsManager.EVENT_GARAGE_ADD_SHIP, analyticsData);

        GameStateManager.instance.loadSceneDelayed (Scene.BUILDER, GameStateManager.LoadingScreenMode.ExcludeFromTransition, true, null, null, null, .8f);
	}

	public void LeftClicked() {
		// No bounds check; the arrows are hidden at the ends.
		_snapScrollList.Snap (scrollIndex - 1, false);
	}

	public void RightClicked() {
		_snapScrollList.Snap (scrollIndex + 1, false);
	}

	public void ReloadShips() {
        // Read before the containers reload.
        int shipIndex = GameStateManager.instance.specificationsManager.currentShipIndex;
		_shipContainer.Reload ();
		_ship3DContainer.Reload ();
		
		RefreshStatistics ();

        // Deferred to the end of the next frame, by which time children destroyed in Reload are
        // gone. A negative index snaps to 0.
        Observable.Return(true).DelayFrame(1, FrameCountType.EndOfFrame)
            .Track()   
            .Subscribe(x => 
            {
                _snapScrollList.Snap(shipIndex < 0 ? 0 : shipIndex, true);
            })
            .AddTo(this); 

        bool hasShips = GameStateManager.instance.specificationsManager.userModelSpecifications.Count > 0;
		_firePowerBar.gameObject.SetActive (hasShips);
		_maneuverBar.gameObject.SetActive (hasShips);
		_speedBar.gameObject.SetActive (hasShips);
		_sizeBar.gameObject.SetActive (false);

		_shipsContainer.transform.Cast<Transform>().ForEach(RotateShip);

        // Hidden unless there are at least two ships.
        bool showDelete = GameStateManager.instance.specificationsManager.userModelSpecifications.Count > 1;
		_deleteButton.gameObject.SetActive (showDelete);
	}

}
