/*
 * Re-enables the back buttons whenever the builder or picker becomes active, and turns the first
 * click on any of them, made while no load is running, into a single back transition.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UniRx;

public class BuilderBackButton : MonoBehaviour
{
	public CoreSelectionTransition coreSelection;
	public Button[] m_buttons;

	void Start ()
	{
		StartReactive();
	}

	/// <summary>
	/// Only one click is ever acted on, because First completes the merged click stream after it.
	/// </summary>
	protected void StartReactive()
	{
		// Enable buttons if in Zoom mode
		Observable.Merge(
				coreSelection.BuilderActive.DistinctUntilChanged().Where(x => x),
				coreSelection.PickerActive.DistinctUntilChanged().Where(x => x))
			.SelectMany(x => m_buttons)
			.Track().Subscribe(x => x.enabled = true).AddTo(this);

		// Button link for builder back button.
		m_buttons.Select(x => x.OnClickAsObservable())
			.GroupBy(_ => Unit.Default).Select(x => Observable.Merge(x)).FirstOrDefault()
			.Where(x => !GameStateManager.instance.IsCurrentlyLoading)
			.First()
			.Track().Subscribe(x => OnClick()).AddTo(this);
	}

	protected virtual void OnClick()
	{
		coreSelection.Back();
	}
}
