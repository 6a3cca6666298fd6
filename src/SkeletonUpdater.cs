/*
 * Advances a Spine skeleton's animation by real elapsed time only while the game's time scale is
 * zero, so it keeps animating during a pause; while time runs normally it does nothing and resets
 * its clock.
 */
using UnityEngine;
using Spine.Unity;

public class SkeletonUpdater : MonoBehaviour
{
    SkeletonAnimation spine;

    float delta = 0;
    float lastInterval = 0;

    void Awake()
    {
        spine = GetComponent<SkeletonAnimation>();
        lastInterval = 0;
    }

    // Update is called once per frame
    void Update()
    {
        if (Time.timeScale > 0)
        {
            lastInterval = 0;
            return;
        }
        // Zero marks the first paused frame, so seeding it with the current time makes that frame
        // advance by zero rather than by the whole time since startup.
        if (lastInterval == 0)
        {
            lastInterval = Time.realtimeSinceStartup;
        }
        float thisInterval = Time.realtimeSinceStartup;
        delta = thisInterval - lastInterval;
        lastInterval = thisInterval;
        spine.state.Update(delta);
    }
}
