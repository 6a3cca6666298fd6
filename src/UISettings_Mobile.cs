/*
 * Mobile settings window whose tabs are CategoryData entries, each pairing a header with a panel.
 * Tab availability is recomputed on enable and whenever a watched GUI control changes value, and
 * category stepping skips unavailable tabs. Only the panel at categoryIdx is enabled, and closing
 * saves through DataManager.
 */
using System.Collections;
using System.Collections.Generic;
using NorbeVex;
using UnityEngine;
using UnityEngine.UI;

public class UISettings_Mobile : UIBase
{
	public Text version;
	public CategoryData[] categorys;
	public Button customSettingButton;

	private int categoryIdx = 0;
	protected int CategoryLength
	{
		get
		{
			return categorys.Length;
		}
	}
	private UISettingCategoryBase CurrentCategory => categorys[categoryIdx].panel;

	/// <summary>
	/// Runs one frame late. The subscriptions to updateCategoryGuiList are made once here, so later
	/// value changes recompute which tabs are available.
	/// </summary>
	private IEnumerator Start()
	{
		yield return null;
		version.text = "v" + Application.version;
		customSettingButton.onClick.AddListener(() =>
		{
			GameManager.GetManager<UIManager>().OpenUIWindow(GlobalConstant.KeyUISettingHud);
		});

		SwitchPanel(0, false);
		
		foreach (var gui in updateCategoryGuiList)
		{
			gui.OnValueChange += UpdateCategory;
		}
	}

	protected override void OnEnable()
	{
		base.OnEnable();
		
		UpdateCategory();

		foreach (var c in categorys)
		{
			c.panel.Disable(false);
		}
		SwitchPanel(0, false);
	}

	/// <summary>
	/// Every tab is first made available. Staff is then removed in the prepare state, and
	/// CustomButton is removed when the joystick HUD preference is off, so the result depends only
	/// on the current state.
	/// </summary>
	private void UpdateCategory()
	{
		foreach (var c in categorys)
		{
			c.Setup(true);
		}
		
		var isPrepair = GameManager.GetManager<LogicManager>().IsGamePrepair();
		if (isPrepair)
		{
			foreach (var c in categorys)
			{
				if (c.categoryType == CategoryType.Staff)
				{
					c.Setup(false);
				}
			}
		}

		//UpdateHud
		var isVirtualMobile = NorbeVexPlayerPrefs.GetBool(GlobalConstant.IS_JOYSTICK_HUD_MOBILE, GlobalConstant.Setting_IsJoystickHudMobile_Default);
		if (isVirtualMobile == false)
		{
			foreach (var c in categorys)
			{
				if (c.categoryType == CategoryType.CustomButton)
				{
					c.Setup(false);
				}
			}
		}
	}

	public void SwitchPanel(int index)
	{
		SwitchPanel(index, true);
	}
    
	/// <summary>
	/// Disables the previous panel, enables the new one, and highlights only the header whose index
	/// matches. Only the public overload plays the click sound.
	/// </summary>
	private void SwitchPanel(int index, bool playSound)
	{ 
		categorys[categoryIdx].panel.Disable();
		categoryIdx = index;
		categorys[categoryIdx].panel.Enable();

		for (var i = 0; i < categorys.Length; i++)
		{
			categorys[i].SetHighlight(i == index);
		}

		if (playSound)
		{
			SFXManager.SharedInstance.PlayGlobalUISound("UIClick");
		}
	}

	public override void OnUINext(bool isPositive)
	{
		if (isPositive)
		{
			NextCategory();
		}
		else
		{
			PreviousCategory();
		}
	}
    
	/// <summary>
	/// Searches backward for the nearest available tab; if none is found, the current tab stays.
	/// </summary>
	private void PreviousCategory()
	{
		for (var i = categoryIdx - 1; i >= 0; i--)
		{
			if (categorys[i].isActive)
			{
				SwitchPanel(i);
				return;
			}
		}
	}
    
	/// <summary>
	/// Searches forward for the next available tab. With tab 0 current, tab 1 inactive and tab 2
	/// active, index 1 is skipped and tab 2 is shown; if none is found, nothing changes.
	/// </summary>
	private void NextCategory()
	{
		for (var i = categoryIdx + 1; i <= CategoryLength - 1; i++)
		{
			if (categorys[i].isActive)
			{
				SwitchPanel(i);
				return;
			}
		}
	}

	public override void OnUIVertical(bool isPositive)
	{
		if (isPositive)
		{
			if (TimeControl())
			{
				PreviousItem();
			}
		}
		else
		{
			if (TimeControl())
			{
				NextItem();
			}
		}
	}
    
	public override void OnUIHorizontal(bool isPositive)
	{
		if (isPositive)
		{
			if (TimeControl())
			{
				CurrentCategory.NextSetting();
			}
		}
		else
		{
			if (TimeControl())
			{
				CurrentCategory.PreviousSetting();
			}
		}
	}

	private void PreviousItem()
	{
		CurrentCategory.PreviousItem();
	}
    
	private void NextItem()
	{
		CurrentCategory.NextItem();
	}
    
	public override void OnUICancel()
	{
		base.OnUICancel();
		CloseSetting();
	}
	
	protected override void OnDisable()
	{
		base.OnDisable();
		GameManager.GetManager<DataManager>().Save();
	}

	public void CloseSetting()
	{
		gameObject.SetActive(false);
	}

	public GUIList_Mobile[] updateCategoryGuiList;
}
