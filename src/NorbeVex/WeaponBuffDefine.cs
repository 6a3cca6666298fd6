namespace NorbeVex
{
    /// <summary>
    /// A row of the WeaponBuff table: a weapon chip, made from its class name.
    /// </summary>
    public class WeaponBuffDefine
    {
        public int ID;
        public string Key;
        public string ClassName;
        public int Price;
    }
}
