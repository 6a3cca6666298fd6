/*
 * Collectible boss core that is pulled toward the nearest player in range and collected on
 * contact. Awake adds a 2-unit trigger circle, and its enter and exit callbacks keep targetList of
 * overlapping players. Each FixedUpdate picks the closest listed player and accelerates toward it
 * while within magnetRange. Within 0.1 units it credits one core, plays the loot sound locally and
 * on other clients via RpcGet, then deactivates and unspawns itself.
 */
using DG.Tweening;
using Mirror;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class BossCore : DropObject
{
    public AudioClip lootSound;

    private float magnetRange = 2.5f;
    private float magnetAccel = 0.04f;
    private float magnetSpeedMax = 0.2f;
    private float magnetSpeed;
    private bool isEnableSnap = true;

    private Renderer render;

    private List<PlayerObject> targetList;

    protected override void Awake()
    {
        base.Awake();
        // The trigger collider is created at runtime on the Trigger layer so the trigger callbacks
        // can track nearby players.
        var collider2d = this.gameObject.AddComponent<CircleCollider2D>();
        collider2d.isTrigger = true;
        collider2d.radius = 2f;
        this.gameObject.layer = LayerMask.NameToLayer("Trigger");

        render = GetComponent<Renderer>();
    }

    private void OnEnable()
    {
        // Rebuilt on every enable so a reused core forgets players from its previous life.
        targetList = new List<PlayerObject>();
        render.enabled = true;
        // The server pushes the FX sorting layer to clients by RPC, while a pure client sets it
        // directly.
        if (isServer)
        {
            RpcSetLayer("FX");
        }
        else
        {
            render.sortingLayerName = "FX";
        }
    }

    public void Drop(Vector3 pos, Vector3? direction = null)
    {
        // Snap and speed are reset so each drop starts from rest.
        isEnableSnap = true;

        magnetSpeed = 0;
        transform.position = pos;

        // Without an explicit direction, a random angle rotates the right vector around Z.
        float angle = UnityEngine.Random.Range(0f, 360f);
        if (direction != null)
        {
            SetDirection(direction.Value);
        }
        else
        {
            Vector3 Direction = Quaternion.Euler(0, 0, angle) * Vector3.right;
            SetDirection(Direction);
        }
    }

    protected override void FixedUpdate()
    {
        base.FixedUpdate();

        // With onlyServer set, clients skip the magnet and collection logic.
        if (onlyServer && !NetworkServer.active) return;

        if (!isEnableSnap)
            return;

        PlayerObject target = GetNearestPlayer();
        if (target != null && Vector3.Distance(target.transform.position, this.transform.position) < magnetRange)
        {
            // Speed grows by 0.04 per fixed step and caps at 0.2, so the cap is reached after 5
            // steps in range.
            magnetSpeed += magnetAccel;
            magnetSpeed = Mathf.Min(magnetSpeed, magnetSpeedMax);
            Vector3 velocity = (target.transform.position - transform.position).normalized * magnetSpeed;
            transform.position = transform.position + velocity;
            // Movement per step is at most 0.2 units, so the core cannot skip far past the 0.1
            // threshold.
            if (Vector3.Distance(target.transform.position, this.transform.position) < 0.1f)
            {
                target.LootCore(1);
                SFXManager.SharedInstance.PlaySound2D(lootSound);
                RpcGet();

                this.gameObject.SetActive(false);
                NetworkServer.UnSpawn(this.gameObject);
            }
        }
    }

    [ClientRpc]
    private void RpcGet()
    {
        if (NetworkServer.active) return;

        SFXManager.SharedInstance.PlaySound2D(lootSound);
    }

    /// <summary>
    /// Suspends magnet pull for one second, then restores it.
    /// </summary>
    IEnumerator EnableSnap()
    {
        isEnableSnap = false;
        yield return new WaitForSeconds(1f);
        isEnableSnap = true;
    }

    private void OnTriggerEnter2D(Collider2D collision)
    {
        PlayerObject target = collision.GetComponent<PlayerObject>();
        if (target != null && !targetList.Contains(target))
        {
            targetList.Add(target);
        }
    }

    private void OnTriggerExit2D(Collider2D collision)
    {
        PlayerObject target = collision.GetComponent<PlayerObject>();
        if (target != null)
        {
            targetList.Remove(target);
        }
    }

    private PlayerObject GetNearestPlayer()
    {
        // Returns null when no player is listed; on equal distances the earlier-listed player
        // wins.
        float minDis = 999999;
        PlayerObject findPlayer = null;
        for (int i = 0; i < targetList.Count; i++)
        {
            float dis = Vector3.Distance(targetList[i].transform.position, transform.position);
            if (dis < minDis)
            {
                minDis = dis;
                findPlayer = targetList[i];
            }
        }
        return findPlayer;
    }
}
