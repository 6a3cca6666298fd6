/*
 * Drives a piano players can sit at. The server relays highlight changes and interactions to every
 * client. Clients open a virtual camera, a UI and the enter music, then close them again and
 * restore the radio clip once no one is interacting.
 */
using Mirror;
using NorbeVex;
using UnityEngine;

public class Piano : InteractiveObject
{
    public GameObject ui;  //ui界面
    public AudioClip enterClip;    //播放的音乐
    public GameObject cameraVirtual;
    [Header("收音机音乐")]
    public AudioClip lastClip;
    public Vector3 pos;
    /// <summary>
    /// Both views start hidden, so the first interaction can pass the inactive-UI check in
    /// RpcOnInteraction.
    /// </summary>
    private void Awake()
    {
        ui.SetActive(false);
        cameraVirtual.SetActive(false);
    }
    protected override void UpdateHighlight()
    {
        base.UpdateHighlight();
        GameObject playerGO = CurrentInteractor != null ? CurrentInteractor.gameObject : null;
        RpcUpdateHighlight(interactors.Count > 0, playerGO);
    }
    [ClientRpc]
    private void RpcUpdateHighlight(bool isHighlight, GameObject playerGO)
    {
        if (isHighlight)
        {
            PlayerObject player = playerGO.GetComponent<PlayerObject>();
            GameManager.GetManager<UIManager>().OpenUIPanel(GlobalConstant.KeyPanelTip, this, InfoPosition, player);
        }
        else
        {
            GameManager.GetManager<UIManager>().CloseUIPanel(GlobalConstant.KeyPanelTip, this);
            // Losing highlight also shuts the piano view, so walking away ends playing.
            Close();
        }
    }
    void Close()
    {
        ui.SetActive(false);
        cameraVirtual.SetActive(false);
        // The radio clip resumes as 3D sound at pos, but only if a BGM manager exists.
        if(BGMManager.SharedInstance!=null)
        {
            BGMManager.SharedInstance.PlayBGM3D(lastClip, pos);
        }
        EventDispatcher.Instance.Raise(new UITestHideEvent(false));
    }
    public override void OnInteraction(PlayerObject target)
    {
        RpcOnInteraction();
    }
    [ClientRpc]
    private void RpcOnInteraction()
    {
        // Interactions while the view is already open do nothing.
        if(ui.activeInHierarchy==false)
        {
            cameraVirtual.SetActive(true);
            ui.SetActive(true);
            BGMManager.SharedInstance.PlayBGM(enterClip);
            EventDispatcher.Instance.Raise(new UITestHideEvent(true));
        }
    }
}
