using Mirror;
using SimpleJSON;
using UnityEngine;

/// <summary>
/// 机甲
/// A mech a player climbs into. While driven it is hidden under the driver, who takes its body
/// form and move speed; hits on the driver go to the robot's HP instead (PlayerObject.Hurt), and
/// the driver carries spawnBuff, a buff string such as "BuffAddWeaponAttackRate(0.4)". At 0 HP the
/// robot breaks and is removed; Unload removes it too when the driver climbs out. It is saved with
/// its driver.
/// </summary>
public class RobotObject : InteractiveObject
{
    public BodyFormData bodyFormData;
    public float maxHp = 3;
    public float currentHp = 3;
    public float moveSpeed = 4.5f;
    /// <summary>
    /// Buff given to the driver while driving, written as for BuffCreater.
    /// </summary>
    [HideInInspector]
    public string spawnBuff;
    [HideInInspector]
    public PlayerObject driver;
    /// <summary>
    /// Resources path of this robot's prefab, used to rebuild it from a save.
    /// </summary>
    public string resourcePath = "Item/Robot";
    public GameObject breakParticle;

    private Buff currentSpawnBuff;

    /// <summary>
    /// Remaining share of HP, 0 to 1; 0 when maxHp is 0.
    /// </summary>
    public float HpRatio
    {
        get { return maxHp > 0 ? Mathf.Clamp01(currentHp / maxHp) : 0; }
    }

    public bool IsBroken
    {
        get { return currentHp <= 0; }
    }

    private bool CanBoard(PlayerObject target)
    {
        return target != null && driver == null && !IsBroken && !target.IsRobotDriver;
    }

    /// <summary>
    /// Server only. target climbs in: the robot hides under the player, the spawn buff goes on
    /// the player, and the player loads the robot.
    /// </summary>
    public override void OnInteraction(PlayerObject target)
    {
        base.OnInteraction(target);
        if (!CanBoard(target))
        {
            return;
        }
        driver = target;
        transform.SetParent(target.transform);
        transform.localPosition = Vector3.zero;

        currentSpawnBuff = BuffCreater.GetBuff<Buff>(spawnBuff);
        target.AddBuff(currentSpawnBuff);

        target.LoadRobot(this);

        RpcSetActive(false);
        gameObject.SetActive(false);
    }

    /// <summary>
    /// Takes damage off the robot's HP, never below 0. At 0 the robot breaks: the driver loses the
    /// spawn buff and the robot is removed.
    /// </summary>
    public void Hurt(float damage)
    {
        if (IsBroken)
        {
            return;
        }
        currentHp = Mathf.Max(0, currentHp - damage);
        if (IsBroken)
        {
            Vector3 pos = driver != null ? driver.transform.position : transform.position;
            if (breakParticle != null)
            {
                ClientManager.Instance.RpcSpawnWithTransform(breakParticle.name, pos);
            }
            Remove(pos);
        }
    }

    /// <summary>
    /// The driver climbs out: the spawn buff comes off and the robot is removed with a puff of
    /// smoke. Its HP is still readable until the end of the frame.
    /// </summary>
    public void Unload()
    {
        Vector3 pos = driver != null ? driver.transform.position : transform.position;
        ClientManager.Instance.RpcSpawnWithTransform(GlobalConstant.KeyFXSmokeM, pos);
        Remove(pos);
    }

    private void Remove(Vector3 pos)
    {
        RemoveSpawnBuff();
        driver = null;
        transform.SetParent(null);
        transform.position = pos;
        if (NetworkServer.active)
        {
            NetworkServer.UnSpawn(gameObject);
        }
        Destroy(gameObject);
    }

    /// <summary>
    /// A robot restored from a save did not put the buff on its driver itself; the saved copy is
    /// found by its text instead.
    /// </summary>
    private void RemoveSpawnBuff()
    {
        if (driver == null)
        {
            return;
        }
        if (currentSpawnBuff != null)
        {
            driver.RemoveBuff(currentSpawnBuff);
        }
        else if (!string.IsNullOrEmpty(spawnBuff))
        {
            foreach (var buff in driver.buffList.ToArray())
            {
                if (buff.Serialize().Value == spawnBuff)
                {
                    driver.RemoveBuff(buff);
                    break;
                }
            }
        }
        currentSpawnBuff = null;
    }

    [ClientRpc]
    private void RpcSetActive(bool active)
    {
        if (NetworkServer.active)
        {
            return;
        }
        gameObject.SetActive(active);
    }

    public JSONNode Serialize()
    {
        return new JSONObject()
        {
            ["Prefab"] = resourcePath,
            ["MaxHp"] = maxHp,
            ["CurrentHp"] = currentHp,
            ["MoveSpeed"] = moveSpeed,
            ["SpawnBuff"] = spawnBuff ?? "",
        };
    }

    /// <summary>
    /// Rebuilds and spawns a robot from Serialize's output. The caller sets the driver.
    /// </summary>
    public static RobotObject Deserialize(JSONNode json)
    {
        GameObject obj = Instantiate(Resources.Load<GameObject>(json["Prefab"]));
        RobotObject robot = obj.GetComponent<RobotObject>();

        robot.maxHp = json["MaxHp"];
        robot.currentHp = json["CurrentHp"];
        robot.moveSpeed = json["MoveSpeed"];
        robot.spawnBuff = json["SpawnBuff"];

        NetworkServer.Spawn(obj);
        return robot;
    }
}
