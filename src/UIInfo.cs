/*
 * Shows the info tab, which holds two player panels, game statistics, the hard-mode list and the
 * star rating. Init builds the two player panels and the hard-mode items, and must run before the
 * first enable. On enable it reports the Info status to the networked player, if there is one, and
 * lays out the view one frame later. It switches back to Idle on disable. Arrow input is throttled
 * and passed to the hard-mode list.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using TMPro;
using UnityEngine.UI;
using NorbeVex;

public class UIInfo : UITabBase
{
    public GameObject uiInfoPlayerPrefab;
    public UIInfoGame uiInfoGame;
    public UIInfoHardMode uiInfoHardMode;
    public UIInfoStar uiInfoStar;
    private UIInfoPlayer[] uiInfoPlayers;
    [Header("Points")]
    public Transform[] uiInfoPlayerOnePoints;
    public Transform[] uiInfoPlayerTwoPoints;
    public Transform[] uiInfoGamePoints;
    public Transform[] uiInfoHardModePoints;
    public Transform[] uiInfoStarPoints;

    public override void Init()
    {
        base.Init();
        // Two panels are built whatever the mode. UIInfoPlayer decides in its own OnEnable what
        // each one shows.
        int maxCount = 2;
        uiInfoPlayers = new UIInfoPlayer[maxCount];
        for (int i = 0; i < maxCount; i++)
        {
            uiInfoPlayers[i] = Instantiate(uiInfoPlayerPrefab, transform).GetComponent<UIInfoPlayer>();
            uiInfoPlayers[i].Init(i);
        }
        uiInfoHardMode.Init();
    }

    protected override void OnEnable()
    {
        base.OnEnable();
        if(ClientManager.Instance.player != null)
        {
            ClientManager.Instance.player.CmdPlayerStatusChange(PlayerObject.PlayerStatus.Info);
        }
        StartCoroutine(UpdateViewCoroutine());
    }

    protected override void OnDisable()
    {
        base.OnDisable();
        if (ClientManager.Instance.player != null)
        {
            ClientManager.Instance.player.CmdPlayerStatusChange(PlayerObject.PlayerStatus.Idle);
        }
    }

    IEnumerator UpdateViewCoroutine()
    {
        // Yielding one frame lets the child panels run their own OnEnable before they are moved
        // and sized.
        yield return 0;
        UpdateView();
    }

    private void UpdateView()
    {
        List<SCPlayer> players = GameManager.GetManager<LogicManager>().GetPlayers();
        LogicManager lm = GameManager.GetManager<LogicManager>();
        // Chooses the layout slot: player count minus one in single-player, 0 when networked. With
        // two local players, index 1 selects the second slot in every point array, so each array
        // needs an entry for every index this can produce.
        int index = players.Count - 1;
        if (!JRNetworkManager.Instance.IsSinglePlayer)
        {
            index = 0;
        }
        // Player1
        uiInfoPlayers[0].transform.SetParent(uiInfoPlayerOnePoints[index]);
        uiInfoPlayers[0].transform.localPosition = Vector3.zero;
        uiInfoPlayers[0].transform.localScale = Vector3.one;

        // Player2
        uiInfoPlayers[1].transform.SetParent(uiInfoPlayerTwoPoints[index]);
        uiInfoPlayers[1].transform.localPosition = Vector3.zero;
        uiInfoPlayers[1].transform.localScale = Vector3.one;

       // GameInfo
        uiInfoGame.transform.SetParent(uiInfoGamePoints[index]);
        uiInfoGame.transform.localPosition = Vector3.zero;
        uiInfoGame.transform.localScale = Vector3.one;
        // Layout 0 gets a frame and five items per hard-mode column. Other layouts get no frame
        // and ten per column.
        uiInfoGame.ShowFrame(index == 0);

        // HardModeInfo
        uiInfoHardMode.transform.SetParent(uiInfoHardModePoints[index]);
        uiInfoHardMode.transform.localPosition = Vector3.zero;
        uiInfoHardMode.transform.localScale = Vector3.one;
        uiInfoHardMode.UpdateView(index == 0 ? 5 : 10);

        // StarInfo
        uiInfoStar.transform.SetParent(uiInfoStarPoints[index]);
        uiInfoStar.transform.localPosition = Vector3.zero;
        uiInfoStar.transform.localScale = Vector3.one;

        // CanvasScaler
        GetComponent<CanvasScaler>().matchWidthOrHeight =
            (float)Screen.width / (float)Screen.height > 16f / 9f ? 0.5f : 0f;
    }

    public override void OnUIHorizontal(bool isPositive)
    {
        if (!TimeControl(true))
            return;

        uiInfoHardMode.OnUIHorizontal(isPositive);
    }

    public override void OnUIVertical(bool isPositive)
    {
        if (!TimeControl(true))
            return;

        uiInfoHardMode.OnUIVertical(isPositive);
    }
    
    public override void OnUICancel()
    {
        base.OnUICancel();
        Close();
    }
}
