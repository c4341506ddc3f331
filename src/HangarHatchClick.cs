/*
 * Forwards a hatch click to Hangar.HatchClicked unless a drag is under way, so a camera swipe does
 * not open the hatch.
 */
using UnityEngine;

public class HangarHatchClick : MonoBehaviour
{
	public Hangar hangar;

	private bool _draging = false;

	public void MouseUp()
	{
		if (!_draging)
		{
			hangar.HatchClicked();
		}
	}

	public void MouseDrag()
	{
		_draging = true;
	}

	public void MouseEndDrag()
	{
		_draging = false;
	}
}
