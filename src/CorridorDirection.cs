/// <summary>
/// Two corridor orientations with implicit values 0 and 1, LeftRight being the default.
/// </summary>
public enum CorridorDirection
{
    LeftRight,
    UpDown
}
