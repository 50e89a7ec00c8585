using System.Linq;
using UnityEngine;
using UnityEngine.Purchasing;
using Xunit;

public class MenuTests : GameTest
{
    /// <summary>
    /// A button's state is shown by which of its named children (Locked, Active, Finished,
    /// Unfinished) is active.
    /// </summary>
    static bool Shown(GameObject button, string state) => button.transform.FindChild(state).gameObject.activeSelf;
    static GameObject StorePanel => Find("Managers").transform.FindChild("StorePanel").gameObject;

    /// <summary>
    /// A saved chapter of 3 opens the title scene Level0-3, and the test expects 9 to fall back to
    /// Level0-1.
    /// </summary>
    [Theory]
    [InlineData(3, "Level0-3")]
    [InlineData(9, "Level0-1")]
    public void SplashShowsPublishersAndLogoThenLoadsTheSavedChapter(int chapter, string scene)
    {
        PlayerPrefs.SetInt("Chapter", chapter);
        Scenes.Start("Splash");
        // Each wait must succeed in turn, so the publishers fade fully in before the logo starts,
        // and the scene changes last.
        Assert.True(Host.RunUntil(() => Find("Publishers").GetComponent<CanvasGroup>().alpha >= 1f));
        Assert.True(Host.RunUntil(() => Find("Logo").GetComponent<CanvasGroup>().alpha > 0f));
        Assert.True(Host.RunUntil(() => Host.sScene != "Splash"));
        Assert.Equal(scene, Host.sScene);
    }

    [Fact]
    public void TitleFadesInWithTheThemeAndTheSelectionGoesBackToIt()
    {
        // The test expects this tablet model to give the 45-degree field of view checked below.
        SystemInfo.deviceModel = "iPad Pro";
        OpenTitle();
        Assert.True(Host.RunUntil(() => Find("TitleScreen").GetComponent<CanvasGroup>().alpha >= 1f));
        Assert.True(Find("BlackScreen").GetComponent<CanvasGroup>().alpha <= 0f);
        Assert.Equal(new[] { "bgm_theme" }, gm.asBGM.played);
        Assert.Equal(45f, Camera.main.fieldOfView);

        sm.OpenUI(sm.goSelectionPanel);
        MainSceneManager.instance.ShowMainScreen();
        Assert.True(Host.RunUntil(() => !sm.goSelectionPanel.activeSelf));
        Assert.Equal(SelectionManager.enumUIType.Title, sm.CurrentUI);
    }

    [Fact]
    public void LaunchRestoresProgressSettingsAndLanguage()
    {
        Saved(2, 4);
        PlayerPrefs.SetFloat("BGM", 0.5f);
        PlayerPrefs.SetFloat("SFX", 0.75f);
        PlayerPrefs.SetString("Language", "French");
        OpenTitle("Level0-2");

        // With progress 2-4 saved, both the latest and the current stage start at chapter 2, stage
        // 4.
        Assert.Equal(new[] { 2, 4, 2, 4 }, new[] { gm.nLatestChapter, gm.nLatestStage, gm.nCurrentChapter, gm.nCurrentStage });
        Assert.Equal(0.5f, gm.goSliderBGM.GetComponent<UnityEngine.UI.Slider>().value);
        // BGM sets the music and ambient sources, and SFX sets the effects and UI sound sources.
        Assert.Equal(new[] { 0.5f, 0.5f, 0.75f, 0.75f }, new[] { gm.asBGM.volume, gm.asAmbient.volume, gm.asSFX.volume, sm.asUISound.volume });
        Assert.Equal(2, sm.nChapterShown);
        // Chapter pages count from 0, so chapter 2 is page 1.
        Assert.True(sm.goChapterPages[1].activeSelf && !sm.goChapterPages[0].activeSelf);
        Assert.Equal("Jouer", Find("PlayButton").GetComponent<UnityEngine.UI.Text>().text);
        Assert.StartsWith("L'herbe", sm.txtQuote.text);
    }

    [Fact]
    public void StageButtonsShowLockedPlayedFinishedAndLatest()
    {
        Saved(2, 4);
        OpenTitle();
        // Buttons are indexed (chapter - 1) * 10 + stage - 1. Stage 2-4 is index 13, so 0 to 12
        // are finished and 14 onward, up to the last button at 49, are locked.
        Assert.True(Shown(gm.goStages[0], "Finished") && Shown(gm.goStages[12], "Finished"));
        Assert.True(Shown(gm.goStages[13], "Active") && !Shown(gm.goStages[13], "Locked"));
        Assert.True(Shown(gm.goStages[14], "Locked") && Shown(gm.goStages[49], "Locked"));

        PlayStage(1, 2);
        // After 1-2 is replayed, index 1 is the active stage and the latest, 13, shows as
        // unfinished instead.
        gm.UpdateStageButtons();
        Assert.True(Shown(gm.goStages[1], "Active") && Shown(gm.goStages[13], "Unfinished"));
    }

    [Fact]
    public void ArrowsBrowseTheChapterPages()
    {
        OpenTitle();
        Assert.False(sm.goPrevArrow.activeSelf);
        // Four steps from page 0 reach page 4, the last one, where the next arrow hides.
        for (int i = 0; i < 4; i++)
        {
            sm.ShowNextChapter();
        }
        Assert.True(sm.goChapterPages[4].activeSelf && sm.goPrevArrow.activeSelf && !sm.goNextArrow.activeSelf);
        sm.ShowPrevChapter();
        Assert.True(sm.goChapterPages[3].activeSelf && sm.goNextArrow.activeSelf);
    }

    [Fact]
    public void PickingAStageLoadsItsSceneAndTitle()
    {
        OpenTitle();
        sm.OpenUI(sm.goSelectionPanel);
        PlayStage(1, 2);
        Assert.Equal("Level1-2", Host.sScene);
        Assert.Equal("Chapter 1-2", sm.txtTitle.text);
        Assert.Equal(5, gm.nPuzzleCount);
        Assert.True(gm.IsLevelButtonClicked());
        Assert.False(sm.goSelectionPanel.activeSelf);
        Assert.Equal(SelectionManager.enumUIType.Puzzle, sm.CurrentUI);
        Assert.Contains("level_open", sm.asUISound.played);
    }

    [Fact]
    public void NextLoadsTheNextStageAndAfterTheLastOneTheEnding()
    {
        OpenTitle();
        PlayStage(1, 3);
        // Finishing 1-3 lets Next load 1-4, whose own Next button is expected to be hidden.
        Win();
        sm.LoadNextLevel();
        Host.Frames(3);
        Assert.Equal("Level1-4", Host.sScene);
        Assert.False(sm.goBtnNext.activeSelf);

        // Stage 5-10 is index 49, the last button, so Next is expected to load the Ending scene.
        PlayStage(5, 10);
        Win();
        sm.LoadNextLevel();
        Host.Frames(3);
        Assert.Equal("Ending", Host.sScene);
        Assert.Equal("The End", sm.txtTitle.text);
    }

    [Fact]
    public void SettingsSaveVolumesToggleFullScreenAndOpenTheWorkshop()
    {
        OpenTitle();
        gm.goSliderBGM.GetComponent<UnityEngine.UI.Slider>().value = 0.8f;
        gm.SaveBGM();
        gm.goSliderSFX.GetComponent<UnityEngine.UI.Slider>().value = 0.1f;
        gm.SaveSFX();
        // Reload drops the in-memory table, so these reads pass only if SaveBGM and SaveSFX wrote
        // the file.
        PlayerPrefs.Reload();
        Assert.Equal(new[] { 0.8f, 0.1f }, new[] { PlayerPrefs.GetFloat("BGM"), PlayerPrefs.GetFloat("SFX") });
        Assert.Equal(new[] { 0.8f, 0.1f }, new[] { gm.asAmbient.volume, sm.asUISound.volume });

        Screen.fullScreen = false;
        // Either argument is expected to leave the screen full.
        gm.ToggleFullScreen(false);
        Assert.True(Screen.fullScreen);
        gm.ToggleFullScreen(true);
        Assert.True(Screen.fullScreen);
        gm.OpenSteamURL();
        Assert.Contains("filedetails", Application.openedURLs.Last());
    }

    [Fact]
    public void AChosenLanguageIsSavedAndChangesTheTexts()
    {
        OpenTitle();
        Host.Frame();
        Assert.Equal("Play", Find("PlayButton").GetComponent<UnityEngine.UI.Text>().text);
        // Language index 1 is French, and it is saved both by name and by index.
        sm.ChooseLanguage(1);
        Assert.Equal("Jouer", Find("PlayButton").GetComponent<UnityEngine.UI.Text>().text);
        Assert.StartsWith("Tout voyage", sm.txtQuote.text);
        PlayerPrefs.Reload();
        Assert.Equal(new object[] { "French", 1 }, new object[] { PlayerPrefs.GetString("Language"), PlayerPrefs.GetInt("LanguageVal") });
    }

    [Fact]
    public void TheUnpaidStoreMakesTheDemoAndItsPurchaseFails()
    {
        OpenTitle();
        GameObject goStore = StorePanel;
        sm.OpenUI(goStore);
        // With no receipt the game runs as the demo, and both the current and the latest stage are
        // expected at 2-1.
        Assert.Equal(GameManager.enumBuildType.DEMO, gm.CurrentBuild);
        Assert.True(sm.goUnlocker.activeSelf && Find("UnlockButton").activeSelf && Find("AssetLoader").activeSelf);
        Assert.Equal(new[] { 2, 1, 2, 1 }, new[] { gm.nCurrentChapter, gm.nCurrentStage, gm.nLatestChapter, gm.nLatestStage });

        IAPButton unlock = Find("UnlockButton").GetComponent<IAPButton>();
        // The stub store fails this purchase, so the build stays DEMO, and a restore with nothing
        // owned changes nothing either.
        unlock.Purchase();
        Assert.Equal(GameManager.enumBuildType.DEMO, gm.CurrentBuild);

        goStore.GetComponent<Purchasing>().RestorePurchases();
        Assert.Equal(GameManager.enumBuildType.DEMO, gm.CurrentBuild);

        // Once the product is owned, the same button succeeds, switching to the full build and
        // hiding both the unlocker and the button.
        UnityPurchasing.SetOwnedForTest("unlock_all_chapters", true);
        unlock.Purchase();
        Assert.Equal(GameManager.enumBuildType.DEFAULT, gm.CurrentBuild);
        Assert.False(sm.goUnlocker.activeSelf || unlock.gameObject.activeSelf);
    }

    [Fact]
    public void ARestoredPurchaseMakesTheFullGame()
    {
        OpenTitle();
        GameObject goStore = StorePanel;
        sm.OpenUI(goStore);
        UnityPurchasing.SetOwnedForTest("unlock_all_chapters", true);
        goStore.GetComponent<Purchasing>().RestorePurchases();
        Assert.Equal(GameManager.enumBuildType.DEFAULT, gm.CurrentBuild);
        Assert.False(sm.goUnlocker.activeSelf);
    }

    [Fact]
    public void TheDemoStopsAtStageTenWithTheStorePanel()
    {
        // Stage 1-10 ends the demo: winning it opens the store panel instead of Next and saves the
        // unlockable flag.
        Saved(1, 10);
        OpenTitle();
        sm.OpenUI(StorePanel);
        PlayStage(1, 10);
        Win();
        Assert.True(sm.goSteamPanel.activeSelf && gm.bGameOver && !sm.goBtnNext.activeSelf);
        PlayerPrefs.Reload();
        Assert.Equal(new[] { 1, 10, 1 }, new[] { PlayerPrefs.GetInt("Chapter"), PlayerPrefs.GetInt("Stage"), PlayerPrefs.GetInt("Evergrow_Unlockable") });
    }

    [Fact]
    public void AReplayedOlderStageSavesNothing()
    {
        Saved(2, 1);
        // This is written to the file first, since the Reload below discards values that were only
        // set in memory.
        PlayerPrefs.Save();
        OpenTitle();
        PlayStage(1, 3);
        Win();
        Assert.True(gm.bGameEnd);
        PlayerPrefs.Reload();
        // Winning 1-3 after reaching 2-1 leaves the saved progress at 2-1.
        Assert.Equal(new[] { 2, 1 }, new[] { PlayerPrefs.GetInt("Chapter"), PlayerPrefs.GetInt("Stage") });
    }

    [Fact]
    public void TheAdsPanelShowsAndroidAdsOpensTheirPageAndCloses()
    {
        OpenTitle();
        GameObject goAd = Find("com.example.hopper");
        Assert.NotNull(goAd);
        Host.Click(goAd, Find("AdsPanel").GetComponent<AdScript>().gotoPage);
        Assert.EndsWith("details?id=com.example.hopper", Application.openedURLs.Last());
        Find("AdsPanel").GetComponent<AdScript>().hideAds(Find("AdsPanel"));
        // The test runs a frame before expecting the panel to be gone.
        Host.Frame();
        Assert.Null(Find("AdsPanel"));
    }
}
