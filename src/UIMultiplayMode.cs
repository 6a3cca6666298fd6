/*
 * Lets the player choose between local and LAN multiplayer. Buttons are navigated vertically or
 * with the pointer, which share one clamped index, and submitting runs the action for that index.
 * Local play sets a team size of two and opens the local multiplayer window. LAN play sets a team
 * size of one, gives player 0 every controller and loads the LAN scene. Cancel or the back button
 * closes the window with a short scale pop.
 */
using System.Collections.Generic;
using DG.Tweening;
using Rewired;
using NorbeVex;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class UIMultiplayMode : UIBase
{
    public RectTransform window;
    public List<SCButton> buttons;
    public Button backButton;

    private int index;

    public override void Init()
    {
        base.Init();
        
        for (var i = 0; i < buttons.Count; i++)
        {
            SCButton button = buttons[i];
            button.Index = i;
            button.OnClick += () =>
            {
                OnSelect(button);
                OnUISubmit();
            };

            button.OnEnter += () => { OnSelect(button); };
        }
        
        backButton.onClick.AddListener(OnUICancel);
    }

    protected override void OnEnable()
    {
        base.OnEnable();
        
        // No button is highlighted until the player moves or points, and submit does nothing while
        // index is -1.
        index = -1;
    }

    public override void OnUIVertical(bool isPositive)
    {
        // Down moves to the next button and up to the previous one, both clamped to the list.
        if (!isPositive)
        {
            if (TimeControl())
            {
                OnSelect(index + 1);
            }
        }
        else
        {
            if (TimeControl())
            {
                OnSelect(index - 1);
            }
        }
    }

    public void OnSelect(int newIndex)
    {
        index = Mathf.Clamp(newIndex, 0, buttons.Count - 1);

        for (var i = 0; i < buttons.Count; i++)
        {
            buttons[i].SetHighlighted(i == index);
        }
    }
    
    private void OnSelect(SCButton button)
    {
        for (var i = 0; i < buttons.Count; i++)
        {
            if (buttons[i] == button)
            {
                OnSelect(i);
                return;
            }
        }
    }
    
    public override void OnUISubmit()
    {
        if (index < 0 || index >= buttons.Count)
        {
            return;
        }

        // Submit passes through the same TimeControl check as vertical moves.
        if (!TimeControl())
        {
            return;
        }
        
        buttons[index].Pressed();
        
        // Only positions 0 and 1 have an action; any further button is highlighted and pressed but
        // does nothing.
        switch (index)
        {
            case 0:
                OnPlayLocalGame();
                break;
            case 1:
                OnPlayLANGame();
                break;
        }
    }
    
    public override void OnUICancel()
    {
        base.OnUICancel();
        
        Close();
    }

    public void OnPlayLocalGame()
    {
        GameManager.GetManager<LogicManager>().localTeamSize = 2;
        
        GameManager.GetManager<UIManager>().OpenUIWindow(GlobalConstant.KeyUILocalMultiplay);
        gameObject.SetActive(false);
    }
    
    public void OnPlayLANGame()
    {
        GameManager.GetManager<LogicManager>().localTeamSize = 1;
        
        var player = ReInput.players.GetPlayer(0);
        GlobalFunction.AddAllControllerToPlayer(player);
        // The window is hidden in the callback given to LoadNewScene, not immediately.
        SceneStorageManager.SharedInstance.LoadNewScene("LANGame", () =>
        {
            gameObject.SetActive(false);
        });
    }
    

    public void Close()
    {
        Sequence sequence = DOTween.Sequence();
        // Grows to 1.1 over 0.1s and shrinks back over 0.15s, then deactivates, about 0.25s in
        // all.
        sequence.Append(window.DOScale(new Vector3(1.1f, 1.1f, 1.1f), 0.1f));
        sequence.Append(window.DOScale(Vector3.one, 0.15f));
        sequence.AppendCallback(() => { gameObject.SetActive(false); });
    }
}
