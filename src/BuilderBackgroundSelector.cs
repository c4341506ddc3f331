using System;
using System.Linq;
using UnityEngine;
using UniRx;

public class BuilderBackgroundSelector : MonoBehaviour
{
	public MissionsBuilderController m_controller;

	/// <summary>
	/// This item will be on when in mission and off when in hangar/garage.
	/// </summary>
	public GameObject[] m_missionObjects = new GameObject[0];

	/// <summary>
	/// This item will be on when in hangar/garage and off when in mission.
	/// </summary>
	public GameObject[] m_hangarObjects = new GameObject[0];

	void Start ()
	{
		StartReactive();
	}

	protected virtual void StartReactive()
	{
		// Any non-null mission means mission view. On each change, every mission object is set to
		// that flag and every hangar object to its opposite, so both lists follow the latest
		// value. The arrays must not contain null entries.
		m_controller.CurrentMission
			.Select(x => x != null)
			.SelectMany(mission => {
				return Observable.Concat(
					m_missionObjects.Select(obj => Tuple.Create(obj, mission)).ToList().ToObservable(),
					m_hangarObjects.Select(obj => Tuple.Create(obj, !mission)).ToList().ToObservable()
				);
			})
			.Track().Subscribe(x => x.Item1.SetActive(x.Item2)).AddTo(this);
	}
}
