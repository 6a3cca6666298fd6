/*
 * Shows the other player's avatar, health and current activity in a networked game, and makes
 * itself transparent otherwise. Start subscribes to player list changes and scene loads, then
 * applies the current player list at once. OnDestroy removes those subscriptions along with the
 * ones on the tracked player. Setup moves the HP and status handlers from the previous target to
 * the new one, so only one player feeds the HUD at a time.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class UIOtherPlayerHud : MonoBehaviour
{
    public Image avatar;
    public GameObject mapIcon;
    public GameObject packIcon;
    public GameObject infoIcon;
    public GameObject pauseIcon;
    
    public Image hpSlider;

    private PlayerObject target;

    void Start()
    {
        SceneManager.sceneLoaded += OnSceneLoad;
        
        var logic = NorbeVex.GameManager.GetManager<NorbeVex.LogicManager>();
        logic.OnPlayersChange += OnPlayersChange;
        OnPlayersChange(logic.GetPlayers());
    }

    private void OnDestroy()
    {
        SceneManager.sceneLoaded -= OnSceneLoad;
        NorbeVex.GameManager.GetManager<NorbeVex.LogicManager>().OnPlayersChange -= OnPlayersChange;

        if (target != null)
        {
            target.OnHPChanged -= OnCreatrueHpChange;
            target.OnPlayerStatusChange -= OnPlayerStatusChange;
        }
    }

    private void OnPlayersChange(List<SCPlayer> players)
    {
        // Picks the first player whose creature is not the local client's. In single player, or
        // when no such player is found, the HUD is made transparent rather than deactivated.
        if (!JRNetworkManager.Instance.IsSinglePlayer)
        {
            foreach (SCPlayer p in players)
            {
                if (p.creature != ClientManager.Instance.player)
                {
                    Setup(p.creature);
                    return;
                }
            }
        }
        
        // none other player
        GetComponent<CanvasGroup>().alpha = 0;
    }
    
    private void Setup(PlayerObject player)
    {
        // Unsubscribing the old target first keeps a replaced player from still driving the slider
        // and icons.
        if (target != null)
        {
            target.OnHPChanged -= OnCreatrueHpChange;
            target.OnPlayerStatusChange -= OnPlayerStatusChange;
        }
        
        GetComponent<CanvasGroup>().alpha = 1f;
        
        target = player;

        target.OnHPChanged += OnCreatrueHpChange;
        target.OnPlayerStatusChange += OnPlayerStatusChange;
        // Starts at Idle, which shows the avatar, until the player reports another status.
        OnPlayerStatusChange(PlayerObject.PlayerStatus.Idle);
        
        target.UpdateUIView();
        
        avatar.sprite = target.Avatar;
        avatar.SetNativeSize();
    }

    private void OnCreatrueHpChange(float currentHp, float hpMax)
    {
        // Fill is the HP fraction, so 30 of 120 gives 0.25.
        hpSlider.fillAmount = currentHp / hpMax;
    }
    
    private void OnSceneLoad(Scene scene, LoadSceneMode mode)
    {
        // Every scene load shows the avatar again, whatever status was last shown.
        OnPlayerStatusChange(PlayerObject.PlayerStatus.Idle);
    }
    
    private void OnPlayerStatusChange(PlayerObject.PlayerStatus status)
    {
        // One of the five visuals is shown for each listed status; any other value leaves all of
        // them hidden.
        avatar.gameObject.SetActive(false);
        mapIcon.SetActive(false);
        packIcon.SetActive(false);
        infoIcon.SetActive(false);
        pauseIcon.SetActive(false);

        switch (status)
        {
            case PlayerObject.PlayerStatus.Idle:
                avatar.gameObject.SetActive(true);
                break;
            case PlayerObject.PlayerStatus.Map:
                mapIcon.SetActive(true);
                break;
            case PlayerObject.PlayerStatus.Pack:
                packIcon.SetActive(true);
                break;
            case PlayerObject.PlayerStatus.Info:
                infoIcon.SetActive(true);
                break;
            case PlayerObject.PlayerStatus.Pause:
                pauseIcon.SetActive(true);
                break;
        }
    }
}
