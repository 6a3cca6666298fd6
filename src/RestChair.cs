/*
 * A seat that one player at a time can occupy. Interacting finds the SCPlayer whose creature is
 * the target, shows only the resting visual for that player's character, and stuns and hides the
 * creature. While the seat is occupied, any button release or a stick push above 0.3 calls Leave,
 * which restores the creature, empties the seat and refreshes the tip panel. A shared 0.1 second
 * throttle gates both sitting and leaving.
 */
using UnityEngine;
using NorbeVex;

public class RestChair : InteractiveObject
{
    public Character_RestChair[] characters;
    protected SCPlayer scPlayer;
    
    /// <summary>
    /// Shared by sitting and leaving, so a leave within 0.1 s of sitting is ignored.
    /// </summary>
    private float lastTime = 0;
    
    protected override void Init()
    {
        base.Init();

        Leave();
    }
    
    /// <summary>
    /// Returns true at most once per 0.1 s; for example, with lastTime 5.0, a call at 5.05 fails
    /// and one at 5.11 succeeds and stores 5.11.
    /// </summary>
    bool TimeControl()
    {
        if (lastTime + 0.1f < Time.time)
        {
            lastTime = Time.time;
            return true;
        }

        return false;
    }
    
    public override bool CanInteractive(PlayerObject target)
    {
        // The empty-seat check limits the seat to one occupant.
        return base.CanInteractive(target) && scPlayer == null;
    }

    public override void OnInteraction(PlayerObject target)
    {
        if (!TimeControl())
        {
            return;
        }

        base.OnInteraction(target);
        
        foreach (var scplayer in GameManager.GetManager<LogicManager>().GetPlayers())
        {
            if (scplayer.creature == target)
            {
                scPlayer = scplayer;
                break;
            }
        }

        foreach (var chair in characters)
        {
            chair.restGO.SetActive(scPlayer.character == chair.character);
        }
        
        // The "RestChair" key must match the one HealStun uses in Leave.
        scPlayer.creature.Stun("RestChair", true);
        scPlayer.creature.SetBodyVisible(false);
        outline.enabled = false;
        GameManager.GetManager<UIManager>().CloseUIPanel(GlobalConstant.KeyPanelTip, this);
    }

    protected override void UpdateHighlight()
    {
        base.UpdateHighlight();

        if (interactors.Count > 0)
        {
            GameManager.GetManager<UIManager>().OpenUIPanel(GlobalConstant.KeyPanelTip, this, InfoPosition, interactors[0]);
        }
        else
        {
            GameManager.GetManager<UIManager>().CloseUIPanel(GlobalConstant.KeyPanelTip, this);
        }
    }

    protected override void Update()
    {
        if (scPlayer != null && scPlayer.Input != null)
        {
            if (scPlayer.Input.GetAnyButtonUp() || scPlayer.Input.GetAxis2D("Horizontal", "Vertical").magnitude > 0.3f)
            {
                if (!TimeControl())
                {
                    return;
                }

                Leave();
            }
        }
    }

    void Leave()
    {
        foreach (var chair in characters)
        {
            chair.restGO.SetActive(false);
        }

        // Init calls Leave with no occupant, so the seat may already be empty here.
        if (scPlayer != null)
        {
            if (scPlayer.creature != null)
            {
                scPlayer.creature.SetBodyVisible(true);
                scPlayer.creature.HealStun("RestChair", true);
            }

            scPlayer = null;
        }

        UpdateHighlight();
    }

    protected override void EndInteraction()
    {
        base.EndInteraction();

        Leave();
    }
}

[System.Serializable]
public class Character_RestChair
{
    public Character character;
    public GameObject restGO;
}
