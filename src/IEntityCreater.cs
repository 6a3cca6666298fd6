/// <summary>
/// Contract with one parameterless Create call that returns nothing.
/// </summary>
public interface IEntityCreater
{
	void Create();
}
