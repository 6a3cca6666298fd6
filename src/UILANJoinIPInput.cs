/*
 * Lets an InputField be highlighted like a menu button, and Text reads whatever the field
 * currently holds.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class UILANJoinIPInput : SCButton
{
    private InputField inputField;

    public string Text => inputField.text;
    
    protected override void Awake() {
        base.Awake();
        inputField = GetComponent<InputField>();
    }

    public override void SetHighlighted(bool value) {
        base.SetHighlighted(value);
        if (value) {
            EventSystem.current.SetSelectedGameObject(gameObject);
        }
        else if (EventSystem.current.currentSelectedGameObject == gameObject) {
            EventSystem.current.SetSelectedGameObject(null);
        }
    }
}
