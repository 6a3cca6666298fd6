using System.Collections.Generic;
using Cinemachine;
using UnityEngine;

/// <summary>
/// The game camera: it follows the weighted centre of its target group (the players, and what
/// is added beside them), can look at a boss for a while, and is switched off while a full-screen
/// window asks for it.
/// </summary>
public class CameraController : MonoBehaviour
{
    public static CameraController Main;

    public Camera MainCamera;
    public CinemachineTargetGroup targetGroup;
    public float bossFocusDuration = 2f;
    public float bossDeadFocusDuration = 1.5f;

    private readonly HashSet<string> disableKeys = new HashSet<string>();
    private Transform focusTarget;
    private float focusEndTime;

    public void AddTarget(Transform target, float weight, float radius)
    {
        if (targetGroup.FindMember(target) < 0)
            targetGroup.AddMember(target, weight, radius);
    }

    public void RemoveTarget(Transform target)
    {
        targetGroup.RemoveMember(target);
    }

    /// <summary>
    /// Looks at the boss alone and returns how long that lasts.
    /// </summary>
    public float FocusBoss(BossObject boss)
    {
        Focus(boss.transform, bossFocusDuration);
        return bossFocusDuration;
    }

    public void FocusBossDead(BossObject boss)
    {
        Focus(boss.transform, bossDeadFocusDuration);
    }

    public void SetCameraDisable(string key)
    {
        disableKeys.Add(key);
        MainCamera.enabled = false;
    }

    public void SetCameraEnable(string key)
    {
        disableKeys.Remove(key);
        MainCamera.enabled = disableKeys.Count == 0;
    }

    private void Focus(Transform target, float duration)
    {
        focusTarget = target;
        focusEndTime = Time.time + duration;
    }

    private void LateUpdate()
    {
        Vector3 center;
        if (focusTarget != null && Time.time < focusEndTime)
        {
            center = focusTarget.position;
        }
        else
        {
            focusTarget = null;
            float totalWeight = 0;
            Vector3 sum = Vector3.zero;
            foreach (var member in targetGroup.m_Targets)
            {
                if (member.target == null || member.weight <= 0)
                    continue;
                sum += member.target.position * member.weight;
                totalWeight += member.weight;
            }
            if (totalWeight <= 0)
                return;
            center = sum / totalWeight;
            targetGroup.transform.position = center;
        }
        MainCamera.transform.position = new Vector3(center.x, center.y, MainCamera.transform.position.z);
    }
}
