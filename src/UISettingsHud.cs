/*
 * Window for adjusting the custom HUD. Back buttons close it through OnUICancel, and the reset
 * button calls Reset on the HUD and on each listed setting control.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UISettingsHud : UIBase
{
    public CustomHud customHud;
    public List<GUIList> settings;
    public Button resetButton;
    public Button[] backButtons;
    
    protected override void Awake()
    {
        base.Awake();
        foreach (var button in backButtons)
        {
            button.onClick.AddListener(() =>
            {
                OnUICancel();
            });    
        }

        resetButton.onClick.AddListener(() =>
        {
            customHud.Reset();

            foreach (var s in settings)
            {
                s.Reset();
            }
        });
    }

    public override void OnUICancel()
    {
        // The base cancel runs before the window hides itself.
        base.OnUICancel();
        gameObject.SetActive(false);
    }
}
