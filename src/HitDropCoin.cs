/*
 * Breakable object that drops coins on every hit: each damage call removes one HP, raises a coin
 * drop event at a local offset, and breaks the object when HP reaches zero. When restored from
 * storage, it either rebuilds the broken state or restores the saved HP.
 */
using Mirror;
using UnityEngine;
using NorbeVex;

public class HitDropCoin : BreakableObject
{
    public Vector3 position;

    public override void OnDamage(DamageInfo damageInfo)
    {
        // Each hit costs exactly 1 HP, whatever the damage amount.
        HP--;
        // The integer overload excludes the maximum, so each hit drops 7, 8 or 9.
        int CoinValue = UnityEngine.Random.Range(7, 10);

        // Coins drop on every hit, including the breaking one, at the local offset converted to
        // world space.
        EventDispatcher.Instance.Raise(new CoinDropEvent(CoinValue, transform.TransformPoint(position)));
        if (HP <= 0 && !isBreak)
        {
            Breaking(damageInfo.forceVector);
        }
    }

    private void OnDrawGizmos()
    {
        Gizmos.color = new Color(1, 0, 0, 0.5f);
        Gizmos.DrawSphere(transform.TransformPoint(position), 0.2f);
    }

    public override void OnDeserializeItem()
    {
        // A broken save runs every DropGenerator, only the ResidueGenerator remains, and then
        // hides the object.
        if ((bool)storageItem.GetData("isBreak"))
        {
            isBreak = true;
            foreach (var dropGenerator in GetComponents<DropGenerator>())
            {
                dropGenerator.Generate(Vector2.zero);  // 这里的传入参数没什么用处
            }
            foreach (var remainGenerator in GetComponents<RemainGenerator>())
            {
                if (remainGenerator is ResidueGenerator)
                {
                    remainGenerator.Generate(transform.localRotation);
                }
            }
            gameObject.SetActive(false);
        }
        else
        {
            HP = (float)storageItem.GetData("HP");
        }
    }
}
