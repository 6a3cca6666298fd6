/*
 * Turns on the loot manager's money flash-out flag for the mode's lifetime, on every peer, and
 * clears it on unload.
 */
using UnityEngine;
using NorbeVex;

public class MoneyGoneGameMode : GameMode
{
    public MoneyGoneGameMode()
    {
        describeTerm = "hardMode_moneyGone";
    }

    public override void Load()
    {
        base.Load();
        GameManager.GetManager<LootManager>().IsMoneyFlashOut = true;
    }

    public override void Unload()
    {
        base.Unload();
        GameManager.GetManager<LootManager>().IsMoneyFlashOut = false;
    }
}
