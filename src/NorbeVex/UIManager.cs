using System;
using System.Collections.Generic;
using Rewired;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Object = UnityEngine.Object;

namespace NorbeVex
{
    /// <summary>
    /// Opens and closes the game's windows and world panels, keeps the stack of open windows and
    /// sends them the UI input, and drives the shared HUD pieces (core counter, charge and reload
    /// bars, hurt numbers and flash, saving and unlock tips).
    /// A window or panel key names a prefab at Resources "UI/&lt;key&gt;". A window is made once,
    /// kept across scene loads and reused; a panel is made once per owner and goes with the scene.
    /// A missing prefab is logged once and the call does nothing.
    /// </summary>
    public class UIManager : IManager
    {
        private const string UIPath = "UI/";

        private const string KeyMessageWindow = "UIMessageWindow";
        private const string KeyPopupWindow = "UIPopupWindow";
        private const string KeyCoreCounter = "UICoreCounter";
        private const string KeyUnlockManualTip = "UIUnlockManualTip";
        private const string KeySavingTip = "UISavingTip";
        private const string KeyHurtFX = "UIHurtFX";
        private const string KeyPanelBossRushRecord = "PanelBossRushRecord";

        /// <summary>Pooled pieces, by resource path.</summary>
        private const string PathAccumulatorBar = UIPath + "AccumulatorBar";
        private const string PathReloadBar = UIPath + "ReloadBar";
        private const string PathHurtNumber = UIPath + "PanelHurtNumberItem";

        private const float SavingTipDuration = 2f;
        private const float HurtFXDuration = 0.5f;
        /// <summary>An axis counts as pushed beyond this, as the windows' own checks use.</summary>
        private const float AxisThreshold = 0.3f;

        /// <summary>Open windows, the newest last.</summary>
        private readonly List<UIBase> stack = new List<UIBase>();
        private readonly Dictionary<string, GameObject> uiObjects = new Dictionary<string, GameObject>();
        private readonly Dictionary<(string, InteractiveObject), GameObject> panels = new Dictionary<(string, InteractiveObject), GameObject>();
        private readonly Dictionary<CreatureObject, AccumulatorBar> accumulatorBars = new Dictionary<CreatureObject, AccumulatorBar>();
        private readonly Dictionary<PlayerObject, AccumulatorBar> reloadBars = new Dictionary<PlayerObject, AccumulatorBar>();
        private readonly Dictionary<CreatureObject, PanelHurtNumberItem> hurtNumbers = new Dictionary<CreatureObject, PanelHurtNumberItem>();
        private readonly HashSet<string> missingPrefabs = new HashSet<string>();

        private float savingTipTimer;
        private float hurtFXTimer;

        public void Init()
        {
            SceneManager.sceneLoaded += OnSceneLoaded;
            // The tab window is made now, hidden, so that its listeners hear the run's
            // preparation and room locks before it is first opened.
            GetUIObject(GlobalConstant.KeyUITab, true);
        }

        /// <summary>
        /// Destroys every window and HUD piece it made.
        /// </summary>
        public void Release()
        {
            SceneManager.sceneLoaded -= OnSceneLoaded;

            foreach (GameObject go in uiObjects.Values)
            {
                if (go != null)
                {
                    Object.Destroy(go);
                }
            }
            foreach (GameObject go in panels.Values)
            {
                if (go != null)
                {
                    Object.Destroy(go);
                }
            }
            uiObjects.Clear();
            panels.Clear();
            accumulatorBars.Clear();
            reloadBars.Clear();
            hurtNumbers.Clear();
            stack.Clear();
        }

        public void Update()
        {
            UpdateTimer(ref savingTipTimer, KeySavingTip);
            UpdateTimer(ref hurtFXTimer, KeyHurtFX);

            DispatchInput();
        }

        #region Window stack
        /// <summary>
        /// The window that receives UI input: the one opened last that is still open, or null when
        /// none is.
        /// </summary>
        public UIBase TopUI
        {
            get
            {
                for (int i = stack.Count - 1; i >= 0; i--)
                {
                    if (stack[i] != null)
                    {
                        return stack[i];
                    }
                    stack.RemoveAt(i);
                }
                return null;
            }
        }

        /// <summary>
        /// Puts the window on top; a window already on the stack moves to the top.
        /// </summary>
        public void Push(UIBase ui)
        {
            stack.Remove(ui);
            stack.Add(ui);
        }

        /// <summary>
        /// Takes the window off the stack wherever it is, so the one below becomes the top again.
        /// </summary>
        public void Pop(UIBase ui)
        {
            stack.Remove(ui);
        }

        /// <summary>
        /// Sends the top window the UI actions of its operable players (every player when it names
        /// none). Horizontal and vertical are sent every frame the axis is pushed, since windows
        /// throttle them with TimeControl; submit and cancel on release, and next once per push.
        /// Input stops for the frame once the top window changes.
        /// </summary>
        private void DispatchInput()
        {
            if (!ReInput.isReady)
            {
                return;
            }

            UIBase top = TopUI;
            if (top == null || !top.isActiveAndEnabled)
            {
                return;
            }

            IList<Player> players = top.operablePlayers != null ? (IList<Player>)top.operablePlayers : ReInput.players.AllPlayers;

            float horizontal = 0f, vertical = 0f;
            int next = 0;
            bool submit = false, cancel = false;
            foreach (Player player in players)
            {
                if (player == null)
                {
                    continue;
                }

                if (horizontal == 0f)
                {
                    horizontal = Pushed(player.GetAxis("UIHorizontal"));
                }
                if (vertical == 0f)
                {
                    vertical = Pushed(player.GetAxis("UIVertical"));
                }
                if (next == 0 && Pushed(player.GetAxisPrev("UINext")) == 0f)
                {
                    next = (int)Pushed(player.GetAxis("UINext"));
                }
                submit |= player.GetButtonUp("UISubmit");
                cancel |= player.GetButtonUp("UICancel");
            }

            if (horizontal != 0f)
            {
                top.OnUIHorizontal(horizontal > 0f);
            }
            if (vertical != 0f && TopUI == top)
            {
                top.OnUIVertical(vertical > 0f);
            }
            if (next != 0 && TopUI == top)
            {
                top.OnUINext(next > 0);
            }
            if (submit && TopUI == top)
            {
                top.OnUISubmit();
            }
            if (cancel && TopUI == top)
            {
                top.OnUICancel();
            }
        }

        /// <summary>1 or -1 when the axis is pushed past the threshold that way, else 0.</summary>
        private static float Pushed(float axis)
        {
            if (axis > AxisThreshold)
            {
                return 1f;
            }
            if (axis < -AxisThreshold)
            {
                return -1f;
            }
            return 0f;
        }
        #endregion

        #region Windows
        /// <summary>
        /// Shows the window; it is made from its prefab on first use.
        /// </summary>
        public void OpenUIWindow(string key)
        {
            GameObject window = GetUIObject(key, false);
            if (window != null)
            {
                window.SetActive(true);
            }
        }

        public void CloseUIWindow(string key)
        {
            GameObject window;
            if (uiObjects.TryGetValue(key, out window) && window != null)
            {
                window.SetActive(false);
            }
        }

        /// <summary>
        /// A message with one button; confirming or cancelling both run onYes.
        /// </summary>
        public void OpenMessageWindow(string mainTerm, string subTerm, Action onYes)
        {
            GameObject window = GetUIObject(KeyMessageWindow, false);
            if (window == null)
            {
                return;
            }
            window.GetComponent<UIMessageWindow>().Setup(mainTerm, subTerm, onYes);
        }

        /// <summary>
        /// A yes/no question: button 1 runs onYes, button 0 and cancel only close. highlightIndex
        /// is the button selected first.
        /// </summary>
        public void OpenPopupWindow(string mainTerm, string subTerm, Action onYes, int highlightIndex = 0)
        {
            GameObject window = GetUIObject(KeyPopupWindow, false);
            if (window == null)
            {
                return;
            }
            window.GetComponent<UIPopupWindow>().Setup(mainTerm, subTerm, onYes, highlightIndex);
        }

        /// <summary>
        /// The single instance of the UI prefab "UI/key", made on first use and kept across scene
        /// loads. With hide, a new instance starts hidden. Null when the prefab is missing.
        /// </summary>
        private GameObject GetUIObject(string key, bool hide)
        {
            GameObject go;
            if (uiObjects.TryGetValue(key, out go) && go != null)
            {
                return go;
            }

            GameObject prefab = LoadPrefab(UIPath + key);
            if (prefab == null)
            {
                return null;
            }

            go = Object.Instantiate(prefab);
            go.name = key;
            Object.DontDestroyOnLoad(go);
            if (hide)
            {
                go.SetActive(false);
            }
            uiObjects[key] = go;
            return go;
        }

        private GameObject LoadPrefab(string path)
        {
            GameObject prefab = Resources.Load<GameObject>(path);
            if (prefab == null)
            {
                LogMissing(path);
            }
            return prefab;
        }

        private void LogMissing(string path)
        {
            if (missingPrefabs.Add(path))
            {
                Debug.LogError("UIManager: no UI prefab at Resources/" + path);
            }
        }
        #endregion

        #region Panels
        /// <summary>
        /// Shows the owner's panel of this kind at a world position and hands it the data: a
        /// player to a button prompt (PanelTip), a text to a bubble (PanelBubbleMessage), a pair
        /// of weapons (offered, in hand) to the panel's UIWeaponInfo cards, and a number (a price)
        /// to its text. Opening it again only moves it and hands over the new data.
        /// </summary>
        public void OpenUIPanel(string key, InteractiveObject owner, Vector3 pos, object data)
        {
            GameObject panel = GetPanel(key, owner);
            if (panel == null)
            {
                return;
            }

            panel.transform.position = pos;
            panel.SetActive(true);

            if (data is PlayerObject player)
            {
                PanelTip tip = panel.GetComponentInChildren<PanelTip>(true);
                if (tip != null)
                {
                    tip.Setup(player);
                }
            }
            else if (data is ITextRead text)
            {
                PanelBubbleMessage bubble = panel.GetComponentInChildren<PanelBubbleMessage>(true);
                if (bubble != null)
                {
                    bubble.ShowPanel(text, owner, pos, false);
                }
            }
            else if (data is KeyValuePair<Weapon, Weapon> pair)
            {
                UIWeaponInfo[] infos = panel.GetComponentsInChildren<UIWeaponInfo>(true);
                if (infos.Length > 0)
                {
                    infos[0].UpdateWeaponInfo(pair.Key);
                }
                // The second card compares with the weapon in hand and hides with none.
                if (infos.Length > 1)
                {
                    infos[1].gameObject.SetActive(pair.Value != null);
                    infos[1].UpdateWeaponInfo(pair.Value);
                }
            }
            else if (data is int number)
            {
                Text numberText = panel.GetComponentInChildren<Text>(true);
                if (numberText != null)
                {
                    numberText.text = number.ToString();
                }
            }
        }

        public void CloseUIPanel(string key, InteractiveObject owner)
        {
            GameObject panel;
            if (panels.TryGetValue((key, owner), out panel) && panel != null)
            {
                panel.SetActive(false);
            }
        }

        private GameObject GetPanel(string key, InteractiveObject owner)
        {
            GameObject panel;
            if (panels.TryGetValue((key, owner), out panel) && panel != null)
            {
                return panel;
            }

            GameObject prefab = LoadPrefab(UIPath + key);
            if (prefab == null)
            {
                return null;
            }

            panel = Object.Instantiate(prefab);
            panel.name = key;
            panels[(key, owner)] = panel;
            return panel;
        }

        /// <summary>
        /// The lock prompt of a character NPC (unlock condition and price); an unlocked character
        /// needs none, so its prompt stays hidden. The price shown is the character's config
        /// price, which the caller passes too.
        /// </summary>
        public void ShowUnlockPlayerTip(Character character, bool isUnlock, int price, NPCCharacter npc, Vector3 pos)
        {
            GameObject panel = GetPanel(GlobalConstant.KeyPanelUnlockPlayerTip, npc);
            if (panel == null)
            {
                return;
            }

            panel.transform.position = pos;
            panel.SetActive(true);
            UIPlayerSelectPrompt prompt = panel.GetComponentInChildren<UIPlayerSelectPrompt>(true);
            if (prompt != null)
            {
                prompt.SetValue(!isUnlock, character);
            }
        }

        public void HideUnlockPlayerTip(NPCCharacter npc)
        {
            CloseUIPanel(GlobalConstant.KeyPanelUnlockPlayerTip, npc);
        }

        /// <summary>
        /// Shows the Boss Rush record of a team the size of the current one at a world position:
        /// the hard-mode stars, if any, and the time, e.g. "3★ 02:05:50". Without a record nothing
        /// is shown.
        /// </summary>
        public void BossRushRecordShow(Vector3 pos)
        {
            int teamSize = Mathf.Max(1, GameManager.GetManager<LogicManager>().GetCharacters().Count);

            float time;
            Character[] characters;
            int star;
            GameManager.GetManager<DataManager>().GetBossRushRecord(teamSize, out time, out characters, out star);

            if (time == 0)
            {
                BossRushRecordHide();
                return;
            }

            string record = (star > 0 ? star + "★ " : "") + GlobalFunction.TimeToStringSpecial(time);
            OpenUIPanel(KeyPanelBossRushRecord, null, pos, new TextRead(record));
        }

        public void BossRushRecordHide()
        {
            CloseUIPanel(KeyPanelBossRushRecord, null);
        }
        #endregion

        #region Core counter
        /// <summary>
        /// Shows the core counter for a caller; it stays up until every key shown is hidden again.
        /// </summary>
        public void FruitCoreShow(string key)
        {
            UICoreCounter counter = GetCoreCounter();
            if (counter != null)
            {
                counter.Show(key);
            }
        }

        public void FruitCoreHide(string key)
        {
            UICoreCounter counter = GetCoreCounter();
            if (counter != null)
            {
                counter.Hide(key);
            }
        }

        /// <summary>
        /// Plays the counter's "not enough cores" animation.
        /// </summary>
        public void FruitCoreNotEnough()
        {
            UICoreCounter counter = GetCoreCounter();
            if (counter != null)
            {
                counter.CoreNotEnough();
            }
        }

        private UICoreCounter GetCoreCounter()
        {
            GameObject go = GetUIObject(KeyCoreCounter, true);
            return go != null ? go.GetComponent<UICoreCounter>() : null;
        }
        #endregion

        #region Charge and reload bars
        /// <summary>
        /// A charge bar following the creature, filling over maxTime in maxLevel steps. A bar
        /// already running for the creature is ended first.
        /// </summary>
        public void ShowAccumulatorBar(CreatureObject creature, float maxTime, int maxLevel, bool isDisplay)
        {
            if ((object)creature == null)
            {
                return;
            }
            EndAccumulatorBar(creature);

            AccumulatorBar bar = TakeBar(PathAccumulatorBar);
            if (bar == null)
            {
                return;
            }

            creature.AttachFollowUI(bar.gameObject);
            accumulatorBars[creature] = bar;
            bar.OnPutBack += () => ForgetBar(accumulatorBars, creature, bar);
            bar.Begin(maxTime, maxLevel, isDisplay);
        }

        /// <summary>
        /// Ends the creature's charge bar and returns the charge level it reached; 0 when none is
        /// running.
        /// </summary>
        public int EndAccumulatorBar(CreatureObject creature)
        {
            return EndBar(accumulatorBars, creature);
        }

        /// <summary>
        /// A bar following the player that fills over the reload time.
        /// </summary>
        public void ShowReloadBar(PlayerObject player, float duration)
        {
            if ((object)player == null)
            {
                return;
            }
            EndReloadBar(player);

            AccumulatorBar bar = TakeBar(PathReloadBar);
            if (bar == null)
            {
                return;
            }

            player.AttachFollowUI(bar.gameObject);
            reloadBars[player] = bar;
            bar.OnPutBack += () => ForgetBar(reloadBars, player, bar);
            bar.Begin(duration, 1, true);
        }

        public void EndReloadBar(PlayerObject player)
        {
            EndBar(reloadBars, player);
        }

        private AccumulatorBar TakeBar(string path)
        {
            GameObject go = PoolManager.SharedInstance.GetEntity(path);
            AccumulatorBar bar = go.GetComponent<AccumulatorBar>();
            if (bar == null)
            {
                LogMissing(path);
                PoolManager.SharedInstance.PutBackEntity(go);
            }
            return bar;
        }

        private static int EndBar<T>(Dictionary<T, AccumulatorBar> bars, T owner) where T : CreatureObject
        {
            AccumulatorBar bar;
            if ((object)owner == null || !bars.TryGetValue(owner, out bar))
            {
                return 0;
            }
            bars.Remove(owner);
            return bar != null ? bar.End() : 0;
        }

        /// <summary>
        /// A bar put back to the pool is dropped, unless the owner has a newer one by then.
        /// </summary>
        private static void ForgetBar<T>(Dictionary<T, AccumulatorBar> bars, T owner, AccumulatorBar bar) where T : CreatureObject
        {
            AccumulatorBar current;
            if (bars.TryGetValue(owner, out current) && current == bar)
            {
                bars.Remove(owner);
            }
        }
        #endregion

        #region Hurt feedback
        /// <summary>
        /// A damage number over the creature. Each creature has one number item, which shows the
        /// queued hits one after another.
        /// </summary>
        public void ShowHurtNumber(CreatureObject creature, float num, bool isCrit, DamageAttribute attribute)
        {
            if (creature == null)
            {
                return;
            }

            PanelHurtNumberItem item;
            if (!hurtNumbers.TryGetValue(creature, out item) || item == null)
            {
                GameObject go = PoolManager.SharedInstance.GetEntity(PathHurtNumber);
                item = go.GetComponent<PanelHurtNumberItem>();
                if (item == null)
                {
                    LogMissing(PathHurtNumber);
                    PoolManager.SharedInstance.PutBackEntity(go);
                    return;
                }

                PanelHurtNumberItem newItem = item;
                hurtNumbers[creature] = newItem;
                newItem.OnPutBack += () =>
                {
                    PanelHurtNumberItem current;
                    if (hurtNumbers.TryGetValue(creature, out current) && current == newItem)
                    {
                        hurtNumbers.Remove(creature);
                    }
                };
            }

            item.Push(creature.Center.position, num, isCrit, attribute);
        }

        /// <summary>
        /// Flashes the screen when the local player is hurt; the flash restarts on every hit and
        /// hides HurtFXDuration seconds after the last.
        /// </summary>
        public void ShowHurtFX()
        {
            if (ShowRestarted(KeyHurtFX))
            {
                hurtFXTimer = HurtFXDuration;
            }
        }
        #endregion

        #region Tips
        /// <summary>
        /// Shows the saving sign for SavingTipDuration seconds of real time.
        /// </summary>
        public void ShowSavingTip()
        {
            if (ShowRestarted(KeySavingTip))
            {
                savingTipTimer = SavingTipDuration;
            }
        }

        /// <summary>
        /// The pop-up for a newly unlocked creature, weapon or achievement.
        /// </summary>
        public void OpenUnlockManualTip(string key)
        {
            GameObject go = GetUIObject(KeyUnlockManualTip, true);
            if (go != null)
            {
                go.GetComponent<UIUnlockManualTip>().Show(key);
            }
        }

        /// <summary>
        /// Shows the piece, turning it off first so its animation starts over. False when its
        /// prefab is missing.
        /// </summary>
        private bool ShowRestarted(string key)
        {
            GameObject go = GetUIObject(key, true);
            if (go == null)
            {
                return false;
            }
            go.SetActive(false);
            go.SetActive(true);
            return true;
        }

        /// <summary>
        /// Counts a piece's display time down in real time, so it also ends while paused, and hides
        /// it at zero.
        /// </summary>
        private void UpdateTimer(ref float timer, string key)
        {
            if (timer <= 0)
            {
                return;
            }

            timer -= Time.unscaledDeltaTime;
            if (timer <= 0)
            {
                GameObject go;
                if (uiObjects.TryGetValue(key, out go) && go != null)
                {
                    go.SetActive(false);
                }
            }
        }
        #endregion

        /// <summary>
        /// The objects the previous scene held are gone: their panels, bars and hurt numbers are
        /// dropped, and the core counter, whose callers went with them, is closed.
        /// </summary>
        private void OnSceneLoaded(Scene scene, LoadSceneMode mode)
        {
            if (mode != LoadSceneMode.Single)
            {
                return;
            }

            var deadPanels = new List<(string, InteractiveObject)>();
            foreach (var pair in panels)
            {
                if (pair.Value == null || ((object)pair.Key.Item2 != null && pair.Key.Item2 == null))
                {
                    deadPanels.Add(pair.Key);
                }
            }
            foreach (var key in deadPanels)
            {
                if (panels[key] != null)
                {
                    Object.Destroy(panels[key]);
                }
                panels.Remove(key);
            }

            EndDeadBars(accumulatorBars);
            EndDeadBars(reloadBars);

            var deadCreatures = new List<CreatureObject>();
            foreach (var pair in hurtNumbers)
            {
                if (pair.Key == null)
                {
                    deadCreatures.Add(pair.Key);
                }
            }
            foreach (CreatureObject creature in deadCreatures)
            {
                hurtNumbers.Remove(creature);
            }

            GameObject counter;
            if (uiObjects.TryGetValue(KeyCoreCounter, out counter) && counter != null)
            {
                counter.GetComponent<UICoreCounter>().ClearHideValue();
            }
        }

        private static void EndDeadBars<T>(Dictionary<T, AccumulatorBar> bars) where T : CreatureObject
        {
            var dead = new List<T>();
            foreach (var pair in bars)
            {
                if (pair.Key == null)
                {
                    dead.Add(pair.Key);
                }
            }
            foreach (T owner in dead)
            {
                EndBar(bars, owner);
            }
        }
    }
}
