/// <summary>
/// Summon contract: a cap check, a call to summon, and a minion-death callback.
/// </summary>
public interface ISummonControl
{
	bool IsSummonMAX();

	void SummonMinion();

	void OnMinionDead();
}
