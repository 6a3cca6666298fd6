/// <summary>
/// Three spawn modes with implicit values 0 to 2; Active is the default zero value.
/// </summary>
public enum SpawnType
{
    Active,
    TakeOut,
    Instantiate
}
