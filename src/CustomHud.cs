/*
 * Lets HUD controls be dragged and persists their anchored positions in NorbeVexPlayerPrefs, under
 * keys formed from CustomHudX or CustomHudY plus the HudKey name, e.g. CustomHudXMove. OnEnable
 * loads each position, falling back to the default table. OnDisable saves the current positions,
 * and Reset writes and applies the defaults. Awake hooks each item's drag events so areaTip shows
 * that item's allowed area during a drag.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class CustomHud : MonoBehaviour
{
    /// <summary>
    /// Default anchored positions; every HudKey used by an item needs an entry, or the lookups in
    /// Reset and OnEnable throw KeyNotFoundException.
    /// </summary>
    public static readonly Dictionary<HudKey, Vector2> HudPosData = new Dictionary<HudKey, Vector2>()
    {
        {HudKey.Move, new Vector2(452f, 323f)},
        {HudKey.Attack, new Vector2(-361f, 285f)},
        {HudKey.Skill, new Vector2(-203f, 650f)},
        {HudKey.Dodge, new Vector2(-671f, 621f)},
        {HudKey.Weapon, new Vector2(-680f, 147f)},
    };

    public static readonly string CustomSavaKeyX = "CustomHudX";
    public static readonly string CustomSavaKeyY = "CustomHudY";

    public List<CustomHudSet> items;
    public RectTransform areaTip;
    public Button resetButton;
    
    private CanvasScaler canvasScaler;
    private void Awake()
    {
        canvasScaler = GetComponent<CanvasScaler>();
        foreach (var item in items)
        {
            item.OnBeginDragEvent += () =>
            {
                areaTip.gameObject.SetActive(true);
                // area holds normalized min x, min y, max x, max y, so it maps straight onto the
                // tip's anchors, e.g. (0, 0, 0.5, 0.5) covers the lower-left quarter.
                areaTip.anchorMin = new Vector2(item.area.x, item.area.y);
                areaTip.anchorMax = new Vector2(item.area.z, item.area.w);
            };
            item.OnEndDragEvent += () => { areaTip.gameObject.SetActive(false); };
        }
    }

    public void Reset()
    {
        foreach (var item in items)
        {
            var pos = HudPosData[item.key];
            NorbeVexPlayerPrefs.SetFloat(CustomSavaKeyX + item.key, pos.x);
            NorbeVexPlayerPrefs.SetFloat(CustomSavaKeyY + item.key, pos.y);
            item.GetComponent<RectTransform>().anchoredPosition = pos;
        }
    }

    private void OnEnable()
    {
        foreach (var item in items)
        {
            var offsetX = NorbeVexPlayerPrefs.GetFloat(CustomSavaKeyX + item.key, HudPosData[item.key].x);
            var offsetY = NorbeVexPlayerPrefs.GetFloat(CustomSavaKeyY + item.key, HudPosData[item.key].y);
            item.GetComponent<RectTransform>().anchoredPosition = new Vector2(offsetX, offsetY);
        }
    }

    void LateUpdate()
    {
        // The reference height scales with the layout factor, e.g. a factor of 1.25 gives 2048 by
        // 1920.
        canvasScaler.referenceResolution = new Vector2(2048f, 1536f * GUIListLayoutScale.GetLayoutScale());
    }


    private void OnDisable()
    {
        foreach (var item in items)
        {
            var anchoredPos = item.GetComponent<RectTransform>().anchoredPosition;
            NorbeVexPlayerPrefs.SetFloat(CustomSavaKeyX + item.key, anchoredPos.x);
            NorbeVexPlayerPrefs.SetFloat(CustomSavaKeyY + item.key, anchoredPos.y);
        }
    }
}
