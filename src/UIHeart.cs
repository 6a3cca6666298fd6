/*
 * Draws a row of heart icons for health and shields. Init must run first: it creates 15 hearts
 * under this transform, and SetHp and SetShield only toggle them. Each heart's first child marks a
 * filled health point and its second child a shield. SetHp also sets currentMax, which SetShield
 * reuses so that shields never show on hidden hearts.
 */
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

public class UIHeart : MonoBehaviour { 
    public GameObject heartPrefab;
    private List<GameObject> heartGOs;
    private int currentMax;

    public void Init()
    {
        heartGOs = new List<GameObject> ();
        for (int i = 0; i < 15; ++i) {
            heartGOs.Add(Instantiate(heartPrefab, transform));
        }
    }

    /// <summary>
    /// Hearts below max are shown, and their first child is on for indices below current. For
    /// example, SetHp(3, 5) shows hearts 0–4 and fills 0–2. The visibility pass only runs when max
    /// differs from the stored value.
    /// </summary>
    public void SetHp(int current, int max)
    {
        if(max > heartGOs.Count)
        {
            if (gameObject.activeInHierarchy)
            {
                Debug.LogError("上限过大");
            }
        }
        if (currentMax != max)
        {
            currentMax = max;
            for (int i = 0; i < heartGOs.Count; ++i)
            {
                if (i < currentMax)
                {
                    heartGOs[i].gameObject.SetActive(true);
                }
                else
                {
                    heartGOs[i].gameObject.SetActive(false);
                }
            }
        }
        // Also stopping at heartGOs.Count keeps an oversized max from indexing past the 15 created
        // hearts.
        for (int i = 0; i < currentMax && i < heartGOs.Count; ++i)
        {
            if (i < current)
            {
                heartGOs[i].transform.GetChild(0).gameObject.SetActive(true);
            }
            else
            {
                heartGOs[i].transform.GetChild(0).gameObject.SetActive(false);
            }
        }

        // Turning the object off and on runs OnDisable and OnEnable again on this object and its
        // children.
        if (gameObject.activeSelf)
        {
            gameObject.SetActive(false);
            gameObject.SetActive(true);
        }
    }

    public void SetShield(int current)
    {
        for (int i = 0; i < currentMax && i < heartGOs.Count; ++i)
        {
            if (i < current)
            {
                heartGOs[i].transform.GetChild(1).gameObject.SetActive(true);
            }
            else
            {
                heartGOs[i].transform.GetChild(1).gameObject.SetActive(false);
            }
        }
    }
}
