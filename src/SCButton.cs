using System;
using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// Menu button driven by the window that owns it: the window moves the highlight with navigation
/// input and calls Pressed when it acts on the button. A pointer click raises OnClick and a pointer
/// entering raises OnEnter; the owning window turns those into its own select and submit.
/// </summary>
public class SCButton : MonoBehaviour, IPointerClickHandler, IPointerEnterHandler
{
    /// <summary>Shown while the button is highlighted.</summary>
    public GameObject highlightObject;

    /// <summary>
    /// The button's slot in its window, set by the window; windows find buttons by it.
    /// </summary>
    public int Index { get; set; }

    private bool IsHighlighted { get; set; }
    private bool IsDisabled { get; set; }
    /// <summary>
    /// Set by Pressed and cleared by Reset, for buttons that stay down while their action runs
    /// (such as a join button waiting for the connection).
    /// </summary>
    private bool IsPressed { get; set; }

    public event Action OnClick;
    public event Action OnEnter;

    protected Animator animator;

    protected virtual void Awake()
    {
        animator = GetComponent<Animator>();
        UpdateView();
    }

    /// <summary>
    /// Plays the press feedback. It does not raise OnClick: windows call it from their submit,
    /// which a click already leads to. A disabled button ignores it.
    /// </summary>
    public void Pressed()
    {
        if (IsDisabled)
        {
            return;
        }

        IsPressed = true;
        if (animator != null)
        {
            animator.SetTrigger("Pressed");
        }
        UpdateView();
    }

    public virtual void SetHighlighted(bool value)
    {
        IsHighlighted = value;
        UpdateView();
    }

    /// <summary>
    /// A disabled button ignores clicks and presses until enabled again.
    /// </summary>
    public void SetDisable(bool value)
    {
        IsDisabled = value;
        UpdateView();
    }

    /// <summary>
    /// Releases a pressed button, keeping its highlight and disabled state.
    /// </summary>
    public void Reset()
    {
        IsPressed = false;
        if (animator != null)
        {
            animator.ResetTrigger("Pressed");
        }
        UpdateView();
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        if (IsDisabled || !isActiveAndEnabled)
        {
            return;
        }
        OnClick?.Invoke();
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        if (!isActiveAndEnabled)
        {
            return;
        }
        OnEnter?.Invoke();
    }

    private void UpdateView()
    {
        if (highlightObject != null)
        {
            highlightObject.SetActive(IsHighlighted && !IsDisabled);
        }
        if (animator != null)
        {
            animator.SetBool("Highlighted", IsHighlighted);
            animator.SetBool("Disabled", IsDisabled);
            animator.SetBool("IsPressed", IsPressed);
        }
    }
}
