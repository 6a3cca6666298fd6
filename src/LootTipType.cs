/// <summary>
/// Six loot tip kinds, implicitly numbered 0 to 5 in declaration order.
/// </summary>
public enum LootTipType
{
	Chest,
	Weapon,
	WeaponBuff,
	Monument,
	Heal,
	Pet
}
