/*
 * Declares a unique resident buff with no behaviour of its own beyond ResidentBuff.
 */
using Mirror;
using SimpleJSON;

public class BuffImmunePoison : ResidentBuff
{
    public BuffImmunePoison() : base() { isUnique = true; }
}
