/// <summary>
/// Candle missile of the cake boss: it falls on its warning mark and explodes there, as the hydra's
/// fire drop does.
/// </summary>
public class CandleMissile : HydraViperDropFire
{
}
