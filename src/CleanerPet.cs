/*
 * A pet that attacks continuously and carries a suction damage object under its own ID and
 * faction. Its aim pivot sits 3 units from Center and eases toward its direction of movement.
 */
using UnityEngine;

public class CleanerPet : ContinuedAttackFollowPet
{
    public Transform aimPivot;
    public DamageObject suckDamage;

    private Quaternion currentRotation;

    public override void Init(int? id)
    {
        base.Init(id);
        suckDamage.Init(ID, Faction, null, 0, 0, 2, null);
    }

    protected override void UpdateLogic()
    {
        base.UpdateLogic();
        UpdateAimPivot(Quaternion.FromToRotation(Vector3.right, velocity));
    }

    private void UpdateAimPivot(Quaternion rotation)
    {
        // A factor of 5 * deltaTime closes part of the gap each frame, so the pivot turns smoothly
        // instead of snapping.
        currentRotation = Quaternion.Slerp(currentRotation, rotation, 5 * Time.deltaTime);
        if (aimPivot != null)
        {
            aimPivot.position = Center.position + currentRotation * Vector3.right * 3;
        }
    }
}
