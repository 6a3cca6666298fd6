/*
 * In-game tab window hosting three child screens, map, pack and info, which are instantiated once
 * from Resources and kept across scene loads. Top items and UINext input choose a screen through
 * SelectIndex, which tracks the current one; vertical, horizontal, submit and cancel input is
 * forwarded to it. While open, the window pauses single-player games, mutes music and effects and
 * disables the camera, and closing undoes all of this. Game events lock the map tab during locked
 * rooms and cutscenes, and a weapon sell event pins the window to the pack screen.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Rewired;
using NorbeVex;

public class UITab : UIBase
{
    public GameObject[] itemGOs;
    public UITabTopItem[] items;
    public Button[] backButtons;
    public AudioClip switchAudio;

    /// <summary>
    /// Index of the last selected screen in uiList: 0 is map, 1 is pack, 2 is info. It starts on
    /// the pack.
    /// </summary>
    int index = 1;
    readonly int UI_COUNT = 3;
    UIMapBig uiMap;
    UIPack uiPack;
    UIInfo uiInfo;
    UITabBase current;
    List<UITabBase> uiList = new List<UITabBase>();
    /// <summary>
    /// Map lock keyed by reason ("LockRoom", "Cutscene"). It is converted to bool wherever it is
    /// tested and cleared entirely on game prepare.
    /// </summary>
    MultiBool isMapLock = new MultiBool();
    /// <summary>
    /// Set by a weapon sell event to stop UINext from leaving the pack screen; reset when the
    /// window closes.
    /// </summary>
    bool isPackSellLock = false;
    Camera mainCamera;

    public override void Init()
    {
        base.Init();
        // Each listener is removed in OnDestroy with the same handler.
        EventDispatcher.Instance.AddListener<GamePrepairEvent>(OnGamePrepair);
        EventDispatcher.Instance.AddListener<LockRoomEvent>(OnLockRoom);
        EventDispatcher.Instance.AddListener<UnlockRoomEvent>(OnUnlockRoom);
        EventDispatcher.Instance.AddListener<CutscenePlayEvent>(OnCutscenePlay);
        EventDispatcher.Instance.AddListener<CutsceneEndEvent>(OnCutsceneEnd);
        EventDispatcher.Instance.AddListener<WeaponIncreaseSetupEvent>(OnWeaponIncreaseSetup);
        EventDispatcher.Instance.AddListener<UITabSelectEvent>(OnUITabSelect);
        
        foreach (var button in backButtons)
        {
            button.onClick.AddListener(() =>
            {
                Close();
            });
        }
        
        GameObject go;

        // Each prefab is deactivated before Instantiate, so the copy starts inactive and stays
        // hidden until SelectIndex activates it. The order in which screens are added fixes the
        // indices used by SelectIndex.
        var mapPrefab = Resources.Load<GameObject>("UI/UIMapBig");
        mapPrefab.SetActive(false);
        go = Instantiate(mapPrefab);
        uiMap = go.GetComponent<UIMapBig>();
        uiList.Add(uiMap);

        var packPrefab = Resources.Load<GameObject>("UI/UIPack");
        packPrefab.SetActive(false);
        go = Instantiate(packPrefab);
        uiPack = go.GetComponent<UIPack>();
        uiList.Add(uiPack);

        var infoPrefab = Resources.Load<GameObject>("UI/UIInfo");
        infoPrefab.SetActive(false);
        go = Instantiate(infoPrefab);
        uiInfo = go.GetComponent<UIInfo>();
        uiList.Add(uiInfo);

        // Each child survives scene loads, is marked as a child, and has its OnClose wired to this
        // window's Close, so closing any screen closes the whole tab window.
        foreach (var ui in uiList)
        {
            DontDestroyOnLoad(ui.gameObject);
            ui.Init();
            ui.IsChild = true;
            ui.OnClose += Close;
        }

        for (int i = 0; i < items.Length; i++)
        {
            // The index is copied on each iteration so that every handler keeps its own item
            // index.
            var temp = i;
            items[temp].Init();
            // Hovering highlights only the hovered item and clears the rest; leaving clears only
            // that item.
            items[temp].OnMouseEnter += () =>
            {
                for (int j = 0; j < items.Length; j++)
                {
                    if (j == temp)
                    {
                        items[j].Highlight();
                    }
                    else
                    {
                        items[j].CancelHighlight();
                    }
                }
            };
            items[temp].OnMouseExit += () =>
            {
                for (int j = 0; j < items.Length; j++)
                {
                    if (j == temp)
                    {
                        items[j].CancelHighlight();
                    }
                }
            };
            // Clicking an item selects its screen. The sound plays even if SelectIndex refuses a
            // locked map.
            items[temp].OnMouseDown += () =>
            {
                SelectIndex(temp);
                SFXManager.SharedInstance.PlayUISound(switchAudio);
            };
        }
    }

    void OnDestroy()
    {
        EventDispatcher.Instance.RemoveListener<GamePrepairEvent>(OnGamePrepair);
        EventDispatcher.Instance.RemoveListener<LockRoomEvent>(OnLockRoom);
        EventDispatcher.Instance.RemoveListener<UnlockRoomEvent>(OnUnlockRoom);
        EventDispatcher.Instance.RemoveListener<CutscenePlayEvent>(OnCutscenePlay);
        EventDispatcher.Instance.RemoveListener<CutsceneEndEvent>(OnCutsceneEnd);
        EventDispatcher.Instance.RemoveListener<WeaponIncreaseSetupEvent>(OnWeaponIncreaseSetup);
        EventDispatcher.Instance.RemoveListener<UITabSelectEvent>(OnUITabSelect);
    }

    protected override void OnEnable()
    {
        base.OnEnable();

        // Pausing and resuming use the key "UITab" and happen only in single-player, matching
        // OnDisable.
        if (JRNetworkManager.Instance.IsSinglePlayer)
        {
            GameManager.GetManager<LogicManager>().PauseGame("UITab");
        } 
        
        // Shows the lock icon on the map header according to the current lock state.
        items[0].SetLock(isMapLock);

        BGMManager.SharedInstance.PauseBGM();
        BGMManager.SharedInstance.SetVolume(0f);
        SFXManager.SharedInstance.SetSfxVolume(0f);
        CameraController.Main.SetCameraDisable("UITab");
    }

    protected override void OnDisable()
    {
        base.OnDisable();
        if (JRNetworkManager.Instance.IsSinglePlayer)
        {
            GameManager.GetManager<LogicManager>().ResumeGame("UITab");
        }

        // Undoes a sell setup: the tab headers reappear and all child screens are hidden.
        isPackSellLock = false;
        foreach (var item in itemGOs)
        {
            item.SetActive(true);
        }
        for (int i = 0; i < uiList.Count; i++)
        {
            if (uiList[i] != null)
                uiList[i].gameObject.SetActive(false);
        }

        if (BGMManager.SharedInstance != null)
        {
            BGMManager.SharedInstance.ResumeBGM();
        }

        if (BGMManager.SharedInstance != null)
        {
            BGMManager.SharedInstance.ResetVolume();
        }

        if (SFXManager.SharedInstance != null)
        {
            SFXManager.SharedInstance.ResetSfxVolume();
        }

        // Re-enables the camera under the same "UITab" key used in OnEnable.
        CameraController.Main.SetCameraEnable("UITab");
    }

    private void Update()
    {
        // Releasing Map on any Rewired player closes the window.
        var rewiredPlayers = ReInput.players.AllPlayers;
        for (int i = 0; i < rewiredPlayers.Count; i++)
        {
            if (rewiredPlayers[i].GetButtonUp("Map"))
            {
                Close();
            }
        }
    }

    public void OnWeaponIncreaseSetup(WeaponIncreaseSetupEvent e)
    {
        // Hides the tab headers, forces the pack screen and sets it up to sell for the event's
        // seller. isPackSellLock then blocks UINext until the window closes.
        isPackSellLock = true;
        foreach (var item in itemGOs)
        {
            item.SetActive(false);
        }
        SelectIndex(1);
        uiPack.SetupSell(e.seller);
    }

    private void OnUITabSelect(UITabSelectEvent e)
    {
        // An index of -1 reuses the last selected screen. If the requested screen is refused,
        // indices 0 to 2 are tried in order: with the map locked and e.index 0, index 0 fails and
        // the pack at 1 is chosen.
        if (SelectIndex(e.index == -1 ? index : e.index) == false)
        {
            for (var i = 0; i < UI_COUNT; i++)
            {
                if (SelectIndex(i))
                {
                    break;
                }
            }
        }
    }
    
    public void Close()
    {
        // current is set by SelectIndex, so a screen must have been selected before Close runs.
        current.gameObject.SetActive(false);
        gameObject.SetActive(false);
    }

    private bool SelectIndex(int newIndex)
    {
        // Refuses indices out of range and refuses the map while any lock reason is set. On
        // refusal nothing changes and false is returned.
        if (newIndex < 0 || newIndex >= UI_COUNT || (isMapLock && newIndex == 0))
        {
            return false;
        }

        index = newIndex;
        for (int j = 0; j < items.Length; j++)
        {
            if (index == j)
            {
                items[j].Select();
            }
            else
            {
                items[j].CancelSelect();
            }
        }
        // All screens are hidden before the chosen one is shown, so only that child is active.
        current = uiList[index];
        for (int i = 0; i < uiList.Count; i++)
        {
            uiList[i].gameObject.SetActive(false);
        }
        uiList[index].gameObject.SetActive(true);
        return true;
    }

    public override void OnUINext(bool isPositive)
    {
        base.OnUINext(isPositive);

        if (isPackSellLock)
        {
            return;
        }
        // Wraps around the three screens: stepping forward from 2 gives 3 % 3 = 0, and stepping
        // backward from 0 gives (0 - 1 + 3) % 3 = 2.
        int newIndex = ((isPositive ? index + 1 : index - 1 + UI_COUNT) % UI_COUNT);
        SelectIndex(newIndex);
        SFXManager.SharedInstance.PlayUISound(switchAudio);
    }

    public override void OnUIVertical(bool isPositive)
    {
        base.OnUIVertical(isPositive);
        current.OnUIVertical(isPositive);
    }

    public override void OnUIHorizontal(bool isPositive)
    {
        base.OnUIHorizontal(isPositive);
        current.OnUIHorizontal(isPositive);
    }

    public override void OnUISubmit()
    {
        base.OnUISubmit();
        current.OnUISubmit();
    }

    public override void OnUICancel()
    {
        base.OnUICancel();
        current.OnUICancel();
    }

    private void OnGamePrepair(GamePrepairEvent e)
    {
        // A new game run drops every lock reason.
        isMapLock.Clear();
    }

    private void OnLockRoom(LockRoomEvent e)
    {
        isMapLock.SetTrue("LockRoom");
    }

    private void OnUnlockRoom(UnlockRoomEvent e)
    {
        isMapLock.SetFalse("LockRoom");
    }

    private void OnCutscenePlay(CutscenePlayEvent e)
    {
        isMapLock.SetTrue("Cutscene");
    }

    private void OnCutsceneEnd(CutsceneEndEvent e)
    {
        isMapLock.SetFalse("Cutscene");
    }
}

public class UITabSelectEvent : Event
{
    public int index;

    /// <summary>
    /// The default of -1 asks UITab to reopen its last selected screen.
    /// </summary>
    public UITabSelectEvent(int index = -1)
    {
        this.index = index;
    }
}

public class UITabBase : UIBase
{
    public event System.Action OnClose;

    /// <summary>
    /// Hides the screen and raises OnClose. UITab subscribes its own Close, so a child closing
    /// shuts the whole window.
    /// </summary>
    public virtual void Close()
    {
        this.gameObject.SetActive(false);
        this.OnClose();
    }
}

/// <summary>
/// Clickable header for one tab screen. Pointer events are re-raised as C# events for UITab, and
/// the visual state is set by toggling object groups and text colors.
/// </summary>
public class UITabTopItem : MonoBehaviour, UnityEngine.EventSystems.IPointerDownHandler, UnityEngine.EventSystems.IEventSystemHandler, UnityEngine.EventSystems.IPointerEnterHandler, UnityEngine.EventSystems.IPointerExitHandler
{
    public event System.Action OnMouseDown;
    public event System.Action OnMouseEnter;
    public event System.Action OnMouseExit;

    public GameObject[] highlightGOs;
    public GameObject[] notSelectGOs;
    public GameObject[] selectGOs;
    public GameObject lockGO;
    public Color normalColor;
    public Color selectColor;

    Text[] texts;

    /// <summary>
    /// Must run before Select or CancelSelect, which recolor the cached texts; inactive children
    /// are included. The item starts unhighlighted and unselected.
    /// </summary>
    public void Init()
    {
        texts = GetComponentsInChildren<Text>(true);
        CancelHighlight();
        CancelSelect();
    }
    
    /// <summary>
    /// Clears any hover highlight left over from the last time the window was open.
    /// </summary>
    private void OnEnable()
    {
        CancelHighlight();
    }

    public void Highlight()
    {
        foreach (var go in highlightGOs)
        {
            go.SetActive(true);
        }
    }

    public void CancelHighlight()
    {
        foreach (var go in highlightGOs)
        {
            go.SetActive(false);
        }
    }

    public void Select()
    {
        foreach (var go in notSelectGOs)
        {
            go.SetActive(false);
        }

        foreach (var go in selectGOs)
        {
            go.SetActive(true);
        }

        foreach (var text in texts)
        {
            text.color = selectColor;
        }
    }

    public void CancelSelect()
    {
        foreach (var go in notSelectGOs)
        {
            go.SetActive(true);
        }

        foreach (var go in selectGOs)
        {
            go.SetActive(false);
        }

        foreach (var text in texts)
        {
            text.color = normalColor;
        }
    }

    public void SetLock(bool isLock)
    {
        if (lockGO != null)
        {
            lockGO.SetActive(isLock);
        }
    }

    public void OnPointerDown(UnityEngine.EventSystems.PointerEventData eventData)
    {
        if (OnMouseDown != null)
        {
            OnMouseDown();
        }
    }

    public void OnPointerEnter(UnityEngine.EventSystems.PointerEventData eventData)
    {
        if (OnMouseEnter != null)
        {
            OnMouseEnter();
        }
    }

    public void OnPointerExit(UnityEngine.EventSystems.PointerEventData eventData)
    {
        if (OnMouseExit != null)
        {
            OnMouseExit();
        }
    }
}
