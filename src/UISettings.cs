/*
 * Desktop settings window holding a row of category panels with matching header highlights, driven
 * by UI navigation input. Category input steps through categories, vertical input moves through
 * items, and horizontal input changes the current setting; categoryIdx points at the one enabled
 * panel. While the game is in its prepare state the last category is hidden and unreachable.
 * Closing saves through DataManager, and an open popup blocks cancel and category switching.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using NorbeVex;

public class UISettings : UIBase
{
    public UISettingCategoryBase[] categoryContainers;
    public GameObject[] categoryHighlights;
    public Text version;
    public AudioClip clickSound;
    public Button[] backButtons;

    private UISettingCategoryBase CurrentCategory => categoryContainers[categoryIdx];
    private int categoryIdx = 0;
    /// <summary>
    /// Counts the categories NextCategory can reach: with 5 containers in the prepare state it
    /// returns 4, so the last index reached is 3.
    /// </summary>
    protected int CategoryLength
    {
        get
        {
            var isPrepair = GameManager.GetManager<LogicManager>().IsGamePrepair();
            return categoryContainers.Length - (isPrepair ? 1 : 0);
        }
    }
    
    private bool isPopupWindowOpening = false;

    public override void Init()
    {
        base.Init();
        foreach (var button in backButtons)
        {
            button.onClick.AddListener(() =>
            {
                CloseSetting();
            });
        }
    }
    
    /// <summary>
    /// Waits one frame, then writes the version label and selects the first category.
    /// </summary>
    private IEnumerator Start()
    {
        yield return null;
        version.text = "v" + Application.version;
        SwitchCategory(0);
    }

    protected override void OnEnable()
    {
        base.OnEnable();
        var isPrepair = GameManager.GetManager<LogicManager>().IsGamePrepair();
        // In the prepare state the header of the last category is hidden, which matches
        // CategoryLength.
        categoryHighlights[categoryContainers.Length - 1].transform.parent.gameObject.SetActive(!isPrepair);

        // Every panel is disabled with willSave false before category 0 is enabled, so reopening
        // starts on the first tab without saving.
        for (var i = 0; i < categoryContainers.Length; i++)
        {
            categoryContainers[i].Disable(false);
        }
        SwitchCategory(0);
    }
    
    protected override void OnDisable()
    {
        base.OnDisable();
        GameManager.GetManager<DataManager>().Save();
    }

    public override void OnUICancel()
    {
        if (isPopupWindowOpening)
            return;
            
        if (TimeControl())
        {
            CloseSetting();
        }
    }

    /// <summary>
    /// Positive vertical input moves to the previous item.
    /// </summary>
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

    public override void OnUINext(bool isPositive)
    {
        if (isPopupWindowOpening)
            return;
        
        if (isPositive)
        {
            NextCategory();
        }
        else
        {
            PreviousCategory();
        }
    }

    private void PreviousCategory()
    {
        var temp = categoryIdx - 1;

        if (temp >= 0)
        {
            SwitchCategory(temp);
        }
    }
    
    private void NextCategory()
    {
        var temp = categoryIdx + 1;
        
        if (temp <= CategoryLength - 1)
        {
            SwitchCategory(temp);
        }
    }

    /// <summary>
    /// Callers must pass an index inside categoryContainers. The old panel is disabled with its
    /// default save and its highlight cleared before the index moves. On the first call tempC and
    /// categoryIdx are both 0, so panel 0 is disabled and then enabled again.
    /// </summary>
    public void SwitchCategory(int tempC)
    {
        categoryContainers[categoryIdx].Disable();
        categoryHighlights[categoryIdx].SetActive(false);
        categoryIdx = tempC;
        categoryHighlights[categoryIdx].SetActive(true);
        categoryContainers[categoryIdx].Enable();
        
        SFXManager.SharedInstance.PlayUISound(clickSound);
    }

    private void PreviousItem()
    {
        CurrentCategory.PreviousItem();
    }
    
    private void NextItem()
    {
        CurrentCategory.NextItem();
    }

    public void CloseSetting()
    {
        CurrentCategory.Disable();
        gameObject.SetActive(false);
    }
    
    /// <summary>
    /// The result of TimeControl is discarded here. The flag then blocks cancel and category
    /// switching until OnPopupWindowClose clears it.
    /// </summary>
    public void OnPopupWindowOpen()
    {
        TimeControl();
        
        isPopupWindowOpening = true;
    }
    
    public void OnPopupWindowClose()
    {
        TimeControl();
        
        isPopupWindowOpening = false;
    }
}
