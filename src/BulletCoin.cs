/*
 * A coin projectile that ends on terrain once its refraction count is used up. When it ends, it
 * raises a single coin-drop event at its position.
 */
using NorbeVex;
using UnityEngine;

public class BulletCoin : Bullet
{
    public SpriteRenderer spriteRenderer;
    public Sprite sliverSprite;
    public Sprite goldSprite;

    private int coinCount;

    public override void OnTriggerEnter2DInside(Collider2D other)
    {
        if (remainRefractionTimes <= 0 && other.gameObject.layer == LayerMask.NameToLayer("Terrain"))
        {
            EndDamage();
        }
        else
        {
            base.OnTriggerEnter2DInside(other);
        }
    }

    public void SetStyle(bool isGold)
    {
        spriteRenderer.sprite = isGold ? goldSprite : sliverSprite;
        // A gold coin carries 10 coins and a crit rate of 1. A silver coin carries 1 coin and
        // keeps its current crit rate.
        coinCount = isGold ? 10 : 1;
        critRate = isGold ? 1f : critRate;
    }

    public override void EndDamage()
    {
        base.EndDamage();

        if (coinCount > 0)
        {
            EventDispatcher.Instance.Raise(new CoinDropEvent(coinCount, transform.position) { isDropFromPlayer = true });
            // The count is cleared so that a repeated EndDamage call raises no second drop.
            coinCount = 0;
        }
    }
}
