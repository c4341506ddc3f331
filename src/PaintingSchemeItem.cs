using System.Collections.Generic;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One card of the scheme list: a small wheel showing the scheme's colours in the big wheel's
/// quadrant order. The add card and the default card are protected: they are never deleted, and
/// editing them edits a copy.
/// </summary>
public class PaintingSchemeItem : MonoBehaviour
{
	public Button m_button;
	public GameObject m_wheelObject;
	public Graphic m_background;

	public readonly ReactiveProperty<PaintingColorPicker.SchemeType> SchemeType = new ReactiveProperty<PaintingColorPicker.SchemeType>(PaintingColorPicker.SchemeType.NORMAL);
	public readonly ReactiveProperty<IList<BrickColor>> Colors = new ReactiveProperty<IList<BrickColor>>(new BrickColor[0]);

	IReadOnlyReactiveProperty<bool> _protected;
	public IReadOnlyReactiveProperty<bool> Protected
	{
		get {
			return _protected ?? (_protected = SchemeType
				.Select(x => x != PaintingColorPicker.SchemeType.NORMAL)
				.Track()
				.ToReadOnlyReactiveProperty()
				.AddTo(this));
		}
	}

	void Awake()
	{
		// Quadrant q of the small wheel shows colour QUADRANT_TO_COLOR[q]; missing colours leave it as is.
		Colors.Track().Subscribe(colors =>
		{
			var quadrants = m_wheelObject == null ? new RawImage[0] : m_wheelObject.GetComponentsInChildren<RawImage>(true);

			for (int q = 0; q < quadrants.Length && q < PaintingColorPicker.QUADRANT_TO_COLOR.Count; q++)
			{
				int slot = PaintingColorPicker.QUADRANT_TO_COLOR[q];

				if (colors != null && slot < colors.Count) quadrants[q].color = colors[slot].ToColor();
			}
		}).AddTo(this);
	}
}
