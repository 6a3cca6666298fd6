/// <summary>
/// Three tip kinds, implicitly numbered 0 to 2 in declaration order.
/// </summary>
public enum TipType
{
	HardModeOpen,
	HardModeMore,
	BossRushOpen
}
