/*
 * On damage, shakes position, rotation and scale for shakeDuration and briefly darkens the sprite.
 * Position, rotation and scale are snapped back to stored values both when a shake is interrupted
 * and when it completes. A networked server also sends an RPC to clients, and a host skips that
 * RPC because it already ran the effect. The stored local position is captured again when the
 * client starts.
 */
using DG.Tweening;
using Mirror;
using UnityEngine;

public class HitShakeRecovery : NetworkBehaviour, IDamageable {
    public Vector3 positionStrength = new Vector3(0, 0, 0);
    public Vector3 rotationStrength = new Vector3(0, 0, 0);
    public Vector3 scaleStrength = new Vector3(0.1f, 0.1f, 0);
    public float shakeDuration = 0.1f;

    Vector3 prePosition;
    Quaternion preRotation;
    Vector3 preScale;
    SpriteRenderer sr;
    Tweener shaker;
    Tweener rotationer;
    Tweener scaler;
    Color originColor;
    bool isNetwork;


    void Start() {
        // True only when a NetworkIdentity component is present.
        isNetwork = GetComponent<NetworkIdentity>();
        prePosition = transform.localPosition;
        preRotation = transform.localRotation;
        preScale = transform.localScale;
        sr = GetComponent<SpriteRenderer>();
        if (sr != null) {
            originColor = sr.color;
        }
    }

    public override void OnStartClient() {
        base.OnStartClient();
        // Captured again here so the client stores the local position it had at client start.
        prePosition = transform.localPosition;
    }

    public void OnDamage(DamageInfo damageInfo) {
        if (isNetwork && isServer) {
            RpcOnDamage();
        }
        OnDamageFunction();
    }

    [ClientRpc]
    void RpcOnDamage() {
        // The host already ran the effect in OnDamage.
        if (NetworkServer.active) {
            return;
        }
        OnDamageFunction();
    }

    void OnDamageFunction() {
        if (shaker != null) {
            // Snapping back before killing keeps a half-finished offset from building up across
            // rapid hits.
            transform.localPosition = prePosition;
            shaker.Kill();
        }
        shaker = transform.DOShakePosition(shakeDuration, positionStrength).OnComplete(() => {
            transform.localPosition = prePosition;
            shaker = null;
        });
        if (rotationer != null) {
            transform.localRotation = preRotation;
            rotationer.Kill();
        }
        rotationer = transform.DOShakeRotation(shakeDuration, rotationStrength).OnComplete(() => {
            transform.localRotation = preRotation;
            rotationer = null;
        });
        if (scaler != null) {
            transform.localScale = preScale;
            scaler.Kill();
        }
        scaler = transform.DOShakeScale(shakeDuration, scaleStrength).OnComplete(() => {
            transform.localScale = preScale;
            scaler = null;
        });
        if (sr != null) {
            // Subtracts 0.2 from each RGB channel and keeps alpha, then fades back to the original
            // color after 0.1 s.
            var vColor = originColor - new Color(0.2f, 0.2f, 0.2f, 0);
            sr.DOColor(vColor, 0.1f).OnComplete(() => {
                sr.DOColor(originColor, 0.1f);
            });
        }
    }
}
