/*
 * Automatic weapon that takes one coin from a player owner per shot and stores it in saveCoin,
 * which is added to the sell price. attackCapacity rises by one per shot and drains over time;
 * above overAttackCount the weapon counts as overheated, reload takes 2 seconds and Update keeps
 * calling owner.Prepair. Selling spends the value first on paying off players' negative coin
 * balances, then drops the rest.
 */
using System.Collections.Generic;
using UnityEngine;
using NorbeVex;

public class CreditCard : AutomaticRangedWeapon
{
    public float overAttackCount = 40;  //多少攻击力后会过热

    public float healAttackRate = 5;    //冷却速度

    private float attackCapacity;  //当前蓄力到第几下
    private int saveCoin;          //存储的硬币数量
    public override float ReloadTime
    {
        get
        {
            if (OverAttack)
                return 2;
            return base.ReloadTime;
        }
    }

    private bool OverAttack { get { return attackCapacity > overAttackCount; } }  //是否过热

    protected override void AttackInside(AttackInfo info)
    {
        base.AttackInside(info);
        // Resetting to 1 on every shot keeps the magazine from running out through firing.
        bulletRemains = 1;
        SaveCoin();
        attackCapacity++;
    }

    public override int GetWeaponSellPrice()
    {
        return base.GetWeaponSellPrice() + saveCoin;
    }

    public override void Update()
    {
        base.Update();
        // With healAttackRate 5 and a 0.02 s frame, capacity drops by 0.1; it never goes below 0.
        attackCapacity = Mathf.Max(0, attackCapacity - Time.deltaTime * healAttackRate);
        if (OverAttack && IsSetup)
        {
            owner.Prepair();
        }
    }

    protected override void ReloadFinish(System.Action callback)
    {
        base.ReloadFinish(callback);
        attackCapacity = 0;
    }

    public override void Sell()
    {
        // Unity's Destroy takes effect at the end of the frame, so the price and position below
        // are still read from this object.
        Destroy(gameObject);
        int value = GetWeaponSellPrice();
        List<SCPlayer> players = GameManager.GetManager<LogicManager>().GetPlayers();

        //人人都是超级银行家
        for (int i = 0; i < players.Count; i++)
        {
            int coin = players[i].creature.Coin;
            if (coin < 0)
            {
                // With value 10 and coin -4, coin becomes 0 and value 6; with value 3 and coin -4,
                // coin becomes -1 and value 0.
                if (value > -coin)
                {
                    value += coin;
                    players[i].creature.Coin = 0;
                }
                else
                {
                    players[i].creature.Coin += value;
                    value = 0;
                }
            }
        }
        var evt = new CoinDropEvent(value, transform.position);
        evt.isDropFixed = true;
        EventDispatcher.Instance.Raise(evt);
    }

    private void SaveCoin()
    {
        // Only a PlayerObject owner pays, but saveCoin grows on every shot.
        if(owner != null && owner is PlayerObject)
            (owner as PlayerObject).Coin--;
        saveCoin++;
    }

}
