/*
 * Holds a fixed string and returns it unchanged from GetText.
 */
using UnityEngine;

public class TextRead: ITextRead
{
    private string text;
    public TextRead(string text)
    {
        this.text = text;
    } 

    public string GetText()
    {
        return text;
    }
}
