/*
 * Test harness that collects every RangedWeapon at Start and, while the fire flag is set, makes
 * each shoot rightward from its own position whenever it can attack.
 */
using UnityEngine;

public class GunTest : MonoBehaviour {
    RangedWeapon[] guns;
    bool isFired = false;

    void Start() {
        // Collected once, so weapons created or activated later are never fired by this harness.
        guns = FindObjectsOfType<RangedWeapon>();
    }

    private void Update() {
        foreach (var gun in guns) {
            if (isFired && gun.CanAttack()) {
                AttackInfo info = new AttackInfo();
                info.direction = Vector2.right;
                info.aimPivot = gun.transform.position;
                gun.Attack(info);
            }
        }
    }

    public void SetGunStatusIdle() {
        this.isFired = false;
    }

    public void SetGunStatusFire() {
        this.isFired = true;
    }

    /// <summary>
    /// Reloads every collected weapon regardless of the fire flag.
    /// </summary>
    public void SetGunStatusReloadMagazine() {
        foreach (var gun in guns) {
            gun.Reload();
        }
    }
}
