/*
 * Boss health and shield bars. SetBoss subscribes to the creature's HP and shield change events,
 * and each change resizes the matching bar's width. Global pause, resume and test-hide events
 * toggle the whole canvas, while game over or the boss's death destroys the object. Listeners
 * added in Start and the creature subscriptions are removed in OnDestroy.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIBossHp : MonoBehaviour
{
    public Image hpBar;
    public Image shieldBar;

    private CreatureObject target;

    private Canvas curCanvas;

    private float hpWidthMax;
    
    void Start()
    {
        curCanvas = GetComponent<Canvas>();
        //记录最大宽度
        if (hpWidthMax == 0)
        {
            hpWidthMax = hpBar.rectTransform.rect.width;
        }
        NorbeVex.EventDispatcher.Instance.AddListener<NorbeVex.GamePauseEvent>(OnGamePause);
        NorbeVex.EventDispatcher.Instance.AddListener<NorbeVex.GameResumeEvent>(OnGameResume);
        NorbeVex.EventDispatcher.Instance.AddListener<NorbeVex.GameOverEvent>(OnGameOver);
        NorbeVex.EventDispatcher.Instance.AddListener<NorbeVex.UITestHideEvent>(OnUITestHide);
    }

    void OnDestroy()
    {
        NorbeVex.EventDispatcher.Instance.RemoveListener<NorbeVex.GamePauseEvent>(OnGamePause);
        NorbeVex.EventDispatcher.Instance.RemoveListener<NorbeVex.GameResumeEvent>(OnGameResume);
        NorbeVex.EventDispatcher.Instance.RemoveListener<NorbeVex.GameOverEvent>(OnGameOver);
        NorbeVex.EventDispatcher.Instance.RemoveListener<NorbeVex.UITestHideEvent>(OnUITestHide);
        if (target != null)
        {
            target.OnHPChanged -= OnHpChanged;
            target.OnShieldChanged -= OnShieldChanged;
        }
    }

    //太极眼关触发
    void OnGamePause(NorbeVex.GamePauseEvent e)
    {
        curCanvas.enabled = false;
    }
    //太极眼关相反操作
    void OnGameResume(NorbeVex.GameResumeEvent e)
    {
        curCanvas.enabled = true;
    }
    
    private void OnGameOver(NorbeVex.GameOverEvent e)
    {
        Destroy(gameObject);
    }
    
    private void OnUITestHide(NorbeVex.UITestHideEvent e)
    {
        // Test-hide turns the canvas off when isHide is set and back on otherwise.
        if (e.isHide)
            curCanvas.enabled = false;
        else
            curCanvas.enabled = true;
    }

    /// <summary>
    /// The handlers added here are removed in OnDestroy through the stored target.
    /// </summary>
    public void SetBoss(CreatureObject boss)
    {
        target = boss;
        target.OnHPChanged += OnHpChanged;
        target.OnShieldChanged += OnShieldChanged;
    }

    void OnHpChanged(float CurrentHp, float HpMax)
    {
        // A change can arrive before Start has run, so the full width is captured here as well.
        if (hpWidthMax == 0)
        {
            hpWidthMax = hpBar.rectTransform.rect.width;
        }
        // Width follows the HP fraction but never drops below 80 units: on a 400-wide bar, 50/100
        // HP gives 200, and 10/100 gives 40, which is raised to 80.
        float x = Mathf.Clamp(CurrentHp / HpMax * hpWidthMax, 80, hpWidthMax);
        hpBar.rectTransform.sizeDelta = new Vector2(x, hpBar.rectTransform.rect.height);

    }
    
    private void OnShieldChanged(float CurrentShield, float ShieldMax)
    {
        if (shieldBar != null)
        {
            // The shield bar is sized against the HP bar's full width, and it is hidden whenever
            // the shield is 0.
            float x = Mathf.Clamp(CurrentShield / ShieldMax * hpWidthMax, 80, hpWidthMax);
            shieldBar.rectTransform.sizeDelta = new Vector2(x, shieldBar.rectTransform.rect.height);
            shieldBar.gameObject.SetActive(CurrentShield > 0);
        }
    }

    void Update()
    {
        // Once the boss is no longer alive the display is destroyed, and OnDestroy then removes
        // its listeners.
        if (!target.isAlive)
        {
            Destroy(gameObject);
        }
    }
}
