/*
 * Moves a Spine bone to the mouse and keeps this object's local position tied to the player's
 * ranged weapon. Setup must supply the player before the object is enabled, because OnEnable
 * subscribes to its weapon-change event. The IsMouse setter moves the object to the stored offset
 * or back to zero only when the value actually changes. FixedUpdate lets the bone follow the
 * skeleton, or overrides it to the mouse's world point.
 */
using System.Collections.Generic;
using UnityEngine;
using Spine.Unity;

public class CursorMouse : MonoBehaviour
{
    public SkeletonUtilityBone mouseBone;

    private bool isMouse;

    public bool IsMouse
    {
        set
        {
            if (isMouse != value)
            {
                if (value)
                {
                    transform.localPosition = offset;
                }
                else
                {
                    transform.localPosition = Vector3.zero;
                }
            }

            isMouse = value;
        }
    }

    private Vector2 offset;

    private PlayerObject player;

    public void Setup(PlayerObject player)
    {
        this.player = player;
    }

    private void OnEnable()
    {
        player.OnWeaponChanged += OnChangeWeapon;
    }

    private void OnDisable()
    {
        player.OnWeaponChanged -= OnChangeWeapon;
    }

    private void OnChangeWeapon(List<Weapon> weaponList)
    {
        if (weaponList.Count == 0 || !(weaponList[0] is RangedWeapon))
            return;
        RangedWeapon weapon = weaponList[0] as RangedWeapon;
        offset = weapon.firePosition;
        // Only the vertical part of the fire position is kept, e.g. (1.2, 0.5) becomes (0, 0.5).
        offset.x = 0;
        transform.localPosition = offset;
    }

    private void FixedUpdate()
    {
        if (isMouse && Camera.main != null)
        {
            mouseBone.mode = SkeletonUtilityBone.Mode.Override;
            mouseBone.transform.position = Camera.main.ScreenToWorldPoint(Input.mousePosition);
        }
        else
        {
            mouseBone.mode = SkeletonUtilityBone.Mode.Follow;
        }
    }
}
