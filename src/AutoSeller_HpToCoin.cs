/*
 * Machine that trades a player's HP for coins. The server charges the cost, counts the coins owed
 * in coin, and tells clients to play a sell or refusal animation. On the tween path, coins drop
 * when the bounce finishes.
 */
using UnityEngine;
using NorbeVex;
using DG.Tweening;
using Mirror;

//消耗生命值并且售出
public class AutoSeller_HpToCoin : InteractiveObject
{
    //消耗生命值
    public int hpCost = 2;
    //给的金币
    public int coinGet = 30;
    //金币的生成位置
    public GameObject outPosition;
    private int coin;
    protected override Vector3 InfoPosition => base.InfoPosition + new Vector3(0, 0.5f, 0);
    protected override void Init()
    {
        base.Init();
        var logic = GameManager.GetManager<LogicManager>();
        // Heart mode forces the cost to 1, whatever the inspector value.
        hpCost = logic.IsHeartMode() ? 1 : hpCost;
    }
    protected override void UpdateHighlight()
    {
        base.UpdateHighlight();
        // The cost is sent along, so the panel shows the value the server computed.
        RpcUpdateHighlight(interactors.Count > 0, hpCost);
    }

    [ClientRpc]
    void RpcUpdateHighlight(bool isHighlight, int hpCost)
    {
        if (isHighlight)
        {
            GameManager.GetManager<UIManager>().OpenUIPanel(GlobalConstant.KeyPanelPriceHp, this, InfoPosition, hpCost);
        }
        else
        {
            GameManager.GetManager<UIManager>().CloseUIPanel(GlobalConstant.KeyPanelPriceHp, this);
        }
    }

    public override void OnInteraction(PlayerObject target)
    {
        var success = target.UseHp(hpCost);
        if (success)
        {
            RpcUseHp();
            // Coins add up until a drop. If two uses happen before the first bounce ends, coin
            // reaches 60, the first drop emits 60 and the second finds 0.
            coin += coinGet;
        }
        else
        {
            RpcNoMoney();
        }
    }

    [ClientRpc]
    void RpcUseHp()
    {
        var ani = GetComponent<Animator>();
        if (ani != null)
        {
            // With an Animator, only the trigger runs, and DropNewItem is not called from this
            // method.
            ani.SetTrigger("Sell");
        }
        else
        {
            Sequence seq = DOTween.Sequence();
            seq.Append(transform.DOScale(new Vector3(1f, 0.9f, 1f), 0.1f));
            seq.Append(transform.DOScale(Vector3.one, 0.6f).SetEase(Ease.OutBounce).OnComplete(DropNewItem));
        }
    }
    [ClientRpc]
    void RpcNoMoney()
    {
        var ani = GetComponent<Animator>();
        if (ani != null)
        {
            ani.SetTrigger("NoMoney");
        }
        else
        {
            Sequence seq = DOTween.Sequence();
            seq.Append(transform.DOScale(new Vector3(1f, 0.9f, 1f), 0.1f));
            seq.Append(transform.DOScale(Vector3.one, 0.6f).SetEase(Ease.OutBounce));
        }
    }

    /// <summary>
    /// Emits all owed coins at outPosition as one drop, aimed down and turned by a random angle
    /// between -30 and 30 degrees, then resets the count.
    /// </summary>
    protected virtual void DropNewItem()
    {
        if (coin > 0)
        {
            var e = new CoinDropEvent(coin, outPosition.transform.position);
            e.isDropFixed = true;
            e.isDropAlone = true;
            e.direction = Quaternion.Euler(0f, 0f, UnityEngine.Random.Range(-30f, 30f)) * Vector2.down;
            EventDispatcher.Instance.Raise(e);

            coin = 0;
        }
    }
}
