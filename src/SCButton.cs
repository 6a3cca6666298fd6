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
    /// <summary>Shown while the button is disabled.</summary>
    public GameObject disableObject;
    public AudioClip highlightClip;
    public AudioClip pressClip;

    /// <summary>
    /// The button's slot in its window, set by the window; windows find buttons by it.
    /// </summary>
    public int Index { get; set; }

    public bool IsHighlighted { get; private set; }
    public bool IsDisabled { get; private set; }
    /// <summary>
    /// Set by Pressed and cleared by Reset, for buttons that stay down while their action runs
    /// (such as a join button waiting for the connection).
    /// </summary>
    public bool IsPressed { get; private set; }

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
        PlaySound(pressClip);
        UpdateView();
    }

    /// <summary>
    /// The sound plays only when the highlight turns on, not on repeated calls while it is on.
    /// </summary>
    public virtual void SetHighlighted(bool value)
    {
        if (value && !IsHighlighted)
        {
            PlaySound(highlightClip);
        }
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
        if (disableObject != null)
        {
            disableObject.SetActive(IsDisabled);
        }
        if (animator != null)
        {
            animator.SetBool("Highlighted", IsHighlighted);
            animator.SetBool("Disabled", IsDisabled);
            animator.SetBool("IsPressed", IsPressed);
        }
    }

    private void PlaySound(AudioClip clip)
    {
        if (clip != null)
        {
            SFXManager.SharedInstance.PlayUISound(clip);
        }
    }
}
