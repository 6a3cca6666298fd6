/*
 * One settings tab's data: its type, header objects and panel. Setup records availability and
 * shows or hides the icon, and SetHighlight swaps the idle and highlight objects.
 */
using UnityEngine;

[System.Serializable]
public class CategoryData
{
	public CategoryType categoryType;
	public GameObject icon;
	public GameObject idle;
	public GameObject highlight;
	public UISettingCategoryBase panel;

	public bool isActive;
	
	public void Setup(bool isActive)
	{
		this.isActive = isActive;
		icon.SetActive(isActive);
	}

	public void SetHighlight(bool isHighlight)
	{
		highlight.SetActive(isHighlight);
		idle.SetActive(!isHighlight);
	}
}
