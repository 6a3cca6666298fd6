/*
 * Stands in for a downed player as a ghost that teammates rescue by interacting with it
 * repeatedly. The server calls Setup, which gives the owning client control of the ghost; Init
 * then broadcasts its skin and intro animation. Each server frame lets rescue progress decay and
 * mirrors it to clients as a heart fill, while each interaction adds to it. Crossing the threshold
 * plays a reborn animation, moves the player to the ghost's spot and revives them. The ghost
 * destroys itself when its player revives or is destroyed.
 */
using Mirror;
using NorbeVex;
using UnityEngine;
using DG.Tweening;
using Spine.Unity;
using UnityEngine.UI;

public class PlayerGhost : InteractiveObject
{
    public SkeletonAnimation ghost;
    public RectTransform helpUI;
    public DOTweenAnimation heartUI;
    public Image heart;
    public AudioClip rescueSound;
    public AudioClip reviveSound;
    public GameObject smokeFx;

    /// <summary>
    /// Progress must exceed this to revive; with no decay, seven interactions (5.6) succeed and six
    /// (4.8) do not.
    /// </summary>
    float threshold = 5f;
    float progress;

    PlayerObject player;

    Vector3 TipPosition => heart.transform.position + new Vector3(0, 0.5f, 0);

    public void Setup(PlayerObject target)
    {
        player = target;
        // Without a connection the ghost gets no owner and no client controller, but the server
        // still sets it up.
        NetworkConnection connection = GameManager.GetManager<LogicManager>().GetPlayerConnection(target);
        if (connection != null)
        {
            GetComponent<NetworkIdentity>().AssignClientAuthority(connection);
            TargetSetupController(connection, target.

            gameObject);
        }
        CreatureObject creature = GetComponent<CreatureObject>();
        creature.Init();
        creature.SetCanNotBeHurt("PlayerGhost");

        // These subscriptions are made on the server, so OnDestroy removes them only when the
        // server is active.
        target.OnRevice += DestroySelf;
        target.OnDestroyCreature += DestroySelf;
        target.playerGhost = this;
    }

    [TargetRpc]
    public void TargetSetupController(NetworkConnection connection,GameObject playerGO)
    {
        var playerController = playerGO.GetComponent<PlayerController>();
        // Runs on the owning client: the ghost reuses the player's input source, joins the camera
        // targets and gets an out-of-map check.
        GetComponent<PlayerController>().Setup(playerController.input);
        CameraController.Main.AddTarget(transform, 1, 4);

        gameObject.AddComponent<PlayerOutMapCheck>();
    }
    protected override void OnDestroy()
    {
        base.OnDestroy();
        if (!NetworkServer.active)
            return;
        player.OnRevice -= DestroySelf;
        player.OnDestroyCreature -= DestroySelf;
    }
    private void DestroySelf()
    {
        // Unity's overloaded null check skips the teardown when an event fires after the ghost is
        // already destroyed.
        if(this!=null&& gameObject!=null)
        {
            NetworkServer.UnSpawn(gameObject);
            Destroy(gameObject);
        }
    }
    protected override void Init()
    {
        base.Init();
        if (!NetworkServer.active)
            return;
        RpcInit(player.key);
    }
    [ClientRpc]
    private void RpcInit(string key)
    {
        helpUI.gameObject.SetActive(true);
        heartUI.gameObject.SetActive(false);
        // The player's key is used as a Spine skin name; an unknown key leaves the default skin.
        Spine.Skin find = ghost.Skeleton.Data.FindSkin(key);
        if(find!=null)
        {
            ghost.Skeleton.SetSkin(find);
            ghost.Skeleton.SetToSetupPose();
        }
       
        CreatureObject creature = GetComponent<CreatureObject>();
        // The ghost stays stunned until the out_from_body animation ends; an empty animation is
        // queued after it on track 1.
        creature.Stun("GhostStart");
        Spine.TrackEntry trackEntry = ghost.AnimationState.SetAnimation(1, "out_from_body", false);
        ghost.AnimationState.AddEmptyAnimation(1,0.0f,0.0f);
        trackEntry.End += (x) => {
            
            creature.HealStun("GhostStart");
        };
        progress = 0;
    }
    protected override void Update()
    {
        base.Update();
        if (!NetworkServer.active)
            return;
        // Progress drains one unit per second, floored at zero, so rescuers must keep interacting.
        progress -= Time.deltaTime;
        if(progress<0)
        {
            progress = 0;
        }
        GameObject playerGO = CurrentInteractor != null ? CurrentInteractor.gameObject : null;
        RpcUpdate(progress, interactors.Count > 0, playerGO);
    }
    [ClientRpc]
    private void RpcUpdate(float progress,bool isHighlight, GameObject playerGO)
    {
        // Example: progress 2.5 over threshold 5 gives a half-filled heart.
        heart.fillAmount = progress / threshold;
        if (isHighlight)
        {
            PlayerObject player = playerGO.GetComponent<PlayerObject>();
            GameManager.GetManager<UIManager>().OpenUIPanel(GlobalConstant.KeyPanelTip, this, TipPosition, player);
        }
        
    }
    protected override void UpdateHighlight()
    {
        base.UpdateHighlight();
        GameObject playerGO = CurrentInteractor != null ? CurrentInteractor.gameObject : null;
        RpcUpdateHighlight(interactors.Count > 0, playerGO);
    }
    [ClientRpc]
    private void RpcUpdateHighlight(bool isHighlight,GameObject playerGO)
    {
        if (isHighlight)
        {
            // While someone is in range the help icon swaps for the heart gauge; leaving range
            // swaps back and closes the tip.
            helpUI.gameObject.SetActive(false);
            heartUI.gameObject.SetActive(true);
            PlayerObject player = playerGO.GetComponent<PlayerObject>();
            GameManager.GetManager<UIManager>().OpenUIPanel(GlobalConstant.KeyPanelTip, this, TipPosition,player);
        }
        else
        {
            GameManager.GetManager<UIManager>().CloseUIPanel(GlobalConstant.KeyPanelTip, this);
            helpUI.gameObject.SetActive(true);
            heartUI.gameObject.SetActive(false);
        }
    }
    public override void OnInteraction(PlayerObject target)
    {
        RpcOnInteraction();
        // Each press adds 0.8 before the check, so the press that crosses the threshold triggers
        // revival at once.
        progress += 0.8f;
        if(progress>threshold)
        {
            EndInteraction();
            RpcSuccess();
            CreatureObject creature = GetComponent<CreatureObject>();
            // The server stuns the ghost and plays reborn itself; RpcSuccess plays it only on
            // non-host clients, so the host does not start it twice.
            creature.Stun("GhostReborn");
            Spine.TrackEntry trackEntry = ghost.AnimationState.SetAnimation(1, "reborn", false);
            ghost.AnimationState.AddEmptyAnimation(1, 0.0f, 0.0f);
            var connection = GameManager.GetManager<LogicManager>().GetPlayerConnection(target);
            if (connection != null)
            {
                // Only the rescuer's client gets the revive partner event.
                TargetRaiseReviveEvent(connection);
            }
            trackEntry.End += (x) => {
                GlobalFunction.WaitForRpc(this, () =>
                {
                    // The host runs FinishedFunction directly and RpcFinished skips the server, so
                    // each machine moves the player once.
                    FinishedFunction(player.gameObject, transform.position);
                    RpcFinished(player.gameObject, transform.position);
                    creature.HealStun("GhostReborn");
                    player.Revive();
                });
            };
        }
        else
        {
            // The rescue sound rises in pitch with progress: at 2.4 it is 0.7 + 0.48 = 1.18.
            float pitch = 0.7f +( progress / threshold);
            RpcFail(pitch);
        }
      
    }
    [ClientRpc]
    private void RpcOnInteraction()
    {
        heartUI.DORestart();
    }
    [ClientRpc]
    private void RpcSuccess()
    {
        GameManager.GetManager<UIManager>().CloseUIPanel(GlobalConstant.KeyPanelTip, this);
        if (NetworkServer.active)
            return;
        ghost.AnimationState.SetAnimation(1, "reborn", false);
        ghost.AnimationState.AddEmptyAnimation(1, 0.0f, 0.0f);
        
    }
    [ClientRpc]
    private void RpcFinished(GameObject playerGO,Vector3 revivePos)
    {
        if (NetworkServer.active)
            return;
        FinishedFunction(playerGO, revivePos);
    }

    private void FinishedFunction(GameObject playerGO, Vector3 revivePos)
    {
        // Smoke appears both where the player was and where they land, at the ghost's position.
        PoolManager.SharedInstance.GetEntity(smokeFx, 1).transform.position = playerGO.transform.position;

        playerGO.transform.position = revivePos;

        PoolManager.SharedInstance.GetEntity(smokeFx, 1).transform.position = playerGO.transform.position;
        SFXManager.SharedInstance.PlaySound2D(reviveSound);
    }


    [TargetRpc]
    private void TargetRaiseReviveEvent(NetworkConnection con)
    {
        EventDispatcher.Instance.Raise(new RevivePartnerEvent());
    }
    [ClientRpc]
    private void RpcFail(float pitch)
    {

        SFXManager.SharedInstance.PlaySound2D(rescueSound, 1, pitch);
    }
}
