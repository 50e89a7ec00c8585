using UnityEngine;
using UnityEngine.Purchasing;
using Xunit;

// The engine stand-in and the game's singletons are static: one test at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Opens the game's scenes as the example does, with no saved progress, unpaid and on a phone.
/// </summary>
public abstract class GameTest
{
    protected GameManager gm => GameManager.s_Instance;
    protected SelectionManager sm => SelectionManager.instance;

    protected GameTest()
    {
        PlayerPrefs.DeleteAll();
        UnityPurchasing.SetOwnedForTest("unlock_all_chapters", false);
        SystemInfo.deviceModel = "Phone";
    }

    /// <summary>The title scene that the splash loads, woken and started.</summary>
    protected void OpenTitle(string scene = "Level0-1")
    {
        Scenes.Start(scene);
        Host.Frame();
    }

    /// <summary>The stage's button picked on the selection screen and its scene loaded.</summary>
    protected void PlayStage(int chapter, int stage)
    {
        gm.goStages[(chapter - 1) * 10 + stage - 1].GetComponent<LevelManager>().SetLevelButton();
        Host.Frames(3);
    }

    protected static GameObject Find(string name) => GameObject.Find(name);
    protected static Tile TileOf(string name) => Find(name).GetComponent<Tile>();

    /// <summary>Taps each tile in turn, waiting for the rabbit's hops to end.</summary>
    protected void Tap(params string[] tiles)
    {
        foreach (string tile in tiles)
        {
            Vector3 position = Find(tile).transform.position;
            Host.Tap(new Vector2(position.x, position.z));
            Host.Frames(40);
        }
    }

    /// <summary>The stage board's winning way from P0.</summary>
    protected void Win() => Tap("P0", "P1", "Bridge", "Turn", "P3", "Well1", "P4");

    protected Vector3 Rabbit => gm.goRabbit.transform.position;
    protected static bool Arrow(string tile, TileCollider.enumDirection side) => TileOf(tile).goArrows[(int)side].activeSelf;
    protected UnityStandardAssets.ImageEffects.VignetteAndChromaticAberration Effects => Find("Camera_Puzzle").GetComponent<UnityStandardAssets.ImageEffects.VignetteAndChromaticAberration>();

    /// <summary>Saved progress before the title scene wakes.</summary>
    protected static void Saved(int chapter, int stage)
    {
        PlayerPrefs.SetInt("Chapter", chapter);
        PlayerPrefs.SetInt("Stage", stage);
    }
}
