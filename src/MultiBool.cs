/*
 * A flag that stays true while any key is set, so several sources can each hold it on
 * independently.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class MultiBool
{
    List<string> list = new List<string>();

    public static implicit operator bool(MultiBool b)
    {
        return b.Value;
    }

    bool Value
    {
        get
        {
            return list.Count > 0;
        }
    }

    /// <summary>
    /// Duplicate keys are ignored. After SetTrue("a"), SetTrue("b") and SetFalse("a"), the value is
    /// still true.
    /// </summary>
    public void SetTrue(string key)
    {
        if (!list.Contains(key))
        {
            list.Add(key);
        }
    }

    public void SetFalse(string key)
    {
        if (list.Contains(key))
        {
            list.Remove(key);
        }
    }

    public void Clear()
    {
        list.Clear();
    }
}
