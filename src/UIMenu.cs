/*
 * Base for side menus whose buttons slide in from the left and out again, with controller
 * navigation and pointer selection sharing one highlighted index. Init wires every button in
 * allButtons, numbers it by its list position and stacks the shown ones. Subclasses add or remove
 * buttons by that number and receive it in OnButtonClick. Enabling runs MenuOn, which holds input
 * off for delayEnterDuration and then staggers the slide-in; MenuOff slides them out in reverse
 * and finally deactivates the object. Starting either animation stops the running one.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public abstract class UIMenu : UIBase
{
    /// <summary>
    /// Horizontal anchored positions for hidden and shown buttons; the vertical values feed
    /// UpdateLayout.
    /// </summary>
    [SerializeField] private float offX = -600;
    [SerializeField] private float onX = 80;
    [SerializeField] private float bottom = 80;
    [SerializeField] private float height = 150;
    [SerializeField] private float spacingY = 35;
    [SerializeField] private float delayEnterDuration;
    
    public AudioClip showButtonSound;
    /// <summary>
    /// Every button the menu can show; buttons holds the currently shown subset, sorted by Index.
    /// </summary>
    public List<SCButton> allButtons;
    
    private CanvasGroup menuCanvas;
    private Coroutine coroutine;
    /// <summary>
    /// Position inside buttons, not a button's Index; -1 means nothing is highlighted.
    /// </summary>
    private int index;

    protected bool Interactable { get; private set; }
    private List<SCButton> buttons = new List<SCButton>();
    
    public override void Init()
    {
        base.Init();
        
        // Unity overloads ==, so the missing component is tested with == rather than ??.
        menuCanvas = GetComponent<CanvasGroup>();
        if (menuCanvas == null) menuCanvas = gameObject.AddComponent<CanvasGroup>();
        
        for (var i = 0; i < allButtons.Count; i++)
        {
            SCButton button = allButtons[i];
            // Index is the fixed identity used by AddButton, RemoveButton and OnButtonClick,
            // whichever buttons are currently shown.
            button.Index = i;
            
            button.OnClick += () =>
            {
                // Selecting first makes OnUISubmit act on the clicked button rather than on the
                // previously highlighted one.
                OnSelect(button);
                OnUISubmit();
            };

            button.OnEnter += () =>
            {
                OnSelect(button);
            };
        }
        
        buttons.AddRange(allButtons);
        UpdateLayout();
    }

    protected override void OnEnable()
    {
        base.OnEnable();
        
        // Reset so no button is highlighted until the player navigates or points at one. From -1,
        // both NextItem and PreviousItem land on 0 after clamping.
        index = -1;
        MenuOn();
    }

    protected void AddButton(int index)
    {
        for (var i = 0; i < allButtons.Count; i++)
        {
            if (allButtons[i].Index == index && !buttons.Contains(allButtons[i]))
            {
                buttons.Add(allButtons[i]);
                allButtons[i].gameObject.SetActive(true);

                // Re-sorting keeps the on-screen order the same as the allButtons order, whenever
                // a button is re-added.
                buttons.Sort((x, y) => x.Index.CompareTo(y.Index));
                UpdateLayout();
                return;
            }
        }
    }
    
    protected void RemoveButton(int index)
    {
        for (var i = 0; i < buttons.Count; i++)
        {
            if (buttons[i].Index == index)
            {
                buttons[i].gameObject.SetActive(false);
                buttons.RemoveAt(i);
                UpdateLayout();
                return;
            }
        }
    }
    
    private void UpdateLayout()
    {
        for (var i = 0; i < buttons.Count; i++)
        {
            // Stacks from the bottom, so the first button is highest. With the defaults and three
            // buttons, i=0 gets y=80+75+2*185=525 and i=2 gets 155. X is offX, so a button placed
            // here stays hidden until the next slide-in.
            Vector2 targetPosU = new Vector2(offX, bottom + height/2 + (buttons.Count - i - 1) * (height + spacingY));
            buttons[i].GetComponent<RectTransform>().anchoredPosition = targetPosU;
        }
    }

    private void SetInteraction(bool value)
    {
        Interactable = value;
        if (menuCanvas != null)
        {
            menuCanvas.interactable = value;
        }

        for (int i = 0; i < buttons.Count; i++)
        {
            // Clears every highlight whenever input is switched on or off, so no highlight carries
            // across an animation.
            buttons[i].SetHighlighted(false);
        }
    }
    
    public override void OnUIVertical(bool isPositive)
    {
        if (!Interactable)
        {
            return;
        }
        
        if (isPositive)
        {
            if (TimeControl())
            {
                PreviousItem();
            }
        }
        else
        {
            if (TimeControl())
            {
                NextItem();
            }
        }
    }
    
    private void PreviousItem()
    {
        OnSelect(index - 1);
    }

    private void NextItem()
    {
        OnSelect(index + 1);
    }
    
    public override void OnUISubmit()
    {
        if (!Interactable)
        {
            return;
        }
        
        base.OnUISubmit();
        
        if (index < 0 || index >= buttons.Count)
        {
            return;
        }
        
        buttons[index].Pressed();
        // Passes the button's fixed Index, not its position in the shown list.
        OnButtonClick(buttons[index].Index);
    }
    
    private void OnSelect(SCButton button)
    {
        for (var i = 0; i < buttons.Count; i++)
        {
            if (buttons[i] == button)
            {
                OnSelect(i);
                return;
            }
        }
    }

    public void OnSelect(int newIndex)
    {
        if (!Interactable)
        {
            return;
        }
        
        // Moves past either end stop at the first or last button instead of wrapping.
        index = Mathf.Clamp(newIndex, 0, buttons.Count - 1);

        for (int i = 0; i < buttons.Count; i++)
        {
            buttons[i].SetHighlighted(i == index);
        }
    }
    
    public void MenuOff()
    {
        SetInteraction(false);
        
        if (coroutine != null)
        {
            StopCoroutine(coroutine);
        }

        coroutine = StartCoroutine(OffCoroutine());
    }

    private IEnumerator OffCoroutine()
    {
        float duration = 0.2f;
        float offsetDuration = 0.075f;
        
        // Runs in reverse order, so the lowest button leaves first. Each button is snapped to onX
        // before tweening, so an interrupted slide-in still leaves from the shown position.
        for (var i = buttons.Count - 1; i >= 0; i--)
        {
            var item = buttons[i];
            var rectTransform = item.GetComponent<RectTransform>();
            rectTransform.anchoredPosition = new Vector2(onX, rectTransform.anchoredPosition.y);
            // SetUpdate(true) and the realtime waits keep the animation running while timeScale is
            // zero.
            rectTransform.DOAnchorPosX(offX, duration).SetEase(Ease.InBack).SetUpdate(true);
            
            SFXManager.SharedInstance.PlayUISound(showButtonSound);
            yield return new WaitForSecondsRealtime(offsetDuration);
        }

        // Waits for the last tween to finish before hiding the menu.
        yield return new WaitForSecondsRealtime(duration);
        gameObject.SetActive(false);
    }
    
    
    public void MenuOn()
    {
        if (coroutine != null)
        {
            // Stopping a running MenuOff here also cancels its final SetActive(false).
            StopCoroutine(coroutine);
        }
        
        coroutine = StartCoroutine(OnCoroutine());
    }
    
    private IEnumerator OnCoroutine()
    {
        for (var i = 0; i < buttons.Count; i++)
        {
            var item = buttons[i];
            var rectTransform = item.GetComponent<RectTransform>();
            rectTransform.anchoredPosition = new Vector2(offX, rectTransform.anchoredPosition.y);
        }
        
        SetInteraction(false);
        // Input stays off during the delay and is turned on before the buttons start sliding in.
        yield return new WaitForSecondsRealtime(delayEnterDuration);
        SetInteraction(true);
        
        float duration = 0.2f;
        float offsetDuration = 0.075f;
        
        for (var i = 0; i < buttons.Count; i++)
        {
            var item = buttons[i];
            var rectTransform = item.GetComponent<RectTransform>();
            rectTransform.DOAnchorPosX(onX, duration).SetEase(Ease.OutBack).SetUpdate(true);
            
            SFXManager.SharedInstance.PlayUISound(showButtonSound);
            yield return new WaitForSecondsRealtime(offsetDuration);
        }
    }

    /// <summary>
    /// Receives the Index assigned in Init for the pressed button.
    /// </summary>
    public abstract void OnButtonClick(int index);
}
