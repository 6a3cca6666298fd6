/*
 * Cycles a wind fan. After an optional delay, each cycle warns with sound and faint particles,
 * then ramps up the area force, particle speed, alpha and wind sound. It holds that state for
 * openDuration, then fades everything to zero and rests. The server waits for the clients to be
 * ready, then starts the loop on all of them, passing the closed flag. A room-unlock event on the
 * server sets that flag and makes the clients stop the loop and fade out. The flag is saved and
 * restored through a StorageItem.
 */
using DG.Tweening;
using Mirror;
using System.Collections;
using NorbeVex;
using UnityEngine;

public class WindFan : NetworkBehaviour
{
    public AudioSource warningSound;
    public AreaEffector2D windArea;
    public ParticleSystem windFX;
    public AudioSource windSound;
    public float delayDuration = 0f;
    public float warningDuration = 1f;
    public float openDuration;
    public float restDuration;
    public float maxForce = 100f;

    [Header("FX Settings")]
    public float switchDuration = 1f;
    public float minRate = 3f;
    public float maxRate = 25f;
    public float minAlpha = 0.35f;
    public float maxAlpha = 0.6f;
    /// <summary>
    /// Particle start lifetime as (min, max): the weak phase uses minLife, and the strong phase
    /// uses the shorter maxLife.
    /// </summary>
    public Vector2 minLife = new Vector2(0.5f, 0.8f);
    public Vector2 maxLife = new Vector2(0.2f, 0.4f);

    /// <summary>
    /// Every particle system under windFX, inactive ones included. All are written together, and
    /// the first is read as the current value.
    /// </summary>
    private ParticleSystem[] windFXs;
    /// <summary>
    /// Captured in Start and restored by SetFXAlpha whenever alpha is not zero.
    /// </summary>
    private Vector3 initalScale;
    private bool isClose;
    private Coroutine runCoroutine;

    private void Awake()
    {
        EventDispatcher.Instance.AddListener<UnlockRoomEvent>(OnUnlockRoomEvent);

        StorageItem storageItem = GetComponent<StorageItem>();
        // Ensures the closed flag always has storage to be saved in and loaded from.
        if (storageItem == null) storageItem = gameObject.AddComponent<StorageItem>();
        storageItem.Setup(() =>
        {
            storageItem.Data[$"IsClose"] = isClose;
        }, () =>
        {
            isClose = storageItem.Data[$"IsClose"];
        });

        windFXs = windFX.GetComponentsInChildren<ParticleSystem>(true);
    }

    private void OnDestroy()
    {
        EventDispatcher.Instance.RemoveListener<UnlockRoomEvent>(OnUnlockRoomEvent);
    }

    private IEnumerator Start()
    {
        initalScale = transform.localScale;

        // Clients only record their scale. The server alone starts the loop, through the RPC.
        if (!NetworkServer.active)
        {
            yield break;
        }

        yield return new WaitUntil(() =>
        {
            return JRNetworkManager.Instance.IsClientsReady;
        });

        RpcStart(isClose);
    }

    [ClientRpc]
    private void RpcStart(bool isClose)
    {
        // The loop starts even for a closed fan; deactivating the object right after stops it
        // again.
        runCoroutine = StartCoroutine(RunCoroutine());
        if(isClose)
        {
            gameObject.SetActive(false);
        }
    }

    private IEnumerator RunCoroutine()
    {
        windFX.Play();

        // Sound and force start at zero, and the particles tween to zero, so the fan sits idle
        // through the delay.
        warningSound.volume = 0;
        windSound.volume = 0;
        windArea.forceMagnitude = 0;

        // Each tween starts from the value read from the first system and writes its new value to
        // every system.
        DOTween.To(GetFXRate, SetFXRate, 0, switchDuration);
        DOTween.To(GetFXAlpha, SetFXAlpha, 0, switchDuration);

        SetFXLifetime(minLife);

        yield return new WaitForSeconds(delayDuration);

        while(true)
        {
            DOTween.To(GetFXRate, SetFXRate, minRate, switchDuration);
            DOTween.To(GetFXAlpha, SetFXAlpha, minAlpha, switchDuration);

            SetFXLifetime(minLife);

            // One cycle lasts warningDuration + openDuration + restDuration. With warning 1, open
            // 3 and rest 2, that is 6 seconds, and the force reaches maxForce 1 second into the
            // open phase.
            warningSound.DOFade(0.3f, 0.5f);
            yield return new WaitForSeconds(warningDuration);
            warningSound.DOFade(0f, 0.5f);
            windSound.DOFade(0.3f, 0.5f);

            DOTween.To(GetFXRate, SetFXRate, maxRate, switchDuration);
            DOTween.To(GetFXAlpha, SetFXAlpha, maxAlpha, switchDuration);
            // The force on the area effector tweens from its current value to maxForce.
            DOTween.To(() => windArea.forceMagnitude, x => windArea.forceMagnitude = x, maxForce, switchDuration);

            SetFXLifetime(maxLife);


            yield return new WaitForSeconds(openDuration);
            // Starts the fade-out at the beginning of the rest period.
            ToClose();
            yield return new WaitForSeconds(restDuration);
        }
    }

    private void ToClose()
    {
        warningSound.DOFade(0f, 0.5f);
        windSound.DOFade(0f, 0.5f);
        DOTween.To(GetFXRate, SetFXRate, 0, switchDuration);
        DOTween.To(GetFXAlpha, SetFXAlpha, 0, switchDuration);
        DOTween.To(() => windArea.forceMagnitude, x => windArea.forceMagnitude = x, 0, switchDuration);
    }

    private float GetFXRate()
    {
        // Reading only the first system is enough, since SetFXRate writes the same value to each.
        return windFXs[0].velocityOverLifetime.y.constant;
    }

    private void SetFXRate(float rate)
    {
        foreach (var windFX in windFXs)
        {
            var vel = windFX.velocityOverLifetime;
            // The module is a handle to the live system, so setting y applies without assigning
            // the module back.
            vel.y = rate;
        }
    }

    private float GetFXAlpha()
    {
        return windFXs[0].main.startColor.colorMin.a;
    }

    private void SetFXAlpha(float alpha)
    {
        foreach (var windFX in windFXs)
        {
            var main = windFX.main;
            var color = main.startColor;
            var c = color.colorMin;
            c.a = alpha;
            color.colorMin = c;

            c = color.colorMax;
            c.a = alpha;
            color.colorMax = c;

            // startColor comes back as a copy, so it must be assigned back for the change to
            // apply.
            main.startColor = color;
        }

        // Every fade to zero ends at exactly 0, which shrinks the object to 0.01 scale. Any other
        // alpha restores the scale captured in Start.
        transform.localScale = alpha == 0 ? Vector3.one * 0.01f : initalScale;
    }

    private void SetFXLifetime(Vector2 value)
    {
        foreach (var windFX in windFXs)
        {
            var main = windFX.main;
            var lifetime = main.startLifetime;
            lifetime.constantMin = value.x;
            lifetime.constantMax = value.y;
            // The lifetime curve is also a copy and has to be assigned back.
            main.startLifetime = lifetime;
        }
    }

    private void OnUnlockRoomEvent(UnlockRoomEvent e)
    {
        if (!NetworkServer.active)
        {
            return;
        }

        // Set on the server, so a later save records the fan as closed.
        isClose = true;

        RpcClose();
    }

    [ClientRpc]
    private void RpcClose()
    {
        // Stops the stored loop so it cannot reopen, then fades sound, particles and force to
        // zero.
        StopCoroutine(runCoroutine);
        ToClose();
    }
}
