/*
 * Sets the static IsEnable flag when a host answers an HTTP request on the configured port with a
 * body equal to TEST_KEY. ConnectTargetServer starts one request coroutine per table entry, all
 * running at once. ConnectedServer probes one address, and only if the string parses as an IP.
 * Code here only ever sets the flag to true.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Net;
using UnityEngine;
using UnityEngine.Networking;

public class SCTest : MonoBehaviour
{
    public static bool IsEnable;

    private string[] ipTable = {"172.26.164.240", "172.27.78.225", "192.168.50.125"};
    private string port = "2333";
    private string TEST_KEY = "fp";

    /// <summary>
    /// Holds whichever SCTest ran Awake most recently.
    /// </summary>
    private static SCTest instance;

    private void Awake()
    {
        instance = this;
    }

    public static SCTest SharedInstance()
    {
        return instance;
    }

    public void ConnectTargetServer()
    {
        for (int i = 0; i < ipTable.Length; i++)
        {
            string address = String.Format("http://{0}:{1}",ipTable[i], port);
            StartCoroutine(SetupTest(address));
        }
    }

    public void ConnectedServer (string ip) {

        IPAddress ip1;

        if (System.Net.IPAddress.TryParse(ip, out ip1))
        {
            string address = String.Format("http://{0}:{1}",ip, port);
            StartCoroutine(SetupTest(address));
        }
    }

    private IEnumerator SetupTest(string url)
    {
        using (WWW www = new WWW(url))
        {
            yield return www;

            // A failed request or any other body leaves IsEnable unchanged.
            if (string.IsNullOrEmpty(www.error) && www.text == TEST_KEY)
            {
                IsEnable = true;
            }
        }
    }
}
