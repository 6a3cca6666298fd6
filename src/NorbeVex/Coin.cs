/*
 * Collectible coin that, once dropped, flies toward the nearest of its registered player targets
 * and is credited to that player on contact. Drop or DropByPlayer places it and picks a heading,
 * then a coroutine blocks attraction for one second. SnapToTarget adds players, and FixedUpdate
 * pulls the coin toward the closest one. On pickup it credits the player, plays the loot sound
 * locally and on clients through RpcGet, deactivates and unspawns.
 */
using Mirror;
using SimpleJSON;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace NorbeVex
{
    public class Coin : DropObject
    {
        public int value = 1;
        /// <summary>
        /// Registry of coins currently enabled; filled in OnEnable and emptied in OnDisable.
        /// </summary>
        public static List<Coin> CoinList = new List<Coin>();
        public AudioClip lootSound;

        /// <summary>
        /// Added to magnetSpeed every fixed step until magnetSpeedMax: 0.04, 0.08, … reaching the
        /// 0.3 cap on the eighth step.
        /// </summary>
        private float magnetAccel = 0.04f;
        private float magnetSpeed;
        private float magnetSpeedMax = 0.3f;
        /// <summary>
        /// Players that may attract this coin; recreated on each enable, so targets from an earlier
        /// life are dropped.
        /// </summary>
        private List<PlayerObject> targetList;

        private Renderer render;
        private bool isDropByPlayer = false;
        public bool isEnableSnap = true;

        protected override void Awake()
        {
            base.Awake();

            render = GetComponent<Renderer>();
        }

        void OnEnable()
        {
            CoinList.Add(this);
            targetList = new List<PlayerObject>();

            render.enabled = true;

            // The server sets the layer through an RPC; elsewhere the sorting layer is set
            // locally.
            if (isServer)
            {
                RpcSetLayer("FX");
            }
            else
            {
                render.sortingLayerName = "FX";
            }
        }

        void OnDisable()
        {
            CoinList.Remove(this);
        }

        public void Drop(Vector3 pos, Vector3? direction = null)
        {
            isEnableSnap = true;
            isDropByPlayer = false;
            magnetSpeed = 0;

            transform.position = pos;

            float randomZ = Random.Range(0f, 360f);
            if (direction != null)
            {
                SetDirection(direction.Value);
            }
            else
            {
                var dir = Quaternion.Euler(0, 0, randomZ) * Vector3.right;
                SetDirection(dir);
            }

            // Blocks magnet movement for one second so the coin first travels along its drop
            // direction.
            StartCoroutine(EnableSnap());
        }

        public void DropByPlayer(Vector3 pos)
        {
            Drop(pos);

            isDropByPlayer = true;
            speed = Random.Range(0.05f, 0.10f);

            StartCoroutine(EnableSnap());
        }

        IEnumerator EnableSnap()
        {
            isEnableSnap = false;
            yield return new WaitForSeconds(1f);
            isEnableSnap = true;
        }

        public void SnapToTarget(PlayerObject target)
        {
            if (!targetList.Contains(target))
            {
                targetList.Add(target);
            }
        }

        protected override void FixedUpdate()
        {
            base.FixedUpdate();

            if (onlyServer && !NetworkServer.active) return;

            if (!isEnableSnap || targetList.Count == 0)
            {
                return;
            }

            magnetSpeed += magnetAccel;
            magnetSpeed = Mathf.Min(magnetSpeed, magnetSpeedMax);

            float minDistance = 999;
            // Defaults to 0 so some target is chosen even if every distance is 999 or more.
            int minIndex = 0;
            // Walks backward so RemoveAt skips nothing; when a null below the current best is
            // removed, minIndex shifts down, e.g. [A, null, B] with B nearest still points at B
            // after index 1 goes.
            for (int i = targetList.Count - 1; i >= 0; i--)
            {
                if (targetList[i] == null)
                {
                    targetList.RemoveAt(i);
                    if (minIndex > i) minIndex--;
                    if (targetList.Count == 0)
                    {
                        return;
                    }
                    else
                    {
                        continue;
                    }
                }

                var dis = (targetList[i].transform.position - transform.position).magnitude;
                if (dis < minDistance)
                {
                    minDistance = dis;
                    minIndex = i;
                }
            }

            Vector3 targetDir = (targetList[minIndex].transform.position - transform.position).normalized * magnetSpeed;
            transform.position += targetDir;

            if (Vector3.Distance(targetList[minIndex].transform.position, transform.position) < 0.3f)
            {
                targetList[minIndex].LootCoin(value, isDropByPlayer);
                RpcGet();
                SFXManager.SharedInstance.PlaySound2D(lootSound);
                gameObject.SetActive(false);

                NetworkServer.UnSpawn(gameObject);
            }
        }

        [ClientRpc]
        void RpcGet()
        {
            SFXManager.SharedInstance.PlaySound2D(lootSound);
        }
    }
}
