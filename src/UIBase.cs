/*
 * Base class for menu screens. It initializes once, pushes itself onto the UI manager's stack when
 * enabled and pops itself when disabled, unless it is marked as a child, and offers empty
 * navigation hooks for subclasses to override. TimeControl throttles repeated input with two
 * independent 0.2-second real-time clocks, and on PS4 and Switch the objects in consoleHideList
 * are hidden.
 */
using System.Collections.Generic;
using Rewired;
using NorbeVex;
using UnityEngine;
using UnityEngine.SceneManagement;

public class UIBase : MonoBehaviour
{
    public AudioClip closeClip;
    
    protected UIManager uiManager;
    
    public List<Player> operablePlayers;

    private float lastStep;
    private float lastStep2;   
    
    private bool isInit;
    
    public bool IsChild { get; set; }

    public RectTransform[] consoleHideList;
    
    protected virtual void Awake()
    {
        // Awake runs before OnEnable, so uiManager is already set when OnEnable pushes the screen;
        // the flag stops Init running twice if it was called earlier.
        if (!isInit)
            Init();
        
        bool isEnable = true;
        // Objects listed in consoleHideList are hidden on PS4 and Switch and shown everywhere
        // else.
        if (Application.platform == RuntimePlatform.PS4 || Application.platform == RuntimePlatform.Switch)
            isEnable = false;

        foreach (var rectTransform in consoleHideList)
        {
            rectTransform.gameObject.SetActive(isEnable);
        }
    }

    public virtual void Init()
    {
        // Overrides must call base.Init so the flag and uiManager are set.
        isInit = true;
        uiManager = GameManager.GetManager<UIManager>();
    }

    protected virtual void OnEnable()
    {
        // Resetting both clocks means throttled input is refused for the first 0.2 seconds after
        // the screen opens.
        lastStep = lastStep2 = Time.realtimeSinceStartup;
        if (!IsChild)
        {
            uiManager.Push(this);
        }
        
    }

    protected virtual void OnDisable()
    {
        if (!IsChild)
        {
            uiManager.Pop(this);
        }
        if (closeClip != null)
        {
            SFXManager.SharedInstance.PlayUISound(closeClip);
        }
        
    }
    
    public virtual void OnUINext(bool isPositive)
    {
    }

    public virtual void OnUIVertical(bool isPositive)
    {
    }

    public virtual void OnUIHorizontal(bool isPositive)
    {
    }

    public virtual void OnUISubmit()
    {
    }

    public virtual void OnUICancel()
    {
    }

    /// <summary>
    /// Returns true at most once per 0.2 seconds of real time for the chosen clock and records the
    /// time only then, so it keeps working while the time scale is zero. Example: last step at
    /// 10.0, a call at 10.1 fails, a call at 10.25 passes and moves the clock to 10.25.
    /// </summary>
    public bool TimeControl(bool isFirst = true)
    {
        if (Time.realtimeSinceStartup - (isFirst ? lastStep : lastStep2) > 0.2f)
        {
            if (isFirst)
            {
                lastStep = Time.realtimeSinceStartup;
            }
            else
            {
                lastStep2 = Time.realtimeSinceStartup;
            }
            return true;
        }
        return false;
    }
}
