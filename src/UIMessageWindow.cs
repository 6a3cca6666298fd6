/*
 * Modal message with one confirm button. Setup fills the localized main and sub texts, stores a
 * single callback and shows the window. The window pauses the game while enabled and resumes it on
 * disable under the same key. Both submit and cancel run the callback and hide the window.
 */
using System;
using I2.Loc;
using NorbeVex;
using UnityEngine.UI;

public class UIMessageWindow : UIBase
{
    public Text mainText;
    public Text subText;
    public SCButton button;

    private int index;
    private Action OnYes;

    public override void Init()
    {
        base.Init();
        
        button.OnClick += () =>
        {
            OnSelect();
            OnUISubmit();
        };

        button.OnEnter += () =>
        {
            OnSelect();
        };
    }

    protected override void OnEnable()
    {
        base.OnEnable();
        GameManager.GetManager<LogicManager>().PauseGame("UIMessageWindow");
    }

    protected override void OnDisable()
    {
        base.OnDisable();
        GameManager.GetManager<LogicManager>().ResumeGame("UIMessageWindow");
    }

    public void Setup(string mainTerm, string subTerm, Action onYes)
    {
        // A null term hides its text line.
        mainText.gameObject.SetActive(mainTerm != null);
        subText.gameObject.SetActive(subTerm != null);
        
        mainText.text = LocalizationManager.GetTranslation(mainTerm);
        subText.text = LocalizationManager.GetTranslation(subTerm);

        // Clearing first leaves only this call's callback, so repeated Setup calls never stack
        // handlers.
        OnYes = null;
        OnYes += onYes;
        
        gameObject.SetActive(true);
        
        OnSelect();
    }
    
    public void OnSelect()
    {
        button.SetHighlighted(true);
    }

    public override void OnUISubmit()
    {
        button.Pressed();
        OnYes?.Invoke();
        
        gameObject.SetActive(false);
    }
    
    public override void OnUICancel()
    {
        OnYes?.Invoke();
        gameObject.SetActive(false);
    }
}
