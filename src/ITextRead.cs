/// <summary>
/// Contract that supplies a string through one parameterless GetText call.
/// </summary>
public interface ITextRead
{
    string GetText();
}
