/*
 * On the server, gives each player a BuffSimpleHp sized from half their max HP. Current players
 * get it at load, and creatures born later get it if found in the player list.
 */
using UnityEngine;
using NorbeVex;

public class SimpleHpGameMode : GameMode
{
    public SimpleHpGameMode()
    {
        describeTerm = "hardMode_5hearts";
    }

    public override void Load()
    {
        base.Load();
        if (!Mirror.NetworkServer.active)
        {
            return;
        }
        EventDispatcher.Instance.AddListener<CreatureBornEvent>(OnCreatureBorn);

        foreach (var s in GameManager.GetManager<LogicManager>().GetPlayers())
        {
            AddBuff(s.creature);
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
    }

    void OnCreatureBorn(CreatureBornEvent e)
    {
        if (e.creature is PlayerObject)
        {
            foreach (var s in GameManager.GetManager<LogicManager>().GetPlayers())
            {
                // A PlayerObject not in the logic manager's player list gets no buff.
                if (s.creature == e.creature)
                {
                    AddBuff(s.creature);
                }
            }
        }
    }

    private void AddBuff(CreatureObject creature)
    {
        // Half is truncated: max HP 9 gives 4.
        creature.AddBuff(new BuffSimpleHp((int)(creature.HpMax / 2)));
    }
}
