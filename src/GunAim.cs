using UnityEngine;

/// <summary>
/// The aim sight of a local player. It follows what the player's controller reports: a point
/// (mouse or auto-aim target) is shown where it is, a direction is shown at a fixed distance
/// from the player's centre, and no aim hides the sight.
/// </summary>
public class GunAim : MonoBehaviour
{
    public enum GunAimMode
    {
        Pos,
        AutoPos,
        Dir,
    }

    public float dirDistance = 3f;

    private PlayerObject player;
    private PlayerController controller;

    public void Setup(PlayerObject player)
    {
        this.player = player;
        controller = player.GetComponent<PlayerController>();
        controller.OnUpdateGunAimPos += OnUpdateGunAimPos;
    }

    private void OnUpdateGunAimPos(Vector3? aim, GunAimMode mode)
    {
        bool visible = aim.HasValue && player != null && player.isAlive;
        foreach (var r in GetComponentsInChildren<Renderer>(true))
            r.enabled = visible;
        if (!visible)
            return;

        Vector3 pos = mode == GunAimMode.Dir
            ? player.Center.position + aim.Value.normalized * dirDistance
            : aim.Value;
        pos.z = 0;
        transform.position = pos;
    }

    private void Update()
    {
        // The sight goes with its player.
        if (player == null)
            Destroy(gameObject);
    }

    private void OnDestroy()
    {
        if (controller != null)
            controller.OnUpdateGunAimPos -= OnUpdateGunAimPos;
    }
}
