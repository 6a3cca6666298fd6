/*
 * Lists the active hard modes as icons, refreshing on enable. Image objects are pooled: the pool
 * grows to the mode count, surplus images are hidden, and each used image loads Textures/HardMode/
 * plus the mode's describeTerm, is sized natively and is hidden when no sprite is found.
 */
using System.Collections.Generic;
using NorbeVex;
using UnityEngine;
using UnityEngine.UI;

public class UIHardModeInfo : MonoBehaviour
{
    public GameObject modeItemPrefab;

    List<Image> images = new List<Image>();
    private void OnEnable()
    {

        UpdateInfo();
    }

    public void UpdateInfo()
    {

        var modes = GameManager.GetManager<LogicManager>().GetHardModes();

        while (images.Count < modes.Count)
        {
            var go = Instantiate(modeItemPrefab, transform);
            images.Add(go.GetComponent<Image>());
        }

        for (int i = images.Count - 1; i >= modes.Count; i--)
        {
            images[i].gameObject.SetActive(false);
        }

        for (int i = 0; i < modes.Count; i++)
        {
            images[i].sprite = Resources.Load<Sprite>("Textures/HardMode/" + modes[i].describeTerm);

            images[i].SetNativeSize();
            images[i].gameObject.SetActive(images[i].sprite != null);
        }

    }
}
