/*
 * Achievement book screen. Init builds one grid cell per configured achievement under the stamp
 * page, and each enable refreshes every cell, counts the finished ones for the cover percentage
 * and picks a cover sprite. Selecting a cell, by click or directional input, fills the detail
 * panel with its sprite, localized title and content terms and progress, then moves and pops the
 * highlight. Whether the book is open is kept in isOpen and mirrored to the Animator's "Open"
 * bool. In single-player the game is paused while the screen is enabled and resumed when it is
 * disabled.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using I2.Loc;
using Rewired;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using NorbeVex;
using Vector2 = UnityEngine.Vector2;
using Vector3 = UnityEngine.Vector3;

public class UIAchievement : UIBase
{
    /// <summary>
    /// 印记页区域和预制件
    /// </summary>
    public RectTransform stampPage;
    public GameObject itemPrefab;

    /// <summary>
    /// 图鉴选中效果
    /// </summary>
    public GameObject highlight;
    public Image highlightImage;

    [Header("详情")]
    public Image stampImage;
    public Localize stampTitle;
    public Localize stampContent;
    public GameObject progress;
    public UITileBar progressBar;
    public TextMeshProUGUI progressText;
    
    public AudioClip highlightSound;
    
    [Header("首页")]
    public Button coverButton;
    public Image coverProgressImage;
    public TextMeshProUGUI coverProgressText;
    public Sprite[] sprites;
    public Image image;

    public DOTweenAnimation selectDTA;

    public Button[] backButtons;

    private List<UIAchievementItem> itemList = new List<UIAchievementItem>();

    private bool isOpen;
    private Animator animator;
    private int index;
    
    /// <summary>
    /// Vertical navigation moves by this many cells, treating the grid as rows of six.
    /// </summary>
    private readonly int rowCount = 6;
    
    public override void Init()
    {
        base.Init();
        animator = GetComponent<Animator>();
        
        List<AchievementDefine> achievements = new List<AchievementDefine>();
        achievements.AddRange(GameManager.GetManager<DataManager>().config.Achievement); 

        for (int i = 0; i < achievements.Count; i++)
        {
            // Copied on each iteration so every click listener captures its own index; the loop
            // variable is shared across iterations.
            int index = i;
            //构造印记预制件
            UIAchievementItem item = Instantiate(itemPrefab, stampPage).GetComponent<UIAchievementItem>();
            // (i + i / 6) % 2 alternates dark and light lock sprites in a checkerboard on a
            // six-wide grid: i=0 gives 0 (dark), i=5 gives 5 (light), i=6 gives 6+1=7 (light), i=7
            // gives 8 (dark), so each row starts on the shade the previous row ended with.
            item.image.sprite = Resources.Load<Sprite>("Textures/Achievements/" + ((i + i / 6) % 2 == 0 ? "stamp_lock_dark" : "stamp_lock"));
            // Setup refreshes the cell, replacing the lock sprite with the achievement's own
            // sprite if it is already finished.
            item.Setup(achievements[i]);
            item.GetComponent<Button>().onClick.AddListener(()=>SelectItem(index));
            itemList.Add(item);
        }
        
        //绑定按钮效果
        coverButton.onClick.AddListener(() =>
        {
            if (!isOpen)
            {
                OpenBook();
            }
        });

        foreach (Button button in backButtons)
        {
            button.onClick.AddListener(() =>
            {
                Close();
            });
        }
    }

    protected override void OnEnable()
    {
        base.OnEnable();
        //计算获取进度
        int progress = 0;
        foreach (var item in itemList)
        {
            item.UpdateData();
            if (item.isFinished)
            {
                progress++;
            }
        }

        //更新进度条
        float percent = (float)progress / itemList.Count;
        coverProgressText.text = (percent * 100f).ToString("0");
        coverProgressImage.fillAmount = percent;
        // Picks the cover sprite by progress bucket, never below index 0: with 4 sprites, 0.25
        // gives 1-1=0, 0.6 gives 2-1=1 and 1.0 gives 4-1=3.
        image.sprite = sprites[Mathf.Max(0,(int)(percent * sprites.Length)-1)];
        
        //选中第一个图鉴
        SelectItem(0);
        // The same string key is passed to ResumeGame in OnDisable, so each pause here is matched
        // by that resume.
        if (JRNetworkManager.Instance.IsSinglePlayer)
        {
            GameManager.GetManager<LogicManager>().PauseGame("UIAchievement");
        }
    }
    
    protected override void OnDisable()
    {
        base.OnDisable();
        if (JRNetworkManager.Instance.IsSinglePlayer)
        {
            GameManager.GetManager<LogicManager>().ResumeGame("UIAchievement");
        }
    }
    
    //要先OnEnable，再选中第一个图鉴
    private IEnumerator Start()
    {
        yield return 0;
        SelectItem(0);
    }

    public void OpenBook()
    {
        animator.SetBool("Open", true);
        isOpen = true;
    }
    
    public void CloseBook()
    {
        animator.SetBool("Open", false);
        isOpen = false;
    }

    public override void OnUIVertical(bool isPositive)
    {
        base.OnUIVertical(isPositive);
        // TimeControl lets a held direction move the selection at most once every 0.2 seconds of
        // real time.
        if (TimeControl())
        {
            // Positive vertical input moves up a row; adding Count before % keeps the result
            // non-negative, so with 30 cells, index 2 moving up gives (2-6+30)%30=26, as long as
            // Count is at least rowCount.
            int index = (this.index + (isPositive ? -rowCount : rowCount) + itemList.Count) % itemList.Count;
            SelectItem(index);
        }
    }

    public override void OnUIHorizontal(bool isPositive)
    {
        base.OnUIHorizontal(isPositive);
        if (TimeControl())
        {
            // Wraps at both ends: with 30 cells, left from index 0 gives (0-1+30)%30=29 and right
            // from 29 gives 0.
            int index = (this.index + (isPositive ? 1 : -1) + itemList.Count) % itemList.Count;
            SelectItem(index);
        }
    }

    private void SelectItem(int index)
    {
        this.index = index;
        AchievementManager achievementManager = GameManager.GetManager<AchievementManager>();
        // The achievement type builds both localization terms and is the key for the tracked
        // progress.
        AchievementType type = itemList[index].define.AchievementType;
        
        stampImage.sprite = itemList[index].image.sprite;
        stampTitle.Term = "achievement_title_" + type.ToString();
        stampContent.Term = "achievement_content_" + type.ToString();
        stampContent.Term = "achievement_content_" + type.ToString();
        
        //可能没有达成要求
        bool canFinish = itemList[index].define.Progress != 0;
        progress.SetActive(canFinish);
        if (canFinish)
        {
            // Progress is capped at the define's target, e.g. a tracked 7 of 5 shows 5/5, and a
            // finished cell shows max/max even when its tracked count is lower.
            int max = itemList[index].define.Progress;
            //条件隐藏的图鉴，在达成后要显示完整进度
            int cur = Mathf.Min(max, achievementManager.GetAchievementProgress(type));
            if (itemList[index].isFinished)
            {
                cur = max;
            }

            progressText.text = cur + "/" + max;
            progressBar.SetValue((float)cur / max);
        }

        //弹出效果
        highlight.transform.position = itemList[index].transform.position;
        // Resetting the scale first makes each selection replay the pop from 1 to 1.3 over 0.1
        // seconds; SetUpdate(true) runs the tween on unscaled time, so it still plays while the
        // game is paused.
        highlight.transform.localScale = Vector3.one;
        highlight.transform.DOScale(Vector3.one * 1.3f, 0.1f).SetUpdate(true);
        highlightImage.sprite = itemList[index].image.sprite;

        SFXManager.SharedInstance.PlayUISound(highlightSound);
        
        // Restarts the selection tween on every change of selection.
        selectDTA.DORestart();
    }

    public override void OnUISubmit()
    {
        base.OnUISubmit();
        if (!isOpen)
        {
            OpenBook();
        }
    }
    
    /// <summary>
    /// Cancel steps back one level: an open book is closed first, and only a closed book fires the
    /// Animator's "Close" trigger.
    /// </summary>
    public override void OnUICancel()
    {
        base.OnUICancel();
        if (isOpen)
        {
            CloseBook();
        }
        else
        {
            animator.SetTrigger("Close");
        }
       
    }

    public void Close()
    {
        // Deactivating runs OnDisable, which pops the screen from the UI manager, plays the close
        // sound and resumes a single-player game.
        gameObject.SetActive(false);
        isOpen = false;
    }
}
