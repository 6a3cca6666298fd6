/*
 * On the server, every creature born outside the player faction while the mode is loaded gets a
 * speed buff. Creatures alive before Load are not changed.
 */
using UnityEngine;
using NorbeVex;

public class FasterGameMode : GameMode
{
    public FasterGameMode()
    {
        describeTerm = "hardMode_fastmonster";
    }

    public override void Load()
    {
        base.Load();
        if (!Mirror.NetworkServer.active)
        {
            return;
        }
        // Clients skip registration, so only the server applies the buff.
        EventDispatcher.Instance.AddListener<CreatureBornEvent>(OnCreatureBorn);
    }

    public override void Unload()
    {
        base.Unload();
        if (!Mirror.NetworkServer.active)
        {
            return;
        }
        EventDispatcher.Instance.RemoveListener<CreatureBornEvent>(OnCreatureBorn);
    }

    void OnCreatureBorn(CreatureBornEvent e)
    {
        if (e.creature.Faction != Faction.Player)
        {
            //速度提升50%
            e.creature.AddBuff(new BuffChangeSpeed(50, 0));
        }
    }
}
