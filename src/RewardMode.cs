/// <summary>
/// Thirteen reward modes numbered 0 to 12; appending new entries keeps existing values stable.
/// </summary>
public enum RewardMode
{
	Money,
	Core,
	Hamburger,
	Candy,
	Weapon,
	Bomb,
	Enemy,
	OneCoin,
	Buff,
	WeaponBuff,
	Pet,
	HealShieldItem,
	AddBuffCountItem
}
