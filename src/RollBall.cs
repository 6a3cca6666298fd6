using UnityEngine;

/// <summary>
/// 滚珠
/// Launcher a rolling ball (RollballDamage) belongs to; the ball is removed once the launcher is
/// destroyed.
/// </summary>
public class RollBall : MonoBehaviour
{
    /// <summary>
    /// The creature the ball returns to; without one the ball measures from the launcher.
    /// </summary>
    public CreatureObject owner;
}
