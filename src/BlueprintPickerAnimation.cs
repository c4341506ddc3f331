/*
 * Drives the picker's rect tweener from its visibility, setting the global amount to 0 while
 * visible and 1 while hidden.
 */
using System;
using System.Linq;
using UnityEngine;
using UniRx;

public class BlueprintPickerAnimation : MonoBehaviour
{
	public BlueprintPicker m_picker;
	public LowPassRectTweener m_tweener;

	void Start ()
	{
		StartReactive();
	}

	protected virtual void StartReactive()
	{
		m_picker.Visible
			.Select(x => x ? 0 : 1)
			.Track().Subscribe(x => m_tweener.globalAmount = x).AddTo(this);
	}

}
