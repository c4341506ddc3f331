/*
 * Each time it is enabled, shows the number of new parts in its text, or hides itself when there
 * are none.
 */
using UnityEngine;
using UnityEngine.UI;

public class HangarNewPartsContainer : MonoBehaviour
{
	public Text text;
	public bool hidden = false;

	void OnEnable()
	{
		if (PartsManager.Instance.getAllNewParts().Count == 0)
		{
			hidden = true;
			gameObject.SetActive(false);
		}
		else
		{
			hidden = false;
			text.text = PartsManager.Instance.getAllNewParts().Count.ToString();
		}
	}
}
