/*
 * Picks one of four room variants by weighted random choice, keeps the pick through StorageItem,
 * and has the server tell clients which variant to activate. addRates is static and shared by
 * every instance, so each pick shifts the odds for later rooms.
 */
using Mirror;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

public class UnknownRoom : NetworkBehaviour
{
    public GameObject[] rooms = null;

    /// <summary>
    /// Base weight for each of the four variants.
    /// </summary>
    float[] rates = new float[4] { 2, 1, 4, 3 };
    static float[] addRates = new float[4];

    int index = -1;

    private void Awake()
    {
        var source = GetComponent<StorageItem>();
        if (source == null) source = gameObject.AddComponent<StorageItem>();
        source.Setup(() =>
         {
             source.SetData("Index", index);
         }, () =>
         {
             // A missing Index entry is read as -1, meaning no saved pick.
             index = source.GetData("Index") != null ? source.GetData("Index").AsInt : -1;
         });

        if (index == -1)
        {
            // Weights are clamped at zero, so heavy past picks cannot make a weight negative.
            float[] values = new float[4]
            {
                Mathf.Max(0,rates[0] + addRates[0]),
                Mathf.Max(0,rates[1] + addRates[1]),
                Mathf.Max(0,rates[2] + addRates[2]),
                Mathf.Max(0,rates[3] + addRates[3])
            };
            index = GlobalFunction.Choose(values);
            // The chosen weight drops by 1 and all weights then rise by 0.25, a net -0.75 for it
            // and +0.25 for the others; picking 2 first gives next weights 2.25, 1.25, 3.25, 3.25.
            addRates[index]--;
            for (int i = 0; i < addRates.Length; i++)
            {
                addRates[i] += 0.25f;
            }
        }

    }

    private IEnumerator Start()
    {
        if (NetworkServer.active == false) yield break;

        yield return new WaitUntil(() => JRNetworkManager.Instance.IsClientsReady);

        RpcInit(index);
    }

    [ClientRpc]
    void RpcInit(int index)
    {
        // Each room is switched on and then off, and only rooms[index] is left active.
        for (int i = 0; i < rooms.Length; i++)
        {
            rooms[i].SetActive(true);
        }

        for (int i = 0; i < rooms.Length; i++)
        {
            rooms[i].SetActive(false);
        }

        rooms[index].SetActive(true);
    }
}
