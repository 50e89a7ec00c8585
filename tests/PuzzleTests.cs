/*
 * These xUnit tests play a puzzle stage through the GameTest helpers by tapping tiles by name and
 * running frames on Host. They check the rabbit's position, which tiles are activated, the arrows
 * shown, the sounds played, the saved progress, the camera effects and the zoom.
 */
using UnityEngine;
using Xunit;
using static TileCollider.enumDirection;

public class PuzzleTests : GameTest
{
    /// <summary>
    /// xUnit builds a new instance for each test, so every test starts on a freshly opened stage
    /// 1-1.
    /// </summary>
    public PuzzleTests()
    {
        OpenTitle();
        PlayStage(1, 1);
    }

    [Theory]
    [InlineData(0.02f)]
    [InlineData(0.01f)] // every other frame has no physics step
    [InlineData(0.05f)] // frames of two or three physics steps
    public void TapSummonsTheRabbitThenHopsItOntoANeighbour(float frameTime)
    {
        // The frame time is set before the first tap, so the 0.01 and 0.05 cases must give the
        // same result as the 0.02 baseline even when frames don't line up with physics steps.
        Host.deltaTime = frameTime;
        Tap("P0");
        Assert.True(gm.goRabbit.activeSelf);
        Assert.Single(gm.asSFX.played, "rabbit_summon");
        Assert.Equal(0f, Rabbit.x);
        // The summoned rabbit waits on P0 at x 0, and the game counts as started only after a
        // later tap.
        Assert.False(gm.Started());
        Assert.True(Arrow("P0", RIGHT) && Arrow("P0", UP) && !Arrow("P0", LEFT));

        Tap("P1");
        // The hop records P0 as the origin, removes its right arrow, grows grass on P1 and counts
        // one active tile.
        Assert.Equal(TileOf("P0"), gm.originTileSelected);
        Assert.Equal(1f, Rabbit.x);
        Assert.True(TileOf("P1").bActivated && Find("P1").transform.FindChild("Grass").gameObject.activeSelf);
        Assert.False(Arrow("P0", RIGHT));
        Assert.Equal(1, gm.nPuzzleActive);
        Assert.Contains("rabbit_land", gm.asSFX.played);
    }

    [Fact]
    public void BridgeDirectionalAndTunnelSendTheRabbitOn()
    {
        // A tap with several names taps them in order; after P1, the bridge carries the rabbit on
        // to x 3.
        Tap("P0", "P1", "Bridge");
        Assert.Equal(3f, Rabbit.x);
        Assert.True(TileOf("Bridge").bActivated);
        Assert.Contains("rabbit_road", gm.asSFX.played);
        // Two stops so far turned the directional tile from right to down to left.
        Assert.Equal(LEFT, TileOf("Turn").direction);

        Tap("Turn");
        Assert.Equal(new[] { 2f, 1f }, new[] { Rabbit.x, Rabbit.z });

        // Entering Well1 sends the rabbit out at Well2 at (0, 2), and both wells turn grey.
        Tap("P3", "Well1");
        Assert.Equal(new[] { 0f, 2f }, new[] { Rabbit.x, Rabbit.z });
        Assert.Equal(gm.matGreyWell, Find("Well1").GetComponent<MeshRenderer>().material);
        Assert.Equal(gm.matGreyWell, Find("Well2").GetComponent<MeshRenderer>().material);
        Assert.Contains("rabbit_tunnel", gm.asSFX.played);
        Assert.True(Arrow("Well2", RIGHT) && !Arrow("Well2", DOWN));
    }

    [Theory]
    [InlineData(1, 3, 1, 4, "Unfinished")]
    [InlineData(1, 10, 2, 1, "Unfinished")]
    [InlineData(5, 10, 5, 10, "Active")]
    public void WinShowsTheWinnerAndSavesProgress(int chapter, int stage, int savedChapter, int savedStage, string nextState)
    {
        Saved(chapter, stage);
        OpenTitle();
        PlayStage(chapter, stage);
        Win();

        Assert.True(gm.bGameEnd && Find("Tree").GetComponent<MeshRenderer>().enabled && Find("Bird").activeSelf);
        Assert.True(sm.goBtnNext.activeSelf && gm.goConfetti.activeSelf && gm.goClouds.activeSelf);
        Assert.Equal(new[] { savedChapter, savedStage }, new[] { PlayerPrefs.GetInt("Chapter"), PlayerPrefs.GetInt("Stage") });
        Assert.Equal(chapter == 5, gm.bFinished);
        // For chapter 1 stage 10 the save moves to chapter 2 stage 1, so the index is (2-1)*10+1-1
        // = 10; a win at chapter 5 stage 10 leaves the save unchanged and sets bFinished.
        Assert.True(gm.goStages[(savedChapter - 1) * 10 + savedStage - 1].transform.FindChild(nextState).gameObject.activeSelf);
    }

    [Fact]
    public void AStuckRabbitIsGameOverAndResetPutsTheStageBack()
    {
        // On this path the rabbit ends on P4 with no way on, which is game over and not a win.
        Tap("P0", "P1", "P3", "Well1", "P4");
        Assert.True(gm.bGameOver);
        Assert.False(gm.bGameEnd);
        Host.Frames(100);
        Assert.Equal(0.95f, Effects.blur);
        Assert.True(Effects.intensity > 0.3f);

        gm.GameReset();
        Host.Frames(100);
        // A reset restores both effect values and the stage's tiles, materials and count.
        Assert.Equal(new[] { 0.036f, 0.05f }, new[] { Effects.intensity, Effects.blur });
        Assert.False(gm.bGameOver || gm.goRabbit.activeSelf || TileOf("P1").bActivated || TileOf("Well2").bActivated);
        Assert.Equal("tunnel", Find("Well1").GetComponent<MeshRenderer>().material.name);
        Assert.Equal(0, gm.nPuzzleActive);

        Win();
        Assert.True(gm.bGameEnd);
    }

    [Fact]
    public void ZoomNarrowsAndWidensTheViewAndAWinWaitsForTheZoomOut()
    {
        Camera camera = Camera.main;
        gm.ToggleZoom(true);
        Host.Frames(60);
        Assert.Equal(25f, camera.fieldOfView);
        Assert.True(gm.goBtnZoomOut.activeSelf && !gm.goBtnZoomIn.activeSelf);
        gm.ToggleZoom(false);
        Host.Frames(60);
        Assert.Equal(35f, camera.fieldOfView);

        gm.ToggleZoom(true);
        Host.Frames(60);
        Tap("P0", "P1", "Bridge", "Turn", "P3", "Well1");
        Vector3 position = Find("P4").transform.position;
        // P4's world x and z are passed to Host.Tap as a 2D point.
        Host.Tap(new Vector2(position.x, position.z));
        Assert.True(Host.RunUntil(() => gm.bGameEnd));
        Assert.False(sm.goBtnNext.activeSelf);
        // The next button appears only once the camera has zoomed back out to 35.
        Assert.True(Host.RunUntil(() => sm.goBtnNext.activeSelf));
        Assert.Equal(35f, camera.fieldOfView);
        Assert.True(gm.goBtnZoomIn.activeSelf);
    }

    [Fact]
    public void GrownTilesTheOriginAndTilesWithoutAnArrowCannotBeEntered()
    {
        Tap("P0", "P1");
        Assert.False(Arrow("P1", LEFT));
        // The grown tile P1 offers no way back, so neither this tap nor the tap on P2 moves the
        // rabbit.
        Tap("P0");
        Tap("P2");
        Assert.Equal(1f, Rabbit.x);

        Tap("P3");
        Assert.False(Arrow("P3", DOWN));
        // P3 has no down arrow, so the rabbit stays at (1, 1) and P3 stays selected.
        Tap("P1");
        Assert.Equal(new[] { 1f, 1f }, new[] { Rabbit.x, Rabbit.z });
        Assert.Equal(TileOf("P3"), gm.tileSelected);
    }
}
