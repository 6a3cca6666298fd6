/*
 * Keeps a row of pooled Image icons matched to a list of IDs and sets each icon's sprite from the
 * SpriteRenderer of the prefab that DataManager returns for that ID. It then scales the row so
 * that it stays within maxWidth.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using NorbeVex;
using DG.Tweening;

public class UIMonumentBuffList : MonoBehaviour
{
    public GameObject buffItemPrefab;

    public float maxWidth = 600.0f;



    private List<Image> items = new List<Image>();

    public void UpdateMonumentBuffList(List<int> idList)
    {
        while (items.Count < idList.Count)
        {
            GameObject item = PoolManager.SharedInstance.TakeOutEntity(buffItemPrefab, 1, false);
            item.transform.SetParent(this.transform);
            item.transform.localScale = Vector3.one;
            items.Add(item.GetComponent<Image>());
        }
        // Extra icons are returned from the front of the list. The loop below reassigns every
        // remaining icon by index, so it doesn't matter which ones leave.
        while (items.Count > idList.Count)
        {
            PoolManager.SharedInstance.PutBackEntity(items[0].gameObject);
            items.Remove(items[0]);
        }
        var dataManager = GameManager.GetManager<DataManager>();
        for (int i = 0; i < idList.Count; i++)
        {
            GameObject obj = dataManager.GetPrefabByID(idList[i]);
            // If no prefab is found, that icon keeps whatever sprite it showed before.
            if (obj != null)
            {
                items[i].sprite = obj.GetComponent<SpriteRenderer>().sprite;
            }
        }
        var size = GetComponent<RectTransform>().sizeDelta;
        if (size.x > maxWidth)
        {
            // The base scale is 1.5, shrunk by maxWidth divided by the width. For example, with a
            // width of 900 and maxWidth 600, the scale is 1.5 × 600 / 900 = 1.0.
            this.transform.localScale = Vector3.one * 1.5f * maxWidth / size.x;
        }
        else
        {
            this.transform.localScale = Vector3.one * 1.5f;
        }
    }

    public void Show()
    {
        this.gameObject.SetActive(true);
    }

    public void Hide()
    {
        this.gameObject.SetActive(false);
    }
}
