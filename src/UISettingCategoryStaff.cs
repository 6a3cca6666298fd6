/*
 * Settings tab with a button that replays the opening scene and two links to user agreement pages;
 * stepping to the next item also moves UI focus to that button.
 */
using UnityEngine;
using UnityEngine.UI;
using NorbeVex;
using UnityEngine.EventSystems;

public class UISettingCategoryStaff : UISettingCategoryBase
{
    public Button playOpeningSceneButton;

    private void Awake()
    {
        playOpeningSceneButton.onClick.AddListener(() =>
        {
            // Replay is refused while the game is in its prepare state. Otherwise music stops and
            // the opening scene loads, and the home menu and settings windows close only once
            // loading finishes.
            if (GameManager.GetManager<LogicManager>().IsGamePrepair() == false)
            {
                BGMManager.SharedInstance.StopBGM();
                SceneStorageManager.SharedInstance.LoadNewScene("OpeningScene", () =>
                {
                    GameManager.GetManager<UIManager>().CloseUIWindow(GlobalConstant.KeyUIHomeMenu);
                    GameManager.GetManager<UIManager>().CloseUIWindow(GlobalConstant.KeyUISetting);
                });
            }
        });
    }

    public override void NextItem()
    {
        base.NextItem();

        if (playOpeningSceneButton.isActiveAndEnabled)
        {
            EventSystem.current.SetSelectedGameObject(playOpeningSceneButton.gameObject);
        }
    }

    public void OpenUserProtocal()
    {
        XDSDKManager.OpenUserProtocal();
    }

    public void OpenUserPrivacy()
    {
        XDSDKManager.OpenUserPrivacy();
    }
}
