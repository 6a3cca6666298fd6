namespace NorbeVex
{
    /// <summary>
    /// A row of the Player table. UnlockPrice: 0 free, -1 after a degree-3 clear, -2 after a degree-6 clear, above 0 bought with cores.
    /// </summary>
    public class PlayerDefine
    {
        public Character Character;
        public int UnlockPrice;
    }
}
