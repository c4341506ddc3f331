/*
 * Snaps the enclosing SnapScrollList to this item when its click target is clicked while this
 * component is enabled; the subscription starts in Start and is disposed with this component.
 */
using UniRx;
using UniRx.Triggers;
using UnityEngine;
using System.Linq;
using UnityEngine.UI;

public class SnapScrollListItemClickSelection : MonoBehaviour
{
	public SnapScrollList m_snapScrollList;
	
	public Selectable m_clickTarget;
	
	/// <summary>
	/// Without an assigned list, searches the ancestors from TransformAncestry; LINQ First throws
	/// if none has a SnapScrollList.
	/// </summary>
	public SnapScrollList SnapScrollList { get { return m_snapScrollList != null ? m_snapScrollList : TransformAncestry.GetAncestors (transform).Select (x => x.GetComponent<SnapScrollList>()).First (x => x != null); } }

	public Selectable ClickTarget { get { return m_clickTarget != null ? m_clickTarget : GetComponentInChildren<Selectable>(); } }

	void Start()
	{
		StartReactive();
	}

	protected virtual void StartReactive()
	{
		ClickTarget.OnPointerClickAsObservable()
			.Where(x=>enabled)
			.Track()
			.Subscribe(x=>
			{
				SnapScrollList.Snap(transform as RectTransform, false);
			})
			.AddTo(this);
	}
}
