/*
 * Runs a pack screen where up to two players each move their own highlight cursor over several
 * panels and swap weapon buffs between cells: a sell area, a buff slot and player info per player,
 * and a shared inventory. Mouse events registered on each panel and the base class's axis and
 * button callbacks all feed the same per-player routines: HighlightItem, SelectItem, UISubmit and
 * CancelSelectItem. Each player's highlight and selection live in paired 1P/2P fields, and a cell
 * held by one player is refused to the other. InitData must have built the buff slot and player
 * info arrays before OnEnable, SetSell or UpdateView run, because they index those arrays without
 * null checks.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using DG.Tweening;
using NorbeVex;

/// <summary>
/// Implementing IPointerUpHandler lets a pointer release that reaches this component itself, rather
/// than a panel cell, drop the mouse player's current selection.
/// </summary>
public class UIPack : UITabBase, IPointerUpHandler
{
    /// <summary>
    /// Square frames placed over each player's highlighted item by UpdateHighlightSign, and hidden
    /// while that player has no highlight.
    /// </summary>
    public RectTransform highlightSign1P;
    public RectTransform highlightSign2P;

    /// <summary>
    /// Markers showing the selected buff. They sit on the selected item, follow the highlight
    /// during axis navigation, and follow the mouse while dragging.
    /// </summary>
    public UIPackSelectSign selectSign1P;
    public UIPackSelectSign selectSign2P;

    /// <summary>
    /// Detail panels that appear 0.5 s after a highlight settles on a non-empty cell. FixInfoPos
    /// pushes the two panels apart when they overlap.
    /// </summary>
    public UIPackBuffInfo buffInfo1P;
    public UIPackBuffInfo buffInfo2P;

    /// <summary>
    /// Instantiated once per InitData as a child of this object. LevelUp replays it whenever a buff
    /// slot or the inventory reports a level-up.
    /// </summary>
    public GameObject uiWeaponBuffLevelUpPrefab;

    [Header("Top")]
    public UIPackSellArea uiPackSellArea;
    /// <summary>
    /// Shown in place of the sell area whenever selling is off.
    /// </summary>
    public GameObject emptyArea;

    [Header("Middle")]
    public GameObject middlePoint;

    /// <summary>
    /// Parents of each player's buff slot and player info. The second one is hidden when fewer than
    /// two players are present.
    /// </summary>
    public GameObject playerOnePoint;
    public GameObject playerTwoPoint;
    public GameObject uiBuffSlotPrefab;
    public GameObject uiPlayerInfoPrefab;

    /// <summary>
    /// Index 0 belongs to 1P and index 1 to 2P. Two entries are always created, even for a single
    /// player.
    /// </summary>
    private UIPackBuffSlot[] uiPackBuffSlots;
    private UIPackPlayerInfo[] uiPackPlayerInfos;

    [Header("Bottom")]
    public UIPackInventory uiPackInventory;

    [Header("Audio")]
    public AudioClip highlightAudio;
    public AudioClip selectAudio;
    public AudioClip cancelSelectAudio;

    /// <summary>
    /// In networked mode this holds one entry built from the local client. Otherwise it holds every
    /// player from LogicManager. Index 0 is 1P.
    /// </summary>
    private SCPlayer[] players;
    private Canvas canvas;
    private GameObject uiWeaponBuffLevelUp;

    /// <summary>
    /// Set on a panel's mouse down and cleared on its mouse up. Update moves the selection marker
    /// with the mouse only while the flag is set.
    /// </summary>
    private bool isMouseDrag1P = false, isMouseDrag2P = false; // 玩家1P使用的鼠标在拖起道具

    // 高亮显示框
    private UIPackChild highlightChild1P, highlightChild2P; // 高亮道具所在的Child

    /// <summary>
    /// Meaningful only while the matching highlightChild is non-null. It is -1 after
    /// CancelHighlightItem.
    /// </summary>
    private int highlightIndex1P, highlightIndex2P; // 高亮的下标
    // 选择建造道具
    private UIPackChild selectChild1P, selectChild2P; // 选定道具所在的Child

    /// <summary>
    /// -1 when nothing is selected. While a selection exists, the other player cannot highlight
    /// this cell.
    /// </summary>
    private int selectIndex1P, selectIndex2P; // 选定的下标

    /// <summary>
    /// Cancel actions returned by GlobalFunction.StartCoroutine for a pending delayed buff info.
    /// Calling one keeps the info panel from appearing.
    /// </summary>
    private System.Action stopCoroutineAction1P;
    private System.Action stopCoroutineAction2P;

    // 外部方法，在第一次启动后使用
    public override void Init()
    {
        base.Init();

        canvas = GetComponent<Canvas>();

        // InitData must come first, because MouseControlRegister reads the slot and info arrays
        // that InitData creates.
        InitData();
        MouseControlRegister();
    }

    #region 鼠标控制

    // 将道具界面上能够进行鼠标交互的元素注册
    private void MouseControlRegister()
    {
        // Only the panels built for index 0 and 1 are registered. All of them must already exist,
        // so this runs once after InitData.
        List<UIPackChild> mouseControllers = new List<UIPackChild>();

        mouseControllers.Add(uiPackSellArea);
        mouseControllers.Add(uiPackBuffSlots[0]);
        mouseControllers.Add(uiPackBuffSlots[1]);
        mouseControllers.Add(uiPackPlayerInfos[0]);
        mouseControllers.Add(uiPackPlayerInfos[1]);
        mouseControllers.Add(uiPackInventory);

        foreach (UIPackChild mouseControler in mouseControllers)
        {
            // Hovering highlights a cell only if the panel is open to this player and the cell is
            // not held by the other player.
            mouseControler.OnMouseEnter += (index) =>
            {
                int playerIndex = GetMousePlayerIndex();

                if (CanHighlightChild(playerIndex, mouseControler) && CanHighlightItem(playerIndex, mouseControler, index))
                {
                    HighlightItem(playerIndex, mouseControler, index);
                }
            };

            // CancelHighlightItem clears the player's state only when this cell is the current
            // highlight, but it still tells the panel to un-highlight the cell.
            mouseControler.OnMouseExit += (index) =>
            {
                int playerIndex = GetMousePlayerIndex();

                CancelHighlightItem(playerIndex, mouseControler, index);
            };

            // A press first moves the highlight to the pressed cell if possible. If the cell is
            // now highlighted, it submits, which selects a selectable buff or runs the panel's own
            // Submit. A cell that cannot be highlighted is never submitted.
            mouseControler.OnMouseDown += (index) =>
            {
                int playerIndex = GetMousePlayerIndex();

                UIPackChild highPackChild = playerIndex == 0 ? highlightChild1P : highlightChild2P;
                int curHighIndex = playerIndex == 0 ? highlightIndex1P : highlightIndex2P;

                if (highPackChild != mouseControler || curHighIndex != index)
                {
                    if (CanHighlightChild(playerIndex, mouseControler) && CanHighlightItem(playerIndex, mouseControler, index))
                    {
                        HighlightItem(playerIndex, mouseControler, index);
                    }
                }

                // The values are re-read because HighlightItem above may have changed the fields
                // after the locals were first captured.
                highPackChild = playerIndex == 0 ? highlightChild1P : highlightChild2P;
                curHighIndex = playerIndex == 0 ? highlightIndex1P : highlightIndex2P;
                if (highPackChild == mouseControler && curHighIndex == index)
                {
                    UISubmit(playerIndex);
                }

                if (playerIndex == 0)
                {
                    isMouseDrag1P = true;
                }
                else
                {
                    isMouseDrag2P = true;
                }
            };

            // A release completes a drag. Example: pressing inventory cell 2 selects its buff, and
            // hovering buff slot cell 0 moves the highlight there. If that cell accepts a put,
            // UISubmit swaps the two buffs; otherwise the selection is dropped.
            mouseControler.OnMouseUp += (index, clickType) =>
            {
                int playerIndex = GetMousePlayerIndex();

                UIPackChild curHighPackChild = playerIndex == 0 ? highlightChild1P : highlightChild2P;
                int curHighIndex = playerIndex == 0 ? highlightIndex1P : highlightIndex2P;

                UIPackChild curSelectPackChild = playerIndex == 0 ? selectChild1P : selectChild2P;
                int curSelectIndex = playerIndex == 0 ? selectIndex1P : selectIndex2P;
                // 选中当前道具时
                if (curSelectPackChild != null && curHighPackChild != null && curHighPackChild.CanPutIndex(curHighIndex))
                {
                    UISubmit(playerIndex); //确认选择
                }
                else if (curSelectPackChild != null) // 选中道具时
                {
                    CancelSelectItem(playerIndex); // 取消选择
                }

                if (playerIndex == 0)
                {
                    isMouseDrag1P = false;
                }
                else
                {
                    isMouseDrag2P = false;
                }
            };
        }
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        int playerIndex = GetMousePlayerIndex();
        UIPackChild curSelectPackChild = playerIndex == 0 ? selectChild1P : selectChild2P;

        if (curSelectPackChild != null)
        {
            CancelSelectItem(playerIndex); // 取消选择
        }
    }

    /// <summary>
    /// Networked play has only the local player, so the mouse always belongs to index 0. Otherwise
    /// the first player whose controllers include the mouse wins, with 0 as the default. Example:
    /// two players and only the second has the mouse, so the result is 1.
    /// </summary>
    protected int GetMousePlayerIndex()
    {
        if (!JRNetworkManager.Instance.IsSinglePlayer)
        {
            return 0;
        }
        else
        {
            int playerIndex = 0;
            for (int i = 0; i < players.Length; i++)
            {
                if (players[i].Input.controllers.hasMouse)
                {
                    playerIndex = i;
                    break;
                }
            }
            return playerIndex;
        }
    }

    /// <summary>
    /// Each frame, only the mouse player's marker is moved, and only while that player both holds a
    /// selection and is dragging.
    /// </summary>
    private void Update()
    {
        int playerIndex = GetMousePlayerIndex();

        UIPackChild curSelectPackChild = playerIndex == 0 ? selectChild1P : selectChild2P;
        bool isMouseDrag = playerIndex == 0 ? isMouseDrag1P : isMouseDrag2P;

        if (curSelectPackChild != null && isMouseDrag) // 选中的道具跟随鼠标移动
        {
            UIPackSelectSign curSelectSign = playerIndex == 0 ? selectSign1P : selectSign2P;
            Vector3 localPoint;
            // The screen point is projected onto the canvas plane through the canvas camera. The
            // marker moves only when the projection succeeds.
            if (RectTransformUtility.ScreenPointToWorldPointInRectangle(canvas.transform as RectTransform, Input.mousePosition, canvas.worldCamera, out localPoint))
            {
                curSelectSign.transform.position = localPoint;
            }
        }
    }

    #endregion 鼠标控制

    /// <summary>
    /// Release runs first so that repeated calls destroy the previous slot and info instances
    /// instead of stacking new ones.
    /// </summary>
    public void InitData(int playerCount = 2)
    {
        Release();

        // Top
        uiPackSellArea.Init();

        // Middle
        uiPackBuffSlots = new UIPackBuffSlot[2];
        uiPackPlayerInfos = new UIPackPlayerInfo[2];
        for (int i = 0; i < 2; i++)
        {
            GameObject point = i == 0 ? playerOnePoint : playerTwoPoint;
            // 创建BuffSlot
            uiPackBuffSlots[i] = Instantiate(uiBuffSlotPrefab, point.transform).GetComponent<UIPackBuffSlot>();
            uiPackBuffSlots[i].transform.SetSiblingIndex(0);
            uiPackBuffSlots[i].Init(i);
            // Level-ups from any buff slot and from the inventory all route to the single LevelUp
            // effect.
            uiPackBuffSlots[i].OnLevelUp += LevelUp;
            // 创建PlayerInfo
            uiPackPlayerInfos[i] = Instantiate(uiPlayerInfoPrefab, point.transform).GetComponent<UIPackPlayerInfo>();
            uiPackPlayerInfos[i].transform.SetSiblingIndex(point.transform.childCount - 1);
            uiPackPlayerInfos[i].Init(i);
        }

        selectSign1P.Init();
        selectSign2P.Init();
        selectSign1P.gameObject.SetActive(false);
        selectSign2P.gameObject.SetActive(false);

        // playerCount defaults to 2. OnEnable sets these again from the actual player count.
        playerOnePoint.SetActive(playerCount >= 1);
        playerTwoPoint.SetActive(playerCount >= 2);

        // Bottom
        uiPackInventory.Init();
        uiPackInventory.OnLevelUp += LevelUp;

        // The effect is made once, reset to unit scale and hidden. Its UIPackBuffShow child is
        // found even while inactive and is also hidden.
        uiWeaponBuffLevelUp = Instantiate(uiWeaponBuffLevelUpPrefab, transform);
        uiWeaponBuffLevelUp.transform.localScale = Vector3.one;
        uiWeaponBuffLevelUp.SetActive(false);
        uiWeaponBuffLevelUp.GetComponentInChildren<UIPackBuffShow>(true).gameObject.SetActive(false);

        SetSell(false, playerCount);
    }

    /// <summary>
    /// DestroyImmediate removes the objects before InitData instantiates replacements in the same
    /// call. The array slots then hold destroyed objects, which Unity's == treats as null, so a
    /// second Release skips them.
    /// </summary>
    public void Release()
    {
        // Top
        uiPackSellArea.Release();

        // Middle
        if (uiPackBuffSlots != null)
        {
            foreach (var buffSlot in uiPackBuffSlots)
            {
                if (buffSlot != null) DestroyImmediate(buffSlot.gameObject);
            }
        }
        if (uiPackPlayerInfos != null)
        {
            foreach (var playerInfo in uiPackPlayerInfos)
            {
                if (playerInfo != null) DestroyImmediate(playerInfo.gameObject);
            }
        }

        // Bottom
        uiPackInventory.Release();

        selectSign1P.Release();
        selectSign2P.Release();
    }

    /// <summary>
    /// Turns on selling and hands the seller to the sell area, then moves each player's cursor into
    /// it. The huge offsets give 1P an entry point far to the left and 2P one far to the right.
    /// </summary>
    public void SetupSell(WeaponIncreaseSeller seller)
    {
        SetSell(true, players.Length);

        uiPackSellArea.Setup(seller);

        MoveIn(0, uiPackSellArea, Vector3.left * 100000f);            // 移动到中间点
        if (players.Length >= 2) MoveIn(1, uiPackSellArea, Vector3.right * 100000f);
    }

    /// <summary>
    /// Switches between the sell area and the empty placeholder, and shows each buff slot's coin
    /// object only while selling.
    /// </summary>
    public void SetSell(bool value, int playerCount)
    {
        uiPackSellArea.gameObject.SetActive(value);
        emptyArea.SetActive(!value);
        foreach (var buffSlot in uiPackBuffSlots)
        {
            buffSlot.coinGO.SetActive(value);
        }
    }

    /// <summary>
    /// Reports the Pack status, rebuilds the player list, and resets selections and highlights. It
    /// then puts each player's cursor into their own buff slot without sound and subscribes
    /// UpdateView to buff changes.
    /// </summary>
    protected override void OnEnable()
    {
        base.OnEnable();

        if (ClientManager.Instance.player != null)
            ClientManager.Instance.player.CmdPlayerStatusChange(PlayerObject.PlayerStatus.Pack);

        LogicManager logicManager = GameManager.GetManager<LogicManager>();

        if (!JRNetworkManager.Instance.IsSinglePlayer)
        {
            players = new SCPlayer[] { new SCPlayer(0, ClientManager.Instance.character, ClientManager.Instance.player, null) };
        }
        else
        {
            players = logicManager.GetPlayers().ToArray();
        }

        playerOnePoint.SetActive(players.Length >= 1);
        playerTwoPoint.SetActive(players.Length >= 2);

        // Both selections are cancelled before the fields are nulled, so the panels clear their
        // selected cells. The cancel sound plays here too.
        CancelSelectItem(0);
        CancelSelectItem(1);

        // Clearing stale cursors from the previous opening keeps MoveIn and CanHighlightItem from
        // treating them as occupying cells.
        highlightChild1P = highlightChild2P = null;
        selectChild1P = selectChild2P = null;

        SetSell(false, players.Length);

        // (-1, 1) * 100000 gives an entry point far to the upper left. Sound is off so opening the
        // screen is silent.
        MoveIn(0, uiPackBuffSlots[0], new Vector2(-1, 1) * 100000f, false);    // 左上角
        if (players.Length >= 2) MoveIn(1, uiPackBuffSlots[1], new Vector2(-1, 1) * 100000f, false);

        // These calls stop the delayed info coroutines started by the HighlightItem calls inside
        // MoveIn above. As a result no info panel pops up on open until a player moves.
        HideBuffInfo(0);
        HideBuffInfo(1);

        isMouseDrag1P = isMouseDrag2P = false;

        foreach (var player in players)
        {
            // Every buff change on a player or on the inventory refreshes the whole screen.
            // OnDisable removes these handlers.
            player.creature.OnBuffChange += UpdateView;
        }
        logicManager.GetInventory().OnBuffChange += UpdateView;

        StartCoroutine(UpdateViewCoroutine());
    }

    /// <summary>
    /// Each yield waits one frame. The second UpdateHighlightSign re-reads item positions after the
    /// views refreshed on the previous frame.
    /// </summary>
    private IEnumerator UpdateViewCoroutine()
    {
        yield return 0;
        UpdateView();
        yield return 0;
        UpdateHighlightSign();
    }

    protected override void OnDisable()
    {
        base.OnDisable();

        // The null checks allow the creature or the inventory to be gone by the time the screen
        // closes.
        if (ClientManager.Instance.player != null)
            ClientManager.Instance.player.CmdPlayerStatusChange(PlayerObject.PlayerStatus.Idle);

        LogicManager logicManager = GameManager.GetManager<LogicManager>();
        foreach (var player in players)
        {
            if (player.creature != null)
                player.creature.OnBuffChange -= UpdateView;
        }
        Inventory inventory = logicManager.GetInventory();
        if (inventory != null)
            inventory.OnBuffChange -= UpdateView;
    }

    /// <summary>
    /// Refreshes every panel, then re-places the highlight frames, because refreshed items may have
    /// moved.
    /// </summary>
    public void UpdateView()
    {
        foreach (var buffSlot in uiPackBuffSlots)
        {
            buffSlot.UpdateView();
        }
        foreach (var playerInfo in uiPackPlayerInfos)
        {
            playerInfo.UpdateView();
        }
        uiPackInventory.UpdateView();
        uiPackSellArea.UpdateView();

        UpdateHighlightSign();
    }

    /// <summary>
    /// Each frame is a square whose side is the smaller of the item's width and height. Example: a
    /// 120×80 item gives an 80×80 frame. An active selection marker also snaps to the highlight, so
    /// axis navigation carries the selected buff along.
    /// </summary>
    private void UpdateHighlightSign()
    {
        highlightSign1P.gameObject.SetActive(highlightChild1P != null);
        if (highlightChild1P != null)
        {
            RectTransform highlightItem = highlightChild1P.ItemList[highlightIndex1P].GetComponent<RectTransform>();
            highlightSign1P.transform.position = highlightItem.position;
            highlightSign1P.sizeDelta = Mathf.Min(highlightItem.rect.size.x, highlightItem.rect.size.y) * Vector2.one;
            if (selectSign1P.isActiveAndEnabled)
            {
                selectSign1P.transform.position = highlightItem.position;
            }
        }
        highlightSign2P.gameObject.SetActive(highlightChild2P != null);
        if (highlightChild2P != null)
        {
            RectTransform highlightItem = highlightChild2P.ItemList[highlightIndex2P].GetComponent<RectTransform>();
            highlightSign2P.transform.position = highlightItem.position;
            highlightSign2P.sizeDelta = Mathf.Min(highlightItem.rect.size.x, highlightItem.rect.size.y) * Vector2.one;
            if (selectSign2P.isActiveAndEnabled)
            {
                selectSign2P.transform.position = highlightItem.position;
            }
        }
    }

    /// <summary>
    /// One callback serves both players. Each player acts only when their own axis exceeds 0.3 and
    /// TimeControl allows it (true for 1P, false for 2P).
    /// </summary>
    public override void OnUIHorizontal(bool isPositive)
    {
        base.OnUIHorizontal(isPositive);

        if (Mathf.Abs(players[0].Input.GetAxis("UIHorizontal")) > 0.3f && TimeControl(true))
        {
            UIHorizontal(0, isPositive);
        }
        if (players.Length >= 2)
        {
            if (Mathf.Abs(players[1].Input.GetAxis("UIHorizontal")) > 0.3f && TimeControl(false))
            {
                UIHorizontal(1, isPositive);
            }
        }
    }

    /// <summary>
    /// Without a highlight, the first press only enters the player's own buff slot. Otherwise the
    /// panel steps cell by cell, skipping cells this player may not highlight. -1 means the panel's
    /// edge, and the cursor then leaves through MoveOut from the current item's position.
    /// </summary>
    private void UIHorizontal(int playerIndex, bool isPositive)
    {
        UIPackChild curHighPackChild = playerIndex == 0 ? highlightChild1P : highlightChild2P;
        int curHighIndex = playerIndex == 0 ? highlightIndex1P : highlightIndex2P;

        if (curHighPackChild == null)
        {
            MoveIn(playerIndex, uiPackBuffSlots[playerIndex], new Vector2(-1, 1) * 100000f); // 左上角
        }
        else
        {
            int highlightIndex = curHighIndex;
            do
            {
                highlightIndex = curHighPackChild.HorizontalMove(highlightIndex, isPositive);
            } while (!CanHighlightItem(playerIndex, curHighPackChild, highlightIndex) && highlightIndex != -1);

            if (highlightIndex == -1)
            {
                MoveOut(playerIndex, curHighPackChild
                    , curHighPackChild.ItemList[curHighIndex].transform.position
                    , isPositive ? Direction.Right : Direction.Left);
            }
            else
            {
                HighlightItem(playerIndex, curHighPackChild, highlightIndex);
            }
        }
    }

    public override void OnUIVertical(bool isPositive)
    {
        base.OnUIVertical(isPositive);

        if (Mathf.Abs(players[0].Input.GetAxis("UIVertical")) > 0.3f && TimeControl(true))
        {
            UIVertical(0, isPositive);
        }
        if (players.Length >= 2)
        {
            if (Mathf.Abs(players[1].Input.GetAxis("UIVertical")) > 0.3f && TimeControl(false))
            {
                UIVertical(1, isPositive);
            }
        }
    }

    /// <summary>
    /// Same stepping as UIHorizontal along the vertical axis, exiting up or down at the panel's
    /// edge.
    /// </summary>
    private void UIVertical(int playerIndex, bool isPositive)
    {
        UIPackChild curHighPackChild = playerIndex == 0 ? highlightChild1P : highlightChild2P;
        int curHighIndex = playerIndex == 0 ? highlightIndex1P : highlightIndex2P;

        if (curHighPackChild == null)
        {
            MoveIn(playerIndex, uiPackBuffSlots[playerIndex], new Vector2(-1, 1) * 100000f); // 左上角
        }
        else
        {
            int highlightIndex = curHighIndex;
            do
            {
                highlightIndex = curHighPackChild.VerticalMove(highlightIndex, isPositive);
            } while (!CanHighlightItem(playerIndex, curHighPackChild, highlightIndex) && highlightIndex != -1);

            if (highlightIndex == -1)
            {
                MoveOut(playerIndex, curHighPackChild
                    , curHighPackChild.ItemList[curHighIndex].transform.position
                    , isPositive ? Direction.Up : Direction.Down);
            }
            else
            {
                HighlightItem(playerIndex, curHighPackChild, highlightIndex);
            }
        }
    }

    public override void OnUISubmit()
    {
        base.OnUISubmit();

        // GetButtonUp makes submit fire on release, checked separately for each player.
        if (players[0].Input.GetButtonUp("UISubmit") && TimeControl(true))
        {
            UISubmit(0);
        }
        if (players.Length >= 2)
        {
            if (players[1].Input.GetButtonUp("UISubmit") && TimeControl(false))
            {
                UISubmit(1);
            }
        }
    }

    /// <summary>
    /// With nothing selected, a selectable cell becomes the selection and any other cell runs the
    /// panel's own Submit. With a selection, a cell that accepts puts receives it; otherwise
    /// nothing happens and the selection stays.
    /// </summary>
    private void UISubmit(int playerIndex)
    {
        UIPackChild curHighPackChild = playerIndex == 0 ? highlightChild1P : highlightChild2P;
        int curHighIndex = playerIndex == 0 ? highlightIndex1P : highlightIndex2P;

        UIPackChild curSelectPackChild = playerIndex == 0 ? selectChild1P : selectChild2P;
        int curSelectIndex = playerIndex == 0 ? selectIndex1P : selectIndex2P;

        if (curHighPackChild == null)
        {
            MoveIn(playerIndex, uiPackBuffSlots[playerIndex], new Vector2(-1, 1) * 100000f); // 左上角
        }
        else
        {
            if (curSelectPackChild == null) // 还没选择道具
            {
                if (curHighPackChild.CanSelectIndex(curHighIndex))
                {
                    SelectItem(playerIndex, curHighPackChild, curHighIndex);
                }
                else
                {
                    curHighPackChild.Submit(this, playerIndex, curHighIndex);
                }
            }
            else // 已经按了选择道具
            {
                if (curHighPackChild.CanPutIndex(curHighIndex)) // 可以将选择的道具放到当前位置
                {
                    if (curHighPackChild != curSelectPackChild || curHighIndex != curSelectIndex)
                    {
                        // Both buffs are removed before either is re-added, so the swap works when
                        // either cell is empty. Example: inventory cell 2 holds A (selected) and
                        // slot cell 0 holds B (highlighted). Afterwards slot 0 holds A and
                        // inventory 2 holds B. Choosing the selected cell itself only drops the
                        // selection.
                        BuffAddWeaponBuff buffAtHP = curHighPackChild.GetBuff(curHighIndex);
                        if (buffAtHP != null)
                        {
                            curHighPackChild.RemoveBuff(buffAtHP);
                        }

                        BuffAddWeaponBuff buffAtSP = curSelectPackChild.GetBuff(curSelectIndex);
                        if (buffAtSP != null)
                        {
                            curSelectPackChild.RemoveBuff(buffAtSP);
                            curHighPackChild.AddBuff(buffAtSP, curHighIndex);
                        }

                        if (buffAtHP != null)
                        {
                            curSelectPackChild.AddBuff(buffAtHP, curSelectIndex);
                        }
                    }

                    // The view is refreshed before cancelling so the delayed info restarted by
                    // CancelSelectItem reads the swapped buff.
                    UpdateView();

                    CancelSelectItem(playerIndex); // 确认之后取消选择状态
                }
            }
        }
    }

    public override void OnUICancel()
    {
        base.OnUICancel();

        if (players[0].Input.GetButtonUp("UICancel") && TimeControl(true))
        {
            UICancel(0);
        }
        if (players.Length >= 2)
        {
            if (players[1].Input.GetButtonUp("UICancel") && TimeControl(false))
            {
                UICancel(1);
            }
        }
    }

    /// <summary>
    /// Cancel first drops a held selection. Only a cancel with nothing selected closes the whole
    /// screen, for both players.
    /// </summary>
    private void UICancel(int playerIndex)
    {
        UIPackChild curSelectPackChild = playerIndex == 0 ? selectChild1P : selectChild2P;

        if (curSelectPackChild == null)
        {
            Close();
        }
        else
        {
            CancelSelectItem(playerIndex);
        }
    }

    /// <summary>
    /// The highlight is captured now, and any pending or shown info is hidden first. The stored
    /// stop action lets the next highlight change cancel this delayed show.
    /// </summary>
    public void ShowBuffInfo(int playerIndex)
    {
        UIPackChild curHighPackChild = playerIndex == 0 ? highlightChild1P : highlightChild2P;
        int curHighIndex = playerIndex == 0 ? highlightIndex1P : highlightIndex2P;

        if (curHighPackChild == null) return;

        HideBuffInfo(playerIndex);

        System.Action stopCoroutineAction = GlobalFunction.StartCoroutine(ShowBuffInfoCoroutine(playerIndex, curHighPackChild, curHighIndex), false);
        if (playerIndex == 0)
        {
            stopCoroutineAction1P = stopCoroutineAction;
        }
        else
        {
            stopCoroutineAction2P = stopCoroutineAction;
        }
    }

    /// <summary>
    /// Re-running FixInfoPos after hiding lets the other player's panel return to its unshifted
    /// position.
    /// </summary>
    public void HideBuffInfo(int playerIndex)
    {
        if (playerIndex == 0)
        {
            if (stopCoroutineAction1P != null)
            {
                stopCoroutineAction1P();
                stopCoroutineAction1P = null;
            }
        }
        else
        {
            if (stopCoroutineAction2P != null)
            {
                stopCoroutineAction2P();
                stopCoroutineAction2P = null;
            }
        }

        (playerIndex == 0 ? buffInfo1P : buffInfo2P).gameObject.SetActive(false);
        FixInfoPos();
    }

    private IEnumerator ShowBuffInfoCoroutine(int playerIndex, UIPackChild child, int index)
    {
        // Realtime waiting keeps the 0.5 s delay independent of the game's time scale.
        yield return new WaitForSecondsRealtime(0.5f);

        UIPackBuffInfo buffInfo = playerIndex == 0 ? buffInfo1P : buffInfo2P;
        BuffAddWeaponBuff buff = child.GetBuff(index);

        // An empty cell shows no info. The item decides where the panel goes, based on the panel's
        // own RectTransform.
        if (buff != null)
        {
            buffInfo.UpdateView(buff, child.ItemList[index].GetBuffInfoPos(buffInfo.GetComponent<RectTransform>()));
            buffInfo.gameObject.SetActive(true);

            FixInfoPos();
        }
    }

    /// <summary>
    /// Both panels are reset to their origin positions before every adjustment. Overlap is tested
    /// only between active panels at the same level, meaning their vertical gap is less than their
    /// average height.
    /// </summary>
    private void FixInfoPos()
    {
        RectTransform info1PRT = buffInfo1P.GetComponent<RectTransform>();
        RectTransform info2PRT = buffInfo2P.GetComponent<RectTransform>();
        info1PRT.transform.position = buffInfo1P.OriginPos;
        info2PRT.transform.position = buffInfo2P.OriginPos;

        bool isSameLevel = Mathf.Abs(info1PRT.anchoredPosition.y - info2PRT.anchoredPosition.y)
            < (info1PRT.rect.height + info2PRT.rect.height) / 2;
        float originDis = 0;
        float minDis = (info1PRT.rect.width + info2PRT.rect.width) / 2;
        if (isSameLevel && info1PRT.gameObject.activeInHierarchy && info2PRT.gameObject.activeInHierarchy)
        {
            originDis = Mathf.Abs(info1PRT.anchoredPosition.x - info2PRT.anchoredPosition.x);
            // The pair is pushed apart evenly, left one left. Example: widths 200 and 200 give
            // minDis 200. With x at 100 and 150 the gap is 50, so each moves 75, ending at 25 and
            // 225.
            if (originDis < minDis)
            {
                // The swap makes info1PRT the left panel, so the subtraction always moves the left
                // one further left.
                if (info1PRT.anchoredPosition.x > info2PRT.anchoredPosition.x)
                {
                    var temp = info1PRT;
                    info1PRT = info2PRT;
                    info2PRT = temp;
                }
                info1PRT.anchoredPosition -= new Vector2((minDis - originDis) / 2, 0);
                info2PRT.anchoredPosition += new Vector2((minDis - originDis) / 2, 0);
            }
        }

        // Calling twice with the roles swapped gives each panel both the left-edge and the
        // right-edge check.
        FixInfoPosBorder(isSameLevel, minDis, info1PRT, info2PRT);
        FixInfoPosBorder(isSameLevel, minDis, info2PRT, info1PRT);
    }

    /// <summary>
    /// x minus width is treated as the left edge and x plus width as the right edge, against the
    /// parent's width. When a panel is shifted inward and the pair is level, the neighbour is
    /// shifted by whatever the spare gap (dis) cannot absorb. Example: leftBorderAdd −30 and dis 10
    /// move rt1 by +30 and rt2 by +20.
    /// </summary>
    private void FixInfoPosBorder(bool isSameLevel, float minDis, RectTransform rt1, RectTransform rt2)
    {
        if (rt1.gameObject.activeInHierarchy)
        {
            float dis = Mathf.Abs(rt1.anchoredPosition.x - rt2.anchoredPosition.x) - minDis;
            float leftBorderAdd = rt1.anchoredPosition.x - rt1.rect.width;
            if (leftBorderAdd < 0)
            {
                rt1.anchoredPosition += new Vector2(-leftBorderAdd, 0);
                if (isSameLevel && dis < -leftBorderAdd)
                {
                    rt2.anchoredPosition += new Vector2(-leftBorderAdd - dis, 0);
                }
            }
        }

        if (rt2.gameObject.activeInHierarchy)
        {
            float dis = Mathf.Abs(rt1.anchoredPosition.x - rt2.anchoredPosition.x) - minDis;
            // The width comes from the panel's direct parent.
            float canvasWidth = rt2.parent.GetComponent<RectTransform>().rect.width;
            float rightBorderAdd = rt2.anchoredPosition.x + rt2.rect.width - canvasWidth;
            if (rightBorderAdd > 0)
            {
                rt2.anchoredPosition -= new Vector2(rightBorderAdd, 0);
                if (isSameLevel && dis < rightBorderAdd)
                {
                    rt1.anchoredPosition -= new Vector2(rightBorderAdd - dis, 0);
                }
            }
        }
    }

    public enum Direction
    {
        Up = 0, Down, Left, Right
    }

    /// <summary>
    /// Chooses the panel a cursor enters when it leaves another panel's edge. Directions without a
    /// mapping keep the cursor in the same panel.
    /// </summary>
    private void MoveOut(int playerIndex, UIPackChild child, Vector3 pos, Direction dir)
    {
        UIPackChild nextChild = child;
        // Below the sell area is each player's own buff slot, never the other player's.
        if (child is UIPackSellArea && dir == Direction.Down)
        {
            nextChild = uiPackBuffSlots[playerIndex];
        }
        // The buff slot links up to the sell area, right to the player's info, and down to the
        // inventory.
        if (child is UIPackBuffSlot)
        {
            if (dir == Direction.Up)
            {
                nextChild = uiPackSellArea;
            }
            if (dir == Direction.Right)
            {
                nextChild = uiPackPlayerInfos[playerIndex];
            }
            if (dir == Direction.Down)
            {
                nextChild = uiPackInventory;
            }
        }
        if (child is UIPackPlayerInfo)
        {
            if (dir == Direction.Up)
            {
                nextChild = uiPackSellArea;
            }
            if (dir == Direction.Left)
            {
                nextChild = uiPackBuffSlots[playerIndex];
            }
            if (dir == Direction.Down)
            {
                nextChild = uiPackInventory;
            }
        }
        // The inventory connects only upward, back to the player's own buff slot.
        if (child is UIPackInventory)
        {
            if (dir == Direction.Up)
            {
                nextChild = uiPackBuffSlots[playerIndex];
            }
        }

        // If the target is closed to this player (inactive, or the sell area or info while
        // carrying a buff), the cursor re-enters its own panel from the exit position.
        if (!CanHighlightChild(playerIndex, nextChild))
        {
            nextChild = child;
        }

        MoveIn(playerIndex, nextChild, pos);
    }

    /// <summary>
    /// The panel picks its entry cell from pos while avoiding the other player's highlighted and
    /// selected cells in that panel (-1 when they are elsewhere). If the result still cannot be
    /// highlighted, HighlightItem logs an error and keeps the old highlight.
    /// </summary>
    private void MoveIn(int playerIndex, UIPackChild child, Vector3 pos, bool playSound = true)
    {
        // "old" here refers to the other player's state, not this player's previous one.
        UIPackChild oldHighChild = playerIndex == 0 ? highlightChild2P : highlightChild1P;
        int oldHighIndex = playerIndex == 0 ? highlightIndex2P : highlightIndex1P;
        UIPackChild oldSelectChild = playerIndex == 0 ? selectChild2P : selectChild1P;
        int oldSelectIndex = playerIndex == 0 ? selectIndex2P : selectIndex1P;

        int curMoveIndex = child.MoveIn(pos
            , oldHighChild == child ? oldHighIndex : -1
            , oldSelectChild == child ? oldSelectIndex : -1);
        HighlightItem(playerIndex, child, curMoveIndex, playSound);
    }

    /// <summary>
    /// A cell is refused if the other player highlights or selects it, or if the panel itself
    /// refuses it. This player's own selected cell stays allowed, so it can be dropped back in
    /// place.
    /// </summary>
    private bool CanHighlightItem(int playerIndex, UIPackChild child, int index)
    {
        UIPackChild oldHighChild = playerIndex == 0 ? highlightChild2P : highlightChild1P;
        int oldHighIndex = playerIndex == 0 ? highlightIndex2P : highlightIndex1P;
        UIPackChild oldSelectChild = playerIndex == 0 ? selectChild2P : selectChild1P;
        int oldSelectIndex = playerIndex == 0 ? selectIndex2P : selectIndex1P;

        if ((child == oldHighChild && index == oldHighIndex)
         || (child == oldSelectChild && index == oldSelectIndex)
         || !child.CanHighlight(index))
        {
            return false;
        }

        return true;
    }

    /// <summary>
    /// Moves the player's highlight. The old cell is un-highlighted first, then the new cell is
    /// stored and marked. Last, the frame is placed and a delayed info show is started for the new
    /// cell.
    /// </summary>
    private void HighlightItem(int playerIndex, UIPackChild child, int index, bool playSound = true)
    {
        if (!CanHighlightItem(playerIndex, child, index))
        {
            Debug.LogError($"玩家{playerIndex}无法高亮这个{child} 的位置{index}");
            return;
        }

        if (playerIndex == 0)
        {
            // A null child or index -1 means there is no previous cell to clear.
            if (highlightChild1P != null && highlightIndex1P != -1)
            {
                highlightChild1P.CancelHighlight(highlightIndex1P);
            }
            highlightChild1P = child;
            highlightIndex1P = index;
        }
        else
        {
            if (highlightChild2P != null && highlightIndex2P != -1)
            {
                highlightChild2P.CancelHighlight(highlightIndex2P);
            }
            highlightChild2P = child;
            highlightIndex2P = index;
        }
        child.HighlightIndex(index);
        if (playSound)
        {
            SFXManager.SharedInstance.PlayUISound(highlightAudio, 1f, 1f);
        }

        UpdateHighlightSign();

        ShowBuffInfo(playerIndex);
    }

    /// <summary>
    /// The state is cleared only if it matches this cell, leaving the player with no highlight. The
    /// next axis or submit input then re-enters the buff slot.
    /// </summary>
    private void CancelHighlightItem(int playerIndex, UIPackChild child, int index)
    {
        if (playerIndex == 0)
        {
            if (highlightChild1P == child && highlightIndex1P == index)
            {
                highlightChild1P.CancelHighlight(highlightIndex1P);
                highlightChild1P = null;
                highlightIndex1P = -1;
            }
        }
        else
        {
            if (highlightChild2P == child && highlightIndex2P == index)
            {
                highlightChild2P.CancelHighlight(highlightIndex2P);
                highlightChild2P = null;
                highlightIndex2P = -1;
            }
        }
        child.CancelHighlight(index);

        UpdateHighlightSign();

        HideBuffInfo(playerIndex);
    }

    /// <summary>
    /// Records and marks the selection without releasing any earlier one. The marker moves to the
    /// item and shows its buff, and the info panel is hidden while carrying.
    /// </summary>
    private void SelectItem(int playerIndex, UIPackChild child, int index)
    {
        if (playerIndex == 0)
        {
            selectChild1P = child;
            selectIndex1P = index;
        }
        else
        {
            selectChild2P = child;
            selectIndex2P = index;
        }
        child.SelectItem(index);

        UIPackSelectSign curSelectSign = playerIndex == 0 ? selectSign1P : selectSign2P;

        curSelectSign.gameObject.SetActive(true);
        curSelectSign.transform.position = child.ItemList[index].transform.position;

        BuffAddWeaponBuff selectBuff = child.GetBuff(index);
        curSelectSign.UpdateView(selectBuff, false);

        HideBuffInfo(playerIndex);

        SFXManager.SharedInstance.PlayUISound(selectAudio, 1f, 1f);
    }

    /// <summary>
    /// The cell is released only if a selection exists, but the marker is still hidden and the
    /// sound played every time. The delayed info is restarted for whatever is currently
    /// highlighted.
    /// </summary>
    private void CancelSelectItem(int playerIndex)
    {
        UIPackChild curSelectPackChild = playerIndex == 0 ? selectChild1P : selectChild2P;
        int curSelectIndex = playerIndex == 0 ? selectIndex1P : selectIndex2P;

        if (curSelectPackChild != null && curSelectIndex != -1)
            curSelectPackChild.CancelSelectItem(curSelectIndex);

        if (playerIndex == 0)
        {
            selectChild1P = null;
            selectIndex1P = -1;
        }
        else
        {
            selectChild2P = null;
            selectIndex2P = -1;
        }

        UIPackSelectSign curSelectSign = playerIndex == 0 ? selectSign1P : selectSign2P;

        curSelectSign.gameObject.SetActive(false);

        ShowBuffInfo(playerIndex);

        SFXManager.SharedInstance.PlayUISound(cancelSelectAudio, 1f, 1f);
    }

    #region 检查高亮是否符合条件

    /// <summary>
    /// A panel must be active and enabled. Each player is barred from the other player's buff slot
    /// and player info. While carrying a buff, the sell area and player info are closed to mouse
    /// entry and MoveOut.
    /// </summary>
    private bool CanHighlightChild(int playerIndex, UIPackChild child)
    {
        if (!child.isActiveAndEnabled) return false;

        if ((playerIndex == 0 && (child == uiPackBuffSlots[1] || child == uiPackPlayerInfos[1]))
            || (playerIndex == 1 && (child == uiPackBuffSlots[0] || child == uiPackPlayerInfos[0]))
            || (playerIndex == 0 ? selectChild1P : selectChild2P) != null && ((child is UIPackSellArea) || (child is UIPackPlayerInfo)))
        {
            return false;
        }

        return true;
    }

    #endregion 检查高亮是否符合条件

    #region 道具升级的特效

    /// <summary>
    /// Ignored while the screen is hidden. Deactivating before reactivating makes the effect's
    /// enable-time behaviour run again even if it is already showing.
    /// </summary>
    private void LevelUp(BuffAddWeaponBuff buff, Vector3 pos)
    {
        if (!gameObject.activeInHierarchy) return;

        uiWeaponBuffLevelUp.SetActive(false);
        uiWeaponBuffLevelUp.SetActive(true);
        uiWeaponBuffLevelUp.transform.position = pos;
    }

    #endregion 道具升级的特效
}
