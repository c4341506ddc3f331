/*
 * Adds one dropdown option per filterData entry. The entry with Location.None gets a translated
 * "all" label, and every other entry uses its enum name. ClickDropdown opens the list and flips
 * the arrow. Update notices when the list object Unity creates is gone and then resets the arrow,
 * hides the dropdown and turns off the background.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class MissionsLogFilter : MonoBehaviour {

	[System.Serializable]
	public struct FilterData
	{
		public Location location;
		public Sprite sprite;
	}

	public FilterData[] filterData;
	public RectTransform arrow;
    public GameObject filterBg;

    private Dropdown dropdown;
	private bool isShowingDropdown = false;
	private GameObject dropdownList;

	void Awake () {
		dropdown = GetComponent<Dropdown> ();
		for (int i = 0; i < filterData.Length; i++) {
			// Options are appended to whatever the Dropdown already holds, so option indices line
			// up with filterData only if it starts empty.
			string name = filterData [i].location == Location.None ? LocalizationManager.Instance.Translate("PLANETS/ALL") : filterData[i].location.ToString ();
			dropdown.options.Add(new Dropdown.OptionData(name, filterData[i].sprite));
		}
	}

	public void Update() {

		// The generated list is destroyed when it closes by selection or by an outside click, and
		// this check catches that to restore the closed state.
		if (isShowingDropdown && dropdownList == null) {
			arrow.localEulerAngles = new Vector3 (0, 0, 0);
			dropdown.Hide();
			isShowingDropdown = false;
            filterBg.SetActive(false);
		}
	}

	public void ClickDropdown() {
		isShowingDropdown = !isShowingDropdown;
		if (isShowingDropdown) {
            arrow.localEulerAngles = new Vector3(0, 0, 180);
			dropdown.Show ();
            filterBg.SetActive(true);
		} 
		// Looked up after Show so that it finds the list Show has just created, using the name
		// Unity's Dropdown gives that object.
		dropdownList = GameObject.Find ("Dropdown List");
	}

}
