/*
 * Shows a buff definition's Key on the button, and on each click deserializes a new Buff for the
 * callback. Old listeners are cleared first, so a reused button doesn't stack them.
 */
using System;
using NorbeVex;
using UnityEngine;
using UnityEngine.UI;

public class ColosseumSelectButton : MonoBehaviour
{
    public Button button;
    public Text text;

    public void Setup(ColosseumBuffDefine define, Action<Buff> selectDoneCallback)
    {
        button.onClick.RemoveAllListeners();
        button.onClick.AddListener(() =>
        {
            var buff = Buff.Deserialize(define.Buff);
            selectDoneCallback.Invoke(buff);
        });
        text.text = define.Key;
    }
}
