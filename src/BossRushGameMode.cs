/*
 * Boss rush mode that shows a timer UI surviving scene loads while the mode is active. On the
 * server, it resets the max HP of creatures listed in the boss rush config.
 */
using UnityEngine;
using NorbeVex;

public class BossRushGameMode : GameMode
{
    GameObject go;

    public BossRushGameMode()
    {

    }

    public override void Load()
    {
        base.Load();
        EventDispatcher.Instance.AddListener<CreatureBornEvent>(OnCreatureBorn);

        go = GameObject.Instantiate((GameObject)Resources.Load<GameObject>("UI/UITimer"),
        Vector3.zero, Quaternion.identity);

        GameObject.DontDestroyOnLoad(go);
    }

    public override void Unload()
    {
        base.Unload();
        EventDispatcher.Instance.RemoveListener<CreatureBornEvent>(OnCreatureBorn);

        GameObject.Destroy(go);
    }

    void OnCreatureBorn(CreatureBornEvent e)
    {
        if (!Mirror.NetworkServer.active)
        {
            return;
        }
        if (!GameManager.GetManager<LogicManager>().IsBossRush())
        {
            return;
        }
        var define = GameManager.GetManager<DataManager>().config.BossRush.Find(x => x.Key == e.creature.key);
        if (define != null)
        {
            // The change is a delta: a config HP of 500 on a creature with 300 max gives +200.
            // Bosses are also added as camera targets on clients.
            e.creature.MaxHPChange(define.HP - e.creature.HpMax);
            if(e.creature.IsBoss)
            {
                ClientManager.Instance.RpcAddBossCameraTarget(e.creature.gameObject);
            }
        }
    }
}
