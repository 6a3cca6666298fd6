/*
 * Steps the engine by fixed frames to check that DelayHideObject hides its object once its
 * duration passes and restarts on reactivation, and that LateDestory destroys its object on the
 * third step.
 */
using UnityEngine;
using Xunit;

public class EngineTests
{
    [Fact]
    public void DelayHideObjectHidesItselfAfterItsDurationAndAgainWhenReactivated()
    {
        TestGame.Reset();
        var go = new GameObject("fx");
        go.AddComponent<DelayHideObject>().duration = 1f;

        // 0.9 s stays under the 1 s duration; 0.3 more passes it.
        EngineHost.Run(0.9f, 0.1f);
        Assert.True(go.activeSelf);
        EngineHost.Run(0.3f, 0.1f);
        Assert.False(go.activeSelf);

        // Re-enabling restarts the full duration.
        go.SetActive(true);
        EngineHost.Run(0.9f, 0.1f);
        Assert.True(go.activeSelf);
    }

    [Fact]
    public void LateDestoryDestroysItsObjectOnTheThirdFrame()
    {
        TestGame.Reset();
        var go = new GameObject("late");
        go.AddComponent<LateDestory>();

        EngineHost.Step(0.02f);
        EngineHost.Step(0.02f);
        Assert.True(go != null);
        EngineHost.Step(0.02f);
        Assert.True(go == null);
    }
}
