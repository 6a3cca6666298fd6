/*
 * Settings tab around Rewired's control mapper that, every frame, shows either the keyboard and
 * mouse columns or the controller column, depending on which device the inspected player last
 * used. The column objects and the player button are looked up by name once they can be found, and
 * leaving the tab can save Rewired's user data.
 */
using UnityEngine;
using Rewired.UI.ControlMapper;
using UnityEngine.UI;
using Rewired;
using NorbeVex;

public class UISettingCategory_ControlMapper : UISettingCategoryBase
{
    public GameObject[] bgs;
    public Transform gosParent;
    public Transform playerButtonParent;
    private GameObject[] gos = null;
    private CustomButton player1Button;
    
    void LateUpdate()
    {
        // Init is retried each frame until "Player0Button" can be found; until then the rest of
        // LateUpdate is skipped.
        if (player1Button == null)
        {
            Init();
        }

        if (player1Button == null)
        {
            return;
        }

        Player player;
        // A non-interactable player button selects Rewired player 0; otherwise player 1 is
        // inspected.
        if (player1Button.interactable == false)
        {
            player = ReInput.players.GetPlayer(0);
        }
        else
        {
            player = ReInput.players.GetPlayer(1);
        }

        bool isKeyboard;
        var c = player.controllers.GetLastActiveController();
        // Having no last active controller counts as keyboard, so the keyboard and mouse layout is
        // the default.
        if (c == null || c.type == ControllerType.Mouse || c.type == ControllerType.Keyboard)
        {
            isKeyboard = true;
        }
        else
        {
            isKeyboard = false;
        }
        bgs[0].SetActive(isKeyboard);
        bgs[1].SetActive(isKeyboard);
        bgs[2].SetActive(!isKeyboard);
        gos[0].SetActive(isKeyboard);
        gos[1].SetActive(isKeyboard);
        gos[2].SetActive(!isKeyboard);
    }

    private void Init()
    {
        var t = playerButtonParent.Find("Player0Button");
        if (t == null)
        {
            return;
        }
        
        player1Button = t.GetComponent<CustomButton>();
        gos = new GameObject[]
        {
            gosParent.Find("KeyboardColumn").gameObject,
            gosParent.Find("MouseColumn").gameObject,
            gosParent.Find("ControllerColumn").gameObject,
        };
    }
    
    public override void Disable(bool willSave = true)
    {
        // An already inactive tab is neither saved nor hidden again.
        if (gameObject.activeSelf == false)
            return;
        
        if (ReInput.userDataStore != null && willSave)
        {
            // Force save here.
            ReInput.userDataStore.Save();
        }
        gameObject.SetActive(false);
    }
}
