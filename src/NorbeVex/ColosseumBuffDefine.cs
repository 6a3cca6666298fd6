namespace NorbeVex
{
    /// <summary>
    /// A row of the ColosseumBuff table: a buff spec such as "Name(args)".
    /// </summary>
    public class ColosseumBuffDefine
    {
        public string Key;
        public string Buff;
    }
}
