/// <summary>
/// Contract for receiving a CreatureObject target through a single SetTarget call.
/// </summary>
public interface IFXTarget
{
	void SetTarget(CreatureObject target);
}
