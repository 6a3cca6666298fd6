/*
 * Times a charge in equal steps. Begin splits a total time into levels and shows the bar. Update
 * fills the slider each frame and moves the level marker whenever a step completes. End hides the
 * bar, hands it back to PoolManager and returns the level reached. OnPutBack fires once per End
 * and is then cleared.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class AccumulatorBar : MonoBehaviour
{
    public GameObject display;
    public DOTweenAnimation doTweenAnimation;
    public GameObject fullDisplay;
    public GameObject fx;
    public Image slider;
    public GameObject[] levels;
    public AudioSource audioSource;

    private int maxLevel = 0;
    private float maxTimeEachLevel;

    private int currentLevel;
    public int Level { get { return currentLevel; } }
    private float timer;
    private bool isDisplay;

    public event System.Action OnPutBack;

    private void Awake()
    {
        gameObject.SetActive(false);
    }

    public void Begin(float maxTime, int maxLevel = 1, bool isDisplay = true)
    {
        this.isDisplay = isDisplay;
        Reset();

        gameObject.SetActive(true);

        this.maxLevel = maxLevel;
        // Each level gets an equal share, so maxTime 3 with maxLevel 3 gives 1 second per level
        // and an audio pitch of 1.
        maxTimeEachLevel = maxTime / maxLevel;
        audioSource.pitch = 1f / maxTimeEachLevel;
    }

    public int End()
    {
        gameObject.SetActive(false);
        PoolManager.SharedInstance.PutBackEntity(gameObject);
        if (OnPutBack != null)
        {
            OnPutBack();
            OnPutBack = null;
        }

        return Level;
    }

    private void Reset()
    {
        gameObject.SetActive(false);
        doTweenAnimation.DOPlay();
        fullDisplay.SetActive(false);
        slider.fillAmount = 0;
        currentLevel = 0;
        timer = 0;
        display.SetActive(false);
        foreach(var go in levels)
        {
            go.SetActive(false);
        }

        fx.SetActive(true);
    }

    private void Update()
    {
        // Once the top level is reached, the timer stops and the full state stays shown.
        if (currentLevel >= maxLevel)
        {
            return;
        }

        timer += Time.deltaTime;
        // Fill is the time spent inside the current level: at 1.5 s with 1 s levels and
        // currentLevel 1, it is 0.5.
        slider.fillAmount = (timer - maxTimeEachLevel * currentLevel) / maxTimeEachLevel;

        if (slider.fillAmount >= 1)
        {
            levels[currentLevel].SetActive(false);
            ++currentLevel;
            // levels is indexed up to maxLevel, so it needs at least maxLevel + 1 entries.
            levels[currentLevel].SetActive(true);
            if (currentLevel < maxLevel)
            {
                slider.fillAmount = 0;
                audioSource.Play();
            } else
            {
                doTweenAnimation.DOPause();
                fullDisplay.SetActive(true);
                fx.SetActive(false);
            }
        }

        // The bar stays hidden for the first 0.15 s, then shows only if Begin asked for display.
        if (timer > 0.15f)
        {
            display.SetActive(isDisplay);
        }
        else
        {
            display.SetActive(false);
        }
    }
}
