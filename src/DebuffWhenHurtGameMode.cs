/*
 * On the server, gives players a slow-when-hurt debuff: to current players at load and to players
 * born later through the listener. It removes the debuff from current players at unload.
 */
using UnityEngine;
using NorbeVex;

public class DebuffWhenHurtGameMode : GameMode
{
    public DebuffWhenHurtGameMode()
    {
        describeTerm = "hardMode_speeddown";
    }

    public override void Load()
    {
        base.Load();
        // Clients return here, so the listener and buffs exist only on the server, and Unload
        // mirrors the same check.
        if (!Mirror.NetworkServer.active)
        {
            return;
        }
        EventDispatcher.Instance.AddListener<CreatureBornEvent>(OnCreatureBorn);

        foreach (var s in GameManager.GetManager<LogicManager>().GetPlayers())
        {
            s.creature.AddBuff(new SlowDebuffWhenHurt());
        }
    }

    public override void Unload()
    {
        base.Unload();
        if (!Mirror.NetworkServer.active)
        {
            return;
        }
        EventDispatcher.Instance.RemoveListener<CreatureBornEvent>(OnCreatureBorn);
        foreach (var s in GameManager.GetManager<LogicManager>().GetPlayers())
        {
            s.creature.RemoveBuff<SlowDebuffWhenHurt>();
        }
    }

    void OnCreatureBorn(CreatureBornEvent e)
    {
        if (e.creature is PlayerObject)
        {
            e.creature.AddBuff(new SlowDebuffWhenHurt());
        }
    }
}
