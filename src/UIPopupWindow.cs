/*
 * A two-choice popup. Setup fills the localized texts, stores the yes callback and highlights a
 * starting button. In single-player the game is paused while the popup is active. Submitting
 * button 0 just closes, button 1 runs the callback and then closes, and cancel always closes
 * without running it.
 */
using I2.Loc;
using NorbeVex;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UIPopupWindow : UIBase {
    public List<SCButton> buttons;
    public Text mainText, subText;
    private int index;
    private Action OnYes;

    public override void Init() {
        base.Init();
        for (int i = 0; i < buttons.Count; i++) {
            SCButton button = buttons[i];
            button.Index = i;
            // button is declared inside the loop, so each lambda captures its own button. A click
            // first selects it, so OnUISubmit acts on that index.
            button.OnClick += () => { OnSelect(button); OnUISubmit(); };
            button.OnEnter += () => { OnSelect(button); };
        }
    }

    protected override void OnEnable() {
        base.OnEnable();
        // The pause key matches the one ResumeGame releases in OnDisable; in network play the game
        // keeps running.
        if (JRNetworkManager.Instance.IsSinglePlayer)
            GameManager.GetManager<LogicManager>().PauseGame("UIPopupWindow");
    }

    protected override void OnDisable() {
        base.OnDisable();
        if (JRNetworkManager.Instance.IsSinglePlayer)
            GameManager.GetManager<LogicManager>().ResumeGame("UIPopupWindow");
    }

    public void Setup(string mainTerm, string subTerm, Action onYes, int highlightIndex) {
        // A null term hides its text object; translations are still requested for both terms.
        mainText.gameObject.SetActive(mainTerm != null);
        subText.gameObject.SetActive(subTerm != null);

        mainText.text = LocalizationManager.GetTranslation(mainTerm);
        subText.text = LocalizationManager.GetTranslation(subTerm);
        // Clearing before adding keeps only the latest callback, so an earlier popup's action
        // cannot fire.
        OnYes = null;
        OnYes += onYes;
        gameObject.SetActive(true);

        OnSelect(highlightIndex);
    }

    public override void OnUIHorizontal(bool isPositive) {
        if (isPositive) {
            if (TimeControl())
                OnSelect(index + 1);
        } else {
            if (TimeControl())
                OnSelect(index - 1);
        }
    }

    /// <summary>
    /// Clamps rather than wraps: with two buttons, 1 + 1 = 2 becomes 1 and -1 becomes 0. Exactly
    /// one button ends up highlighted.
    /// </summary>
    public void OnSelect(int newIndex) {
        index = Mathf.Clamp(newIndex, 0, buttons.Count - 1);
        for (int i = 0; i < buttons.Count; i++)
            buttons[i].SetHighlighted(i == index);
    }

    private void OnSelect(SCButton button) {
        for (int i = 0; i < buttons.Count; i++) {
            if (buttons[i] == button) {
                OnSelect(i);
                return;
            }
        }
    }

    /// <summary>
    /// Throttled by TimeControl. Buttons beyond index 1 only play their press and leave the popup
    /// open.
    /// </summary>
    public override void OnUISubmit() {
        if (TimeControl()) {
            buttons[index].Pressed();
            switch (index) {
                case 0:
                    gameObject.SetActive(false);
                    break;
                case 1:
                    if (OnYes != null)
                        OnYes();
                    gameObject.SetActive(false);
                    break;
            }
        }
    }

    public override void OnUICancel() {
        gameObject.SetActive(false);
    }
}
