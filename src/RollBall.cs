using Mirror;
using UnityEngine;

/// <summary>
/// 滚珠
/// Launcher of a rolling ball (RollballDamage) that keeps one ball in play at a time. The ball
/// belongs to owner: it is removed when it comes back within 1 unit of the owner after rolling 4
/// units, when it gets too far, after 10 seconds, or when this launcher is destroyed; then a new
/// one can be thrown.
/// </summary>
public class RollBall : MonoBehaviour
{
    /// <summary>
    /// The creature the ball returns to; without one the ball measures from the launcher.
    /// </summary>
    public CreatureObject owner;
    public GameObject ballPrefab;
    public float speed = 15f;
    public float range = 1000f;

    private RollballDamage ball;

    /// <summary>
    /// True while a thrown ball is still in play.
    /// </summary>
    public bool IsBallOut
    {
        get { return ball != null && ball.gameObject.activeInHierarchy; }
    }

    /// <summary>
    /// Server only. Rolls a new ball from the launcher along direction, unless one is still in
    /// play. Returns whether a ball was thrown.
    /// </summary>
    public bool Throw(Vector2 direction)
    {
        if (!NetworkServer.active || IsBallOut || ballPrefab == null)
        {
            return false;
        }

        GameObject go = PoolManager.SharedInstance.GetEntity(ballPrefab);
        go.transform.position = transform.position;
        go.transform.rotation = Quaternion.FromToRotation(Vector3.right, direction);
        NetworkServer.Spawn(go);

        var damage = go.GetComponent<RollballDamage>();
        // The ball keeps the side set on its prefab, so it can hit anyone it rolls into.
        damage.Init(owner != null ? owner.ID : 0, damage.faction);
        damage.Setup(speed, range, false);
        damage.rollBall = this;
        damage.resetAction = OnBallReset;
        ball = damage;
        return true;
    }

    private void OnBallReset()
    {
        ball = null;
    }
}
