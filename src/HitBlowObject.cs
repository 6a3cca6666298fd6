/*
 * On any damage, replaces the object with a pooled piece that uses its starting sprite, position
 * and world scale and is launched along the damage force. It then plays its sound if present and
 * destroys itself.
 */
using UnityEngine;

public class HitBlowObject : MonoBehaviour, IDamageable {
    private Sprite baseSprite;
    private SoundMod soundMod;

    void Start() {
        baseSprite = GetComponent<SpriteRenderer>().sprite;
        soundMod = GetComponent<SoundMod>();
    }

    public virtual void OnDamage(DamageInfo damageInfo) {
        BlowAway(damageInfo.forceVector);
    }

    void BlowAway (Vector2 direction) {
        // baseSprite is captured in Start; without a sprite, no piece spawns, but the object is
        // still destroyed.
        if (baseSprite != null) {
            var entity = PoolManager.SharedInstance.GetEntity(GlobalConstant.KeyPieceBlowEntity);
            entity.GetComponent<SpriteRenderer>().sprite = baseSprite;
            entity.transform.position = transform.position;
            entity.transform.localScale = transform.lossyScale;
            entity.GetComponent<DropObject>().SetDirection(direction);
        }
        if (soundMod != null) {
            soundMod.Play();
        }
        Destroy(gameObject);
    }
}
