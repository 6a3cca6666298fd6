/*
 * Raises the max HP of newly born enemies that appear in the enemy config, on the server only.
 */
using UnityEngine;
using NorbeVex;
using Mirror;

public class HpUpGameMode : GameMode
{
    public HpUpGameMode()
    {
        describeTerm = "hardMode_hpUp";
    }

    public override void Load()
    {
        base.Load();
        EventDispatcher.Instance.AddListener<CreatureBornEvent>(OnCreatureBorn);
    }

    public override void Unload()
    {
        base.Unload();
        EventDispatcher.Instance.RemoveListener<CreatureBornEvent>(OnCreatureBorn);
    }

    void OnCreatureBorn(CreatureBornEvent e)
    {
        // The listener is added on every peer, and this check limits the change to the server.
        if (!NetworkServer.active)
        {
            return;
        }
        if (e.creature.Faction != Faction.Player)
        {
            if (GameManager.GetManager<DataManager>().config.Enemy.Find(x => x.Key == e.creature.key) != null)
            {
                // An enemy with 300 max HP gets a change of 150.
                e.creature.MaxHPChange(e.creature.HpMax / 2);
            }
        }
    }
}
