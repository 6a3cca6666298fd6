/// <summary>
/// A Bullet subclass that adds nothing; BulletInteractiveBall builds on it.
/// </summary>
public class BulletRefraction : Bullet
{
}
