namespace NorbeVex
{
    /// <summary>
    /// A row of the PlayerTalent table: one level of a character's talent, the buff it grants and its core cost.
    /// </summary>
    public class PlayerTalentDefine
    {
        public Character Character;
        public int Level;
        public string Buff;
        public string Info;
        public int Cost;
    }
}
