using UnityEngine;
using UnityEngine.Tilemaps;
using Xunit;

public class GlobalFunctionTests
{
    [Fact]
    public void ChooseOverThreeWeightsPicksWhereTheRollLandsAndNeverAZeroWeight()
    {
        TestGame.Reset();
        // Weights {1, 0, 3}: a roll in [0, 4] up to 1 lands on index 0, anything above on index 2.
        int zeros = 0, twos = 0;
        for (int seed = 1; seed <= 400; seed++)
        {
            Random.InitState(seed);
            float roll = Random.Range(0f, 4f);
            Random.InitState(seed);
            int pick = GlobalFunction.Choose(1, 0, 3);
            Assert.Equal(roll <= 1 ? 0 : 2, pick);
            if (pick == 0) zeros++; else twos++;
        }
        Assert.True(zeros > 0 && twos > 0);

        Assert.Equal(0, GlobalFunction.Choose());
        Assert.Equal(0, GlobalFunction.Choose(0, 0, 0));
    }

    [Fact]
    public void FindSafePosTriesItsRingsThenHalvesTheRadiusAndGivesNullOffTheMap()
    {
        TestGame.Reset();
        var origin = new Vector3(3, 4, 0);
        // No object tagged Terrain: every spot counts as outside the map. The defaults (radius 1,
        // distances 0 to 10) try 10 rings of 18 random angles and do not retry.
        Assert.Equal(10 * 18, RollsUsedBy(() => Assert.Null(GlobalFunction.FindSafePos(origin))));
        // Radius 4 from 2 to 10 tries 2 rings, then radius 2 tries 4, then radius 1 tries 8.
        Assert.Equal((2 + 4 + 8) * 18, RollsUsedBy(() => Assert.Null(GlobalFunction.FindSafePos(origin, 4f, 2f, 10f))));

        // The terrain a level scene holds: a grid with its tilemap. Scenes are not written, so it
        // has no tile under any point, and no spot is inside the map either.
        var terrain = new GameObject("Terrain");
        terrain.tag = "Terrain";
        terrain.AddComponent<Grid>();
        var tiles = new GameObject("Tilemap");
        tiles.transform.SetParent(terrain.transform, false);
        tiles.AddComponent<Tilemap>();
        Assert.Null(GlobalFunction.FindSafePos(origin));
    }

    /// <summary>How many random numbers the action draws, found by where the sequence resumes.</summary>
    static int RollsUsedBy(System.Action action)
    {
        Random.InitState(1);
        action();
        float a = Random.value, b = Random.value, c = Random.value;
        Random.InitState(1);
        var rolls = new float[2000];
        for (int i = 0; i < rolls.Length; i++) rolls[i] = Random.value;
        for (int n = 0; n + 2 < rolls.Length; n++)
        {
            if (rolls[n] == a && rolls[n + 1] == b && rolls[n + 2] == c) return n;
        }
        return -1;
    }
}
