namespace NorbeVex
{
    /// <summary>
    /// A row of the Weapon table. LockLevel: 0 is always available, other values are unlocked by kills, purchase or Boss Rush.
    /// </summary>
    public class WeaponDefine
    {
        public int ID;
        public string Key;
        public string Prefab;
        public int Rare;
        public int LockLevel;
        public float Damage;
        public float Range;
        public float Force;
    }
}
