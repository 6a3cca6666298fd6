/// <summary>
/// Chest kinds with implicit values 0 to 6, so reordering entries shifts their integers.
/// </summary>
public enum ChestType
{
	Normal,
	Nice,
	Pro,
	Trap,
	EndPro,
	Hurt,
	Guide
}
