using System.Linq;
using UniRx;
using UnityEngine;

/// <summary>
/// The cores offered by the core picker: their display slots, prefab names and lock state. The
/// current core follows the picker's snapping list.
/// </summary>
public class UICoreList : MonoBehaviour
{
	public SnapScrollList m_list;

	/// <summary>
	/// Display slot per core; its first child is where the ship sits when that core is current.
	/// </summary>
	public Transform[] cores = new Transform[0];
	public string[] prefabs = new string[0];
	public bool[] locked = new bool[0];

	IReadOnlyReactiveProperty<int> _currentItem;
	public IReadOnlyReactiveProperty<int> CurrentItem
	{
		get {
			return _currentItem ?? (_currentItem = (m_list != null ? m_list.TargetItemIndex.AsObservable() : Observable.Return(0))
				.Select(x => Mathf.Clamp(x, 0, Mathf.Max(0, cores.Length - 1)))
				.Track()
				.ToReadOnlyReactiveProperty(0)
				.AddTo(this));
		}
	}

	void Awake()
	{
		// A core is locked while the parts catalogue has it locked.
		locked = prefabs.Select(x => PartsManager.Instance.isPartLocked(x)).ToArray();
	}
}
