/*
 * Draws one room node on the level map and reports pointer down, enter and exit through its own
 * events. Init stores the node and whether loot tips are wanted, then calls UpdateInfo. UpdateInfo
 * picks the frame and the room-type icon, then UpdateTip fills the tip images from the loot
 * manager's tip types. UpdateInfo can be called again later with a new flag for ingFrame.
 */
using System;
using System.Collections.Generic;
using NorbeVex;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class UIMapRoomItem : MonoBehaviour, IPointerDownHandler, IPointerEnterHandler, IPointerExitHandler
{
    public GameObject ingFrame;
    public GameObject noPassFrame;
    public GameObject passedFrame;
    public GameObject[] typeGos;
    public Image[] tipImages;
    public TipSetting[] tipSettings;
    
    public RoomNode node;
    private bool hasTip;
    
    public event Action OnMouseDown;
    public event Action OnMouseEnter;
    public event Action OnMouseExit;
    
    public void Init(RoomNode node, bool hasTip = false)
    {
        this.node = node;
        this.hasTip = hasTip;
        // Passes true only for the node at Vector3Int.zero, so that node shows ingFrame on the
        // first draw.
        UpdateInfo(node.pos == Vector3Int.zero);
    }
    
    public void OnPointerDown(PointerEventData eventData)
    {
        OnMouseDown?.Invoke();
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        OnMouseEnter?.Invoke();
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        OnMouseExit?.Invoke();
    }

    public void UpdateInfo(bool isIng)
    {
        gameObject.SetActive(node.HadExplored || LevelMap.HadExplored);
        ingFrame.SetActive(false);
        passedFrame.SetActive(false);
        noPassFrame.SetActive(false);
        
        // ingFrame takes priority over the loaded state; otherwise the frame shows whether the
        // node has been loaded.
        if (isIng)
        {
            ingFrame.SetActive(true);
        }
        else if (node.HadLoad)
        {
            passedFrame.SetActive(true);
        }
        else
        {
            noPassFrame.SetActive(true);
        }
        
        // icon
        foreach (GameObject g in typeGos) g.SetActive(false);
        
        // Indices into typeGos are fixed per category, so its inspector order matters and it needs
        // at least ten entries. Both monument kinds share index 5, and categories without a case
        // leave every icon off.
        switch (node.type)
        {
            case RoomCategory.Elite:
                typeGos[0].SetActive(true);
                break;
            case RoomCategory.Boss:
                typeGos[1].SetActive(true);
                break;
            case RoomCategory.Chest:
                typeGos[2].SetActive(true);
                break;
            case RoomCategory.NPC:
                typeGos[6].SetActive(true);
                break;
            case RoomCategory.Shop:
                typeGos[3].SetActive(true);
                break;
            case RoomCategory.Rest:
                typeGos[4].SetActive(true);
                break;
            case RoomCategory.MonumentShop:
                typeGos[5].SetActive(true);
                break;
            case RoomCategory.MonumentTime:
                typeGos[5].SetActive(true);
                break;
            case RoomCategory.Pet:
                typeGos[9].SetActive(true);
                break;
            case RoomCategory.Unknown:
                typeGos[7].SetActive(true);
                break;
            case RoomCategory.Train:
                typeGos[8].SetActive(true);
                break;
        }
        
        UpdateTip();
    }

    public void UpdateTip()
    {
        // Slot i shows the i-th tip type. Slots beyond the list are hidden, and all slots are
        // hidden when hasTip is false. For example, three images and two types show slots 0 and 1
        // and hide slot 2.
        List<LootTipType> types = GameManager.GetManager<LootManager>().GetLootTipTypes(node);
        for (var i = 0; i < tipImages.Length; i++)
        {
            if (i < types.Count && hasTip)
            {
                // Stays null when no TipSetting matches the type, so the image is still shown but
                // without a sprite.
                Sprite sprite = null;

                foreach (TipSetting t in tipSettings)
                {
                    if (t.type == types[i])
                    {
                        sprite = t.sprite;
                        break;
                    }
                }
                
                tipImages[i].sprite = sprite;
                tipImages[i].SetNativeSize();
                tipImages[i].gameObject.SetActive(true);
            }
            else
            {
                tipImages[i].gameObject.SetActive(false);
            }
        }
    }
}

/// <summary>
/// Inspector pair mapping a loot tip type to the sprite UpdateTip shows for it.
/// </summary>
[Serializable]
public class TipSetting
{
    public LootTipType type;
    public Sprite sprite;
}
