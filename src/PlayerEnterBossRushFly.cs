/*
 * Extends the fly-in entry with a one-time boss rush introduction and, on the server, sets each
 * player's coins once clients are ready.
 */
using System.Collections;
using Cinemachine;
using Mirror;
using NorbeVex;
using UnityEngine;

public class PlayerEnterBossRushFly : PlayerEnterFly
{
    public NPCBossRushMan npc;
    public CinemachineVirtualCamera bossRushManCmr;

    public override IEnumerator GuidePlayerCoroutine(RoomExit exit)
    {
        yield return StartCoroutine(base.GuidePlayerCoroutine(exit));
        // The flag is stored before the scene plays, so it runs once per saved preferences. The
        // NPC camera is switched on every client for the two lines and then switched off.
        if (!NorbeVexPlayerPrefs.GetBool("BOSSRUSH_FIRST"))
        {
            NorbeVexPlayerPrefs.SetBool("BOSSRUSH_FIRST", true);
            RpcCameraActive(true);
            npc.Out();
            yield return new WaitForSeconds(1f);
            npc.SayFirst();
            yield return new WaitForSeconds(2f);
            npc.SaySecond();
            yield return new WaitForSeconds(2f);
            npc.TryHideBubble();
            npc.Reset();
            RpcCameraActive(false);
        }
    }

    [ClientRpc]
    void RpcCameraActive(bool active)
    {
        bossRushManCmr.enabled = active;
    }

    /// <summary>
    /// Only on the server: after clients are ready, every player's coin count is set to 4000.
    /// </summary>
    IEnumerator Start()
    {
        if (!NetworkServer.active)
        {
            yield break;
        }
        yield return new WaitUntil(() => JRNetworkManager.Instance.IsClientsReady);
        var playerList = GameManager.GetManager<LogicManager>().GetPlayers();
        foreach (var it in playerList)
        {
            it.creature.Coin = 4000;
        }
    }
}
