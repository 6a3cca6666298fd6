/*
 * On damage, shakes position, rotation and scale for shakeDuration and darkens the sprite, then
 * fades it back. A networked server also sends an RPC so clients play the same effect. A repeated
 * hit kills the running shakes and restarts them, restoring rotation and scale to the values
 * captured in Start.
 */
using DG.Tweening;
using Mirror;
using UnityEngine;

public class HitShake : NetworkBehaviour, IDamageable {
    public Vector3 positionStrength = new Vector3(0, 0, 0);
    public Vector3 rotationStrength = new Vector3(0, 0, 0);
    public Vector3 scaleStrength = new Vector3(0.1f, 0.1f, 0);
    public float shakeDuration = 0.1f;

    SpriteRenderer sr;
    Tweener shaker;
    Tweener rotationer;
    Tweener scaler;
    Color originColor;
    Quaternion preRotation;
    Vector3 preScale;
    bool isNetwork;

    void Start() {
        // Converts the component to bool, which is true only when a NetworkIdentity is present.
        isNetwork = GetComponent<NetworkIdentity>();
        sr = GetComponent<SpriteRenderer>();
        if (sr != null) {
            originColor = sr.color;
        }
        preRotation = transform.localRotation;
        preScale = transform.localScale;
    }

    public void OnDamage(DamageInfo damageInfo) {
        // Non-networked objects and clients only play the effect locally.
        if (isNetwork && isServer) {
            RpcOnDamage();
        }
        OnDamageFunction();
    }

    [ClientRpc]
    void RpcOnDamage() {
        // A host is both server and client and has already played the effect in OnDamage.
        if (NetworkServer.active) {
            return;
        }
        OnDamageFunction();
    }

    public void OnDamageFunction() {
        if (shaker != null) {
            shaker.Kill();
        }
        shaker = transform.DOShakePosition(shakeDuration, positionStrength).OnComplete(() => {
            shaker = null;
        });
        if (rotationer != null) {
            // Restores rotation before killing, so an interrupted shake does not leave a tilt that
            // later becomes the base.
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
            // Example: a white sprite dims to (0.8, 0.8, 0.8, 1) for 0.1 s, then tweens back to
            // white for 0.1 s; alpha is untouched.
            var vColor = originColor - new Color(0.2f, 0.2f, 0.2f, 0);
            sr.DOColor(vColor, 0.1f).OnComplete(() => {
                sr.DOColor(originColor, 0.1f);
            });
        }
    }
}
