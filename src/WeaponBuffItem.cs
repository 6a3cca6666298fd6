/*
 * Consumable that grants a weapon buff when looted, plus two events carrying a Weapon for setup
 * and unset. The server builds the buff in Setup and sends its sprite class name and info text to
 * clients, where Info returns that text. On loot, LevelUp listens to the player's and the
 * inventory's level-up events only while LootBuffWeaponBuff runs. Each level-up raised during that
 * call shows a floating panel above the player on every client.
 */
using UnityEngine;
using Mirror;
using NorbeVex;

public class WeaponSetupEvent : NorbeVex.Event
{
    public Weapon weapon;
    public WeaponSetupEvent(Weapon weapon)
    {
        this.weapon = weapon;
    }
}

public class WeaponUnsetEvent : NorbeVex.Event
{
    public Weapon weapon;
    public WeaponUnsetEvent(Weapon weapon)
    {
        this.weapon = weapon;
    }
}

public class WeaponBuffItem : ConsumableItem
{
    public SpriteRenderer spriteRenderer;
    [HideInInspector]
    public BuffAddWeaponBuff weaponBuff;

    private PlayerObject player;

    private string info_weaponBuff;
    public override string Info
    {
        get
        {
            return info_weaponBuff;
        }
    }
    public void Setup(WeaponBuffDefine define)
    {
        weaponBuff = new BuffAddWeaponBuff(define.Key, 1, -1);
        // Clients receive only the class name and info text, not the buff object.
        RpcSetup(define.ClassName, weaponBuff.GetInfo());
    }
    [ClientRpc]
    private void RpcSetup(string className, string info_weaponBuff)
    {
        spriteRenderer.sprite = BuffAddWeaponBuff.GetSprite(className);
        this.info_weaponBuff = info_weaponBuff;
    }

    public override void OnLoot(HumanoidObject host)
    {
        base.OnLoot(host);

        player = host as PlayerObject;
        player.OnWeaponBuffLevelUp += LevelUp;
        var inventory = GameManager.GetManager<LogicManager>().GetInventory();
        inventory.OnWeaponBuffLevelUp += LevelUp;

        player.LootBuffWeaponBuff(weaponBuff, -1);

        // Unsubscribing right after the grant keeps later level-ups from being reported through
        // this consumed item.
        player.OnWeaponBuffLevelUp -= LevelUp;
        inventory.OnWeaponBuffLevelUp -= LevelUp;
    }

    private void LevelUp(BuffAddWeaponBuff buff, int index)
    {
        RpcLevelUp(player.gameObject, buff.ClassName, buff.Level);
    }

    [ClientRpc]
    private void RpcLevelUp(GameObject playerGO, string className, int level)
    {
        var readyplayer = playerGO.GetComponent<PlayerObject>();
        var obj = PoolManager.SharedInstance.GetEntity(GlobalConstant.KeyPanelWeaponBuffLevelUp);
        // The pooled panel starts at 0.01 scale, and FollowTarget is added when missing so the
        // panel tracks 1 unit above the player's center.
        obj.transform.localScale = Vector3.one * 0.01f;
        obj.GetComponentInChildren<UIPackBuffShow>().UpdateView(className, level);
        var follower = obj.GetComponent<FollowTarget>();
        if (follower == null) follower = obj.AddComponent<FollowTarget>();
        follower.SetTarget(readyplayer.Center, Vector3.up * 1f);
    }
}
