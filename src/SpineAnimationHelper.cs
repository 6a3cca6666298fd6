/*
 * Static helpers that play, queue and mirror Spine animations by name, falling back to empty
 * animations or to a retry one frame later when a name is missing.
 */
using Mirror;
using MEC;
using System.Collections;
using Spine;
using Spine.Unity;

public class SpineAnimationHelper {
    public static TrackEntry PlayAnimation(SkeletonAnimation spine, int trackId, string aniName, bool isLoop, bool isReset = false, bool isInterrupt = false) {
        var ani = spine.Skeleton.Data.FindAnimation(aniName);
        // A missing animation returns null and leaves the track untouched.
        if (ani == null) return null;
        var track = spine.AnimationState.GetCurrent(trackId);
        // The same animation already on the track keeps playing unless isInterrupt is set; isReset
        // queues an empty animation after a newly set one.
        if (track == null || isInterrupt || track.Animation.Name != aniName) {
            spine.AnimationState.SetAnimation(trackId, ani, isLoop);
            if (isReset) {
                spine.AnimationState.AddEmptyAnimation(trackId, 0, 0);
            }
        }
        // Returns the entry now on the track, which may be the one that was already playing.
        return spine.AnimationState.GetCurrent(trackId);
    }

    public static void AddAnimation(SkeletonAnimation spine, int trackID, string aniName, bool isLoop, float delay = 0) {
        var ani = spine.Skeleton.Data.FindAnimation(aniName);
        if (ani != null) {
            spine.state.AddAnimation(trackID, ani, isLoop, delay);
        } else {
            // A missing animation still queues an empty one at that delay.
            spine.state.AddEmptyAnimation(trackID, 0, delay);
        }
    }

    public static void SyncAnimation(SkeletonAnimation spine, int trackId, string aniName, bool isLoop) {
        // Returns at once whenever a server is active, host included.
        if (NetworkServer.active) return;

        // The name <empty> stands for an empty track.
        if (aniName == "<empty>") {
            spine.state.SetEmptyAnimation(trackId, 0);
        } else {
            var ani = spine.Skeleton.Data.FindAnimation(aniName);
            if (ani != null) {
                spine.state.SetAnimation(trackId, ani, isLoop);
            } else {
                // If the animation is not found, one more try is made a frame later, and that try
                // stops if the component was destroyed meanwhile.
                GlobalFunction.StartCoroutine(SyncAnimationDelayCoroutine(spine, trackId, aniName, isLoop), false);
            }
        }
    }

    private static IEnumerator SyncAnimationDelayCoroutine(SkeletonAnimation spine, int trackId, string aniName, bool isLoop) {
        yield return 0;
        if (spine == null) yield break;
        var ani = spine.Skeleton.Data.FindAnimation(aniName);
        if (ani != null) {
            spine.state.SetAnimation(trackId, ani, isLoop);
        }
    }

    public static void SetTrackAnimation(SkeletonAnimation spine, int trackId, string aniName, bool isLoop, float timeScale, float time) {
        if (aniName == "<empty>") {
            spine.state.SetEmptyAnimation(trackId, 0);
        } else {
            var track = spine.AnimationState.SetAnimation(trackId, aniName, isLoop);
            if (track != null) {
                track.TimeScale = timeScale;
                track.TrackTime = time;
            }
        }
    }
}
