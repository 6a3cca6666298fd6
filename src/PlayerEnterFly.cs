/*
 * Server-side entry sequence that drops every player into the room from above. Each creature is
 * revived if dead, then lifted, flipped and put on a top render layer on all clients. It is then
 * tweened to a point around this object, with staggered starts, and left lying in a death pose.
 * The server tweens its own objects, while RpcFly repeats the move on clients that are not also
 * the server. A shared isFinisheds array lets the coroutine wait for every landing, pause two
 * seconds and then stand everyone back up.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Cinemachine;
using DG.Tweening;
using Mirror;
using NorbeVex;
using UnityEngine;

public class PlayerEnterFly : PlayerEnterBase
{
    /// <summary>
    /// 搭配透明遮罩
    /// </summary>
    public CinemachineVirtualCamera virtualCamera;

    /// <summary>
    /// Seconds each drop tween lasts; the server tween and RpcFly share it.
    /// </summary>
    public float dropDuration = 1f;
    /// <summary>
    /// Radius of the random landing ring around this object; it also scales the spread used for two
    /// players.
    /// </summary>
    public float offset = 1f;
    public override IEnumerator GuidePlayerCoroutine(RoomExit exit)
    {
        virtualCamera.enabled = true;
        List<SCPlayer> players = GameManager.GetManager<LogicManager>().GetPlayers();
        // One flag per player, set by that player's tween callback; indices match the players
        // list.
        bool[] isFinisheds = new bool[players.Count];
        for (var index = 0; index < players.Count; index++)
        {
            var player = players[index];
            PlayerObject creature = player.creature;
            if (!creature.isAlive) {
                creature.Revive();
            }
            // 过镜头
            RpcFlyBefore(creature.gameObject);

            creature.SetTrail(false);
            creature.InTrouble();
            creature.HideCurrentWeapon("PlayerEnterFly");
        }

        Vector3 deathOffset = new Vector3(-0.7f, -0.6f, 0f);
        for (int i = 0; i < players.Count; i++)
        {
            PlayerObject creature = players[i].creature;
            creature.CommandAim(Vector2.right, true);

            // A random angle from 0 to 359 degrees on a ring of radius offset. With offset 1 and
            // two players, player 0 is pushed 2 units left, so its x lands between -3 and -1
            // relative to this object.
            Vector3 endPos = transform.position + Quaternion.Euler(0f, 0f, UnityEngine.Random.Range(0, 360)) * Vector3.right * offset;
            if (players.Count == 2) {
                endPos += (i == 0 ? Vector3.left : Vector3.right) * offset * 2;
            }
            RpcFly(creature.gameObject, endPos, deathOffset);
            SFXManager.SharedInstance.PlayGlobalSound("PlayerDrop");
            // This copies i so each callback sets its own flag rather than the loop variable's
            // final value.
            int index = i;
            creature.transform.DOMove(endPos, dropDuration).SetEase(Ease.Linear).OnComplete(() =>
            {
                creature.GetComponent<BatchQueueY>().SetRendererLayer("Default");
                creature.SetTrail(true);

                if (creature.GetComponent<PlayerOutMapCheck>() != null) {
                    creature.GetComponent<PlayerOutMapCheck>().enabled = true;
                }

                isFinisheds[index] = true;
                var smoke = PoolManager.SharedInstance.GetEntity(GlobalConstant.KeyFXSmokeHitGround);
                smoke.transform.position = endPos;
                // This undoes the (1,-1,1) flip from RpcFlyBefore. The creature is then shifted by
                // deathOffset rotated to its facing so the death pose sits right.
                creature.transform.localScale = Vector3.one;
                creature.transform.position += creature.transform.rotation * deathOffset;
                creature.OutTrouble();
                creature.PlayAnimation(0, "death", true);
            });
            // Staggers the next drop by 0.3 to 0.4 seconds while earlier tweens keep running.
            yield return new WaitForSeconds(UnityEngine.Random.Range(0.3f, 0.4f));
        }

        yield return new WaitUntil(() =>
        {
            foreach (bool isFinished in isFinisheds)
            {
                if (!isFinished) {
                    return false;
                }
            }

            return true;
        });
        yield return new WaitForSeconds(2f);
        for (var index = 0; index < players.Count; index++)
        {
            var item = players[index];
            PlayerObject creature = item.creature;
            // 显示回来
            deathOffset.y = 0;
            RpcFlyAfter(creature.gameObject, deathOffset);
            creature.transform.position -= creature.transform.rotation * deathOffset;
            creature.Idle();
            creature.ShowCurrentWeapon("PlayerEnterFly");
        }

        virtualCamera.enabled = false;
    }

    [ClientRpc]
    void RpcFlyBefore(GameObject playerGo)
    {
        // Clients switch the camera on here; the server switched its own on at the start of the
        // coroutine.
        virtualCamera.enabled = true;
        if (playerGo == null) {
            return;
        }

        CreatureObject player = playerGo.GetComponent<CreatureObject>();
        // The Top layer keeps the falling player drawn above the scene until landing restores
        // Default. The out-of-map check is off while the player sits 20 units above the room.
        player.GetComponent<BatchQueueY>().SetRendererLayer("Top");
        if (player.GetComponent<PlayerOutMapCheck>() != null) {
            player.GetComponent<PlayerOutMapCheck>().enabled = false;
        }
        // 过镜头
        player.transform.position = transform.position + Vector3.up * 20;
        // A Y scale of -1 flips the creature during the fall; landing resets the scale to one.
        player.transform.localScale = new Vector3(1, -1, 1);
    }

    [ClientRpc]
    void RpcFly(GameObject playerGo, Vector3 endPos, Vector3 deathOffset)
    {
        // The server already moves the creature with its own tween, so only clients that are not
        // the server animate it here.
        if (NetworkServer.active) {
            return;
        }

        if (playerGo == null) {
            return;
        }

        CreatureObject creature = playerGo.GetComponent<CreatureObject>();
        SFXManager.SharedInstance.PlayGlobalSound("PlayerDrop");
        creature.transform.DOMove(endPos, dropDuration).SetEase(Ease.Linear).OnComplete(() =>
        {
            creature.GetComponent<BatchQueueY>().SetRendererLayer("Default");

            if (creature.GetComponent<PlayerOutMapCheck>() != null) {
                creature.GetComponent<PlayerOutMapCheck>().enabled = true;
            }

            var smoke = PoolManager.SharedInstance.GetEntity(GlobalConstant.KeyFXSmokeHitGround);
            smoke.transform.position = endPos;
            creature.transform.localScale = Vector3.one;
            creature.transform.position += creature.transform.rotation * deathOffset;
        });
    }

    [ClientRpc]
    void RpcFlyAfter(GameObject playerGo, Vector3 deathOffset)
    {
        if (NetworkServer.active) {
            return;
        }

        // Only clients that are not the server turn the camera off here; the server does so at the
        // end of the coroutine.
        virtualCamera.enabled = false;
        if (playerGo == null) {
            return;
        }

        playerGo.transform.position -= playerGo.transform.rotation * deathOffset;
    }
}
