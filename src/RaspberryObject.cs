/// <summary>
/// A creature with no behaviour beyond what CreatureObject supplies.
/// </summary>
public class RaspberryObject : CreatureObject
{

}
