/*
 * Counts kills made in quick succession and turns each finished combo into coins shared among the
 * players. Each counted kill raises the count and restarts a timer that Update advances only while
 * the count is nonzero; after four seconds with no kill, CountEnd pays out and resets the count.
 * Game prepare and game end events reset the count and show or hide the whole counter.
 */
using UnityEngine;
using NorbeVex;
using TMPro;
using Mirror;
using System.Timers;

public class UIComboCounter : MonoBehaviour
{
    public GameObject comboUI;
    public GameObject addCoinUI;
    public TextMeshProUGUI comboCount;
    public TextMeshProUGUI coinCount;

    private float endTime = 4;

    private float timer;

    private int count;


    /// <summary>
    /// Listeners are added here and removed only in OnDestroy, so they keep working while the
    /// object is inactive, which lets OnGamePrepair switch it back on.
    /// </summary>
    private void Awake()
    {
        EventDispatcher.Instance.AddListener<CreatureDeadBeforeEvent>(OnCreatureDeadBefore);
        EventDispatcher.Instance.AddListener<GamePrepairEvent>(OnGamePrepair);
        EventDispatcher.Instance.AddListener<GameEndEvent>(OnGameEnd);

    }


    private void OnDestroy()
    {
        EventDispatcher.Instance.RemoveListener<CreatureDeadBeforeEvent>(OnCreatureDeadBefore);
        EventDispatcher.Instance.RemoveListener<GamePrepairEvent>(OnGamePrepair);
        EventDispatcher.Instance.RemoveListener<GameEndEvent>(OnGameEnd);
    }


    private void OnEnable()
    {
        comboUI.SetActive(false);
        addCoinUI.SetActive(false);
    }

    private void Update()
    {

        if (count == 0)
            return;

        timer += Time.deltaTime;
        if (timer > endTime)
        {
            CountEnd();

        }

    }

    private void OnCreatureDeadBefore(CreatureDeadBeforeEvent e)
    {

        var logicManager = GameManager.GetManager<LogicManager>();
        if (logicManager.IsBossRush()) return;

        // Only kills of non-minion creatures count, and boss rush earns no combos at all.
        if (e.isKilled && !e.creature.isMinoin)
        {
            CountPlus();
        }
    }

    public void CountPlus()
    {
        timer = 0;
        count++;
        comboCount.text = "" + count;
        // A single kill shows nothing; from the second kill on, switching the combo UI off and on
        // again makes it go through enable again on every kill.
        if (count > 1)
        {
            addCoinUI.SetActive(false);
            comboUI.SetActive(false);
            comboUI.SetActive(true);
        }
    }

    public void CountEnd()
    {

        var playerList = GameManager.GetManager<LogicManager>().GetPlayers();

        var gold = GetCoin(count);

        if (gold > 0)

        {
            foreach (var player in playerList)
            {
                // Integer division: 50 coins with three players gives each player 16.
                player.creature.Coin += gold / playerList.Count;
            }

            coinCount.text = "+" + gold;
            comboUI.SetActive(false);
            addCoinUI.SetActive(true);
        }
        count = 0;
    }

    /// <summary>
    /// Counts above nine pay 24 per full block of nine plus the table value of the remainder; for
    /// 20 kills that is 2 * 24 + GetCoin(2) = 50.
    /// </summary>
    private int GetCoin(int count)
    {

        switch (count)
        {
            case 0: return 0;
            case 1: return 0;
            case 2: return 2;
            case 3: return 4;
            case 4: return 6;
            case 5: return 8;
            case 6: return 12;
            case 7: return 16;
            case 8: return 20;
            case 9: return 24;
            default: return count / 9 * 24 + GetCoin(count % 9);
        }


    }
    private void OnGamePrepair(GamePrepairEvent e)
    {
        count = 0;
        gameObject.SetActive(true);
    }

    private void OnGameEnd(GameEndEvent e)
    {
        count = 0;
        gameObject.SetActive(false);
    }
}
