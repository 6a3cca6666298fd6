using System;

/// <summary>
/// Settings list item of the mobile settings window. It raises OnValueChange whenever its value
/// moves or is reset, so the window can refresh what depends on it (such as which categories are
/// shown). Items override PreviousItem, NextItem and Reset and call the base after changing the
/// value.
/// </summary>
public class GUIList_Mobile : GUIList
{
    public event Action OnValueChange;

    public override void PreviousItem()
    {
        base.PreviousItem();
        OnValueChange?.Invoke();
    }

    public override void NextItem()
    {
        base.NextItem();
        OnValueChange?.Invoke();
    }

    public override void Reset()
    {
        base.Reset();
        OnValueChange?.Invoke();
    }
}
