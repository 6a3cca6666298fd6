/*
 * Sets a weapon part's z relative to a body slot. Setup finds the BatchQueueY batchQueue child
 * named after followBody, and leaves target unchanged if none matches. While a target is set,
 * LateUpdate places z at that child's z minus offset/10000; Reset clears the target. In edit mode
 * without a target, the slot z is taken as minus the enum value over 100.
 */
using System;
using I2.Loc;
using NorbeVex;
using UnityEngine;

[ExecuteInEditMode]
public class WeaponPartFollowSlotZ : MonoBehaviour
{
    
    public FollowBody followBody;
    [Range(-0.900f, 0.900f)] public float offset;
    
    private Transform target;
    
    public enum FollowBody
    {
        BackArm = 0,
        OneHand = 1,
        Body = 2,
        Mask = 3,
        TwoHand = 4,
        FrontArm = 5,

    }
    
    public void Setup(HumanoidObject humanoidObject)
    {
        var batchQueueY = humanoidObject.GetComponent<BatchQueueY>();
        var keyName = followBody.ToString();
        foreach (var childTransform in batchQueueY.batchQueue)
        {
            if (childTransform.name == keyName)
            {
                target = childTransform;
                return;
            }
        }
        return;
    }

    public void Reset()
    {
        target = null;
    }
    
    
    private void LateUpdate()
    {
        if (target != null)
        {
            // 在游戏中
            var pos = transform.position;
            pos.z = target.transform.position.z - offset / 10000f;
            transform.position = pos;
        }
        else
        {
            // 编辑模式
            if (!Application.isPlaying)
            {
                var pos = transform.position;
                // E.g. Mask (3) with offset 0.5 gives -0.03 - 0.00005 = -0.03005.
                pos.z = -((int)followBody) / 100f - offset / 10000f;
                transform.position = pos;
            }
        }
    }
}
