// The start: does the engine's part for the game's scripts. It opens the splash, lets it load the
// saved chapter's title scene, opens the stage selection, picks the latest stage, taps the rabbit
// across the board to a win, and clicks Next. Run again, it starts from the saved progress.
using UnityEngine;

static class Program
{
    static void Main()
    {
        Scenes.Start("Splash");
        Host.RunUntil(() => Host.sScene != "Splash");
        Debug.Log("Scene " + Host.sScene);
        Host.RunUntil(() => GameObject.Find("TitleScreen").GetComponent<CanvasGroup>().alpha >= 1f);
        SelectionManager sm = SelectionManager.instance;
        GameManager gm = GameManager.s_Instance;
        Debug.Log("Title shown, music: " + string.Join(", ", gm.asBGM.played));

        Host.Click(GameObject.Find("PlayButton"), () => sm.OpenUI(sm.goSelectionPanel));
        Debug.Log("Selection screen on chapter " + sm.nChapterShown);
        GameObject goStage = gm.goStages[(gm.nLatestChapter - 1) * 10 + gm.nLatestStage - 1];
        Host.Click(goStage, goStage.GetComponent<LevelManager>().SetLevelButton);
        Host.Frames(5);
        Debug.Log("Scene " + Host.sScene + ": " + sm.txtTitle.text + " - " + sm.txtQuote.text);

        foreach (string sTile in new[] { "P0", "P1", "Bridge", "Turn", "P3", "Well1", "P4" })
        {
            Vector3 v3Tile = GameObject.Find(sTile).transform.position;
            Host.Tap(new Vector2(v3Tile.x, v3Tile.z));
            Host.Frames(40);
            Debug.Log("Tapped " + sTile + ", the rabbit is at " + gm.goRabbit.transform.position);
        }
        Host.Frames(100);
        Debug.Log("Won: " + gm.bGameEnd + ", Next shown: " + sm.goBtnNext.activeSelf);
        Debug.Log("Saved progress: chapter " + PlayerPrefs.GetInt("Chapter", 1) + " stage " + PlayerPrefs.GetInt("Stage", 1));

        Host.Click(sm.goBtnNext, sm.LoadNextLevel);
        Host.Frames(5);
        Debug.Log("Next: scene " + Host.sScene + ": " + sm.txtTitle.text);
    }
}
