/*
 * Runs a tile-chaining puzzle as one persistent singleton. It tracks the selected tile, counts
 * moves and activated puzzle tiles, and plays the win sequence once the active count reaches one
 * less than the number of objects tagged "puzzle". Win, game over and their reversal run as
 * InvokeRepeating loops. Each loop steps camera field of view, vignette, blur or a UI alpha a
 * little per call and cancels itself at its limit. Chapter and stage progress, language and
 * volumes are read from PlayerPrefs in Awake and saved as they change. Stage buttons in goStages
 * are refreshed through their LevelManager, and SelectionManager.instance supplies panels, sounds
 * and the current scene.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using System;
using SmartLocalization;

public class GameManager : MonoBehaviour
{
    /// <summary>
    /// Set by the first instance to run Awake; any later copy destroys its GameObject, so other
    /// scripts reach the manager through this field.
    /// </summary>
    public static GameManager s_Instance = null;

    /// <summary>
    /// CurrentBuild picks between these. DEMO changes what ShowWinner does from stage 10 on, and
    /// how ShowGameOver and RevertGameOver handle blur.
    /// </summary>
    public enum enumBuildType
    {
        DEFAULT,
        DEMO
    }
    public enumBuildType CurrentBuild;


    public AudioSource asAmbient;
    public AudioSource asBGM;
    public AudioSource asSFX;

    public AudioClip acBGMusic;
    public AudioClip acAmbientMusic;
    public AudioClip acRabbitHop;
    public AudioClip acRabbitLand;
    public AudioClip acRabbitTunnel;
    public AudioClip acRabbitSummon;
    public AudioClip acRabbitRoad;

    public AudioClip acWinner;

    /// <summary>
    /// True until GameStart runs; ResetGameStart and GameReset set it back to true.
    /// </summary>
    private bool bFirstChain = true;
    public delegate void TileDirectionHandler();
    /// <summary>
    /// Raised from SelectTile on every selection once the game has started; it is null-checked
    /// because an event with no subscribers is null.
    /// </summary>
    public event TileDirectionHandler DirectionalEvent;

    /// <summary>
    /// tileSelected is the newest selection, prevTileSelected the one before it, and
    /// originTileSelected the tile passed to GameStart.
    /// </summary>
    public Tile tileSelected;
    public Tile prevTileSelected;
    public Tile originTileSelected;
    private bool bGameStart;
    private bool bLevelSelected;
    private bool bButtonClicked;
    /// <summary>
    /// Set true at the end of GameReset and cleared by SelectTile before a new start; while it is
    /// true GameReset does nothing, so only one reset runs between selections.
    /// </summary>
    private bool bResetClicked;
    private bool bNextClicked;
    /// <summary>
    /// bGameEnd is set once the win threshold in ActivateTile is reached; bGameOver blocks touch
    /// input in Update until GameReset clears it.
    /// </summary>
    public bool bGameEnd;
    public bool bGameOver;
    public bool bFinished;
    public bool bZoomFinished;

    public int nPuzzleCount;
    public int nPuzzleActive;
    public int nMoveCount;

    /// <summary>
    /// GAMEOVER overwrites these two with the camera's current vignette intensity and blur, so
    /// RevertGameOver returns to what was on screen before.
    /// </summary>
    float fDefaultVignette = 0.036f;
    float fDefaultBlur = 0.05f;
    /// <summary>
    /// Shared accumulator for the Next-button and store-panel fades, zeroed before each fade
    /// starts; RevertGameOver reuses it as its fixed step of 0.03.
    /// </summary>
    float falpha;
    float falpha2;

    public float fMasterBGM;
    public float fMasterSFX;


    public GameObject goSliderBGM;
    public GameObject goSliderSFX;
    public GameObject goRabbit;
    public GameObject goCurrentTile;
    public GameObject goPrevTile;
    public GameObject goNextTile;
    public GameObject goNewTile;
    public GameObject goCurrentStage;
    /// <summary>
    /// Stage buttons in play order; nCurrentIndex plus one is treated as the next stage by
    /// FinishCurrentStage and GetNextLevel.
    /// </summary>
    public GameObject[] goStages = new GameObject[50];
    public int nStageLength;
    public int nCurrentIndex;
    public int nCurrentChapter;
    public int nLatestChapter;
    public int nCurrentStage;
    public int nLatestStage;
    public int nCloudId;
    public int nUnlockable;

    public string sLanguage = "English";
    public int nLanguageVal;
    public Material matGreyWell;
    public GameObject goConfetti;
    public GameObject goClouds;
    public GameObject PuzzleCam;
    private Vector3 v3PuzzleCam;
    private bool bZoom;
    private bool bZoomIn;
    private bool bZoomOut;
    /// <summary>
    /// Copy of bGameEnd taken in GameReset just before that flag is cleared.
    /// </summary>
    private bool bRevertAfterWin;
    /// <summary>
    /// Field-of-view limits for the zoom loops: 35 and 45 on iPad, 25 and 35 elsewhere, set in
    /// Awake and again on each scene load.
    /// </summary>
    private float fMaxZoomIn;
    private float fMaxZoomOut;
    public GameObject goBtnZoomIn;
    public GameObject goBtnZoomOut;
    public GameObject goTopBlackBG;
    public GameObject goBottomBlackBG;

    RaycastHit hit;

    public TileCollider.enumDirection enumCurrent;
    /// <summary>
    /// Starts at 4; ReduceArrowCounter lowers it by one and ResetArrowCounter restores 4, each only
    /// when passed true.
    /// </summary>
    public int nArrowCounter = 4;

    public bool IsFirstChain()
    {
        return bFirstChain;
    }
    /// <summary>
    /// Counts activated puzzle tiles up or down. On reaching the threshold it reveals every
    /// "winner" object, sets bGameEnd and hands off to CheckZoomedFinished, which shows the win now
    /// or after zooming out.
    /// </summary>
    public void ActivateTile(bool activate)
    {
        if (activate)
        {
            nPuzzleActive++;
            // With 12 objects tagged "puzzle" the threshold is 11, so the win fires on the
            // eleventh activation; overshooting past it does not fire again.
            if(nPuzzleActive == nPuzzleCount - 1)
            {
                Vector3 current;
                Vector3 descale = new Vector3();
                foreach(GameObject go in GameObject.FindGameObjectsWithTag("winner"))
                {
                    current = go.transform.localScale;
                    // The original scale is captured first; the object is shrunk to 60% and
                    // bounces back to that scale over one second.
                    descale = go.transform.localScale * 0.6f;
                    go.transform.localScale = descale;
                    go.GetComponent<MeshRenderer>().enabled = true;
                    LeanTween.scale(go, current, 1f).setEase(LeanTweenType.easeOutBounce);
                    if(go.transform.childCount == 1)
                    {
                        go.transform.GetChild(0).gameObject.SetActive(true);
                    }
                }
                bGameEnd = true;
                CheckZoomedFinished();
            }
        }
        else
        {
            nPuzzleActive--;
        }
        Debug.Log(" Active Puzzle : " + nPuzzleActive);
    }

    /// <summary>
    /// Sets bZoomFinished first so InvokeZoomOut cannot show the win twice. It then drops the
    /// clouds and restarts the confetti under the puzzle camera by deactivating and reactivating
    /// it. In the demo from stage 10 on, it shows the store panel, sets the unlockable flag and
    /// starts the game-over effect; otherwise it records progress and fades in the Next button.
    /// </summary>
    private void ShowWinner()
    {
        bZoomFinished = true;
        if (!goClouds.activeSelf)
        {
            goClouds.gameObject.SetActive(true);
        }
        // The tween id is kept so GameReset can cancel this drop before sending the clouds back
        // up.
        nCloudId = LeanTween.moveLocalY(goClouds, 0, 1.5f).setEase(LeanTweenType.easeOutBounce).id;

        goConfetti.transform.parent = GameObject.Find("Camera_Puzzle").transform;
        goConfetti.transform.localPosition = new Vector3(0, 0.139f, 0.302f);
        if (goConfetti.activeSelf)
        {
            goConfetti.SetActive(false);
        }
        goConfetti.SetActive(true);
        if (CurrentBuild == enumBuildType.DEMO)
        {
            if (nCurrentStage >= 10)
            {
                SelectionManager.instance.goSteamPanel.SetActive(true);
                falpha = 0;
                SetUnlockable(1);
                // Adds 0.01 alpha per call, so the panel is fully shown after 100 calls.
                InvokeRepeating("ShowSteamButton", 0f, 0.01f);
                GAMEOVER();
            }
            else
            {
                FinishCurrentStage();
                SelectionManager.instance.goBtnNext.SetActive(true);
                falpha = 0;
                InvokeRepeating("ShowNextButton", 0f, 0.01f);
            }
            asAmbient.PlayOneShot(acWinner);
        }
        else
        {
            FinishCurrentStage();
            SelectionManager.instance.goBtnNext.SetActive(true);
            asAmbient.PlayOneShot(acWinner);
            falpha = 0;
            InvokeRepeating("ShowNextButton", 0f, 0.01f);
        }
    }

    /// <summary>
    /// If zoomed in, zooms out first; InvokeZoomOut then calls ShowWinner when the field of view
    /// reaches its limit, because bGameEnd is set and bZoomFinished is not.
    /// </summary>
    private void CheckZoomedFinished()
    {
        if (bZoom)
        {
            ToggleZoom(false);
        }
        else
        {
            ShowWinner();
        }
    }

    /// <summary>
    /// Records the current vignette intensity and blur as the values to restore, then steps the
    /// effect up every 0.03 seconds through ShowGameOver.
    /// </summary>
    public void GAMEOVER()
    {
        bGameOver = true;
        fDefaultVignette = GameObject.Find("Camera_Puzzle").GetComponent<UnityStandardAssets.ImageEffects.VignetteAndChromaticAberration>().intensity;
        fDefaultBlur = GameObject.Find("Camera_Puzzle").GetComponent<UnityStandardAssets.ImageEffects.VignetteAndChromaticAberration>().blur;
        InvokeRepeating("ShowGameOver", 0f, 0.03f);
    }

    /// <summary>
    /// Each direction cancels the opposite loop first so the two never change the field of view at
    /// the same time; zooming out also tweens the camera back to the position saved at scene load.
    /// </summary>
    public void ToggleZoom(bool p_bool)
    {
        bZoom = p_bool;
        if (bZoom)
        {
            if (bZoomOut)
            {
                CancelInvoke("InvokeZoomOut");
                bZoomOut = false;
            }
            bZoomIn = true;
            goBtnZoomIn.SetActive(false);
            goBtnZoomOut.SetActive(true);
            InvokeRepeating("InvokeZoomIn", 0f, 0.01f);
        }
        else
        {
            if (bZoomIn)
            {
                CancelInvoke("InvokeZoomIn");
                bZoomIn = false;
            }
            LeanTween.moveLocal(PuzzleCam, v3PuzzleCam, 0.5f);
            goBtnZoomIn.SetActive(true);
            goBtnZoomOut.SetActive(false);
            bZoomOut = true;
            InvokeRepeating("InvokeZoomOut", 0f, 0.01f);
        }
    }

    /// <summary>
    /// Lowers the field of view by 0.25 per call; off iPad, going from 35 to 25 takes 40 calls.
    /// </summary>
    private void InvokeZoomIn()
    {
        if (PuzzleCam.GetComponent<Camera>().fieldOfView <= fMaxZoomIn)
        {
            CancelInvoke("InvokeZoomIn");
            bZoomIn = false;
        }
        else
        {
            PuzzleCam.GetComponent<Camera>().fieldOfView -= 0.25f;
        }
    }
    /// <summary>
    /// Raises the field of view by 0.25 per call until fMaxZoomOut; at that point it also shows a
    /// pending win that was waiting on the zoom.
    /// </summary>
    private void InvokeZoomOut()
    {
        if (PuzzleCam.GetComponent<Camera>().fieldOfView >= fMaxZoomOut)
        {
            CancelInvoke("InvokeZoomOut");
            bZoomOut = false;
            if(bGameEnd && !bZoomFinished)
            {
                ShowWinner();
            }
        }
        else
        {
            PuzzleCam.GetComponent<Camera>().fieldOfView += 0.25f;
        }
    }

    /// <summary>
    /// True forces full screen; false flips the current mode.
    /// </summary>
    public void ToggleFullScreen(bool p_bool)
    {
        if (p_bool)
        {
            Screen.fullScreen = true;
        }
        else
        {
            Screen.fullScreen = !Screen.fullScreen;
        }
    }

    /// <summary>
    /// Runs every 0.03 seconds after GameReset. Vignette intensity drops by 0.03 per call and is
    /// clamped to its saved value. In the default build the loop ends once blur falls below its
    /// saved value, and then both values are set back exactly.
    /// </summary>
    void RevertGameOver()
    {
        falpha = 0.03f;

        if (PuzzleCam.GetComponent<UnityStandardAssets.ImageEffects.VignetteAndChromaticAberration>().intensity > fDefaultVignette)
        {
            PuzzleCam.GetComponent<UnityStandardAssets.ImageEffects.VignetteAndChromaticAberration>().intensity -= falpha;
        }
        else
        {
            PuzzleCam.GetComponent<UnityStandardAssets.ImageEffects.VignetteAndChromaticAberration>().intensity = fDefaultVignette;
        }

        if (CurrentBuild == enumBuildType.DEFAULT)
        {
            if (PuzzleCam.GetComponent<UnityStandardAssets.ImageEffects.VignetteAndChromaticAberration>().blur >= fDefaultBlur)
            {
                PuzzleCam.GetComponent<UnityStandardAssets.ImageEffects.VignetteAndChromaticAberration>().blur -= falpha;
            }

            if (PuzzleCam.GetComponent<UnityStandardAssets.ImageEffects.VignetteAndChromaticAberration>().blur < fDefaultBlur)
            {
                CancelInvoke("RevertGameOver");
                PuzzleCam.GetComponent<UnityStandardAssets.ImageEffects.VignetteAndChromaticAberration>().intensity = fDefaultVignette;
                PuzzleCam.GetComponent<UnityStandardAssets.ImageEffects.VignetteAndChromaticAberration>().blur = fDefaultBlur;
            }
        }
        else
        {
            // In the demo build after a win the stop condition is vignette intensity, because
            // ShowGameOver did not raise blur in that case; the store panel fades with it. GameReset
            // has cleared bGameEnd by now, so it kept whether the game over followed a win.
            if (!bRevertAfterWin)
            {
                if (PuzzleCam.GetComponent<UnityStandardAssets.ImageEffects.VignetteAndChromaticAberration>().blur >= fDefaultBlur)
                {
                    PuzzleCam.GetComponent<UnityStandardAssets.ImageEffects.VignetteAndChromaticAberration>().blur -= falpha;
                }

                // The store panel fades at the same 0.03 step as blur and is hidden when the loop
                // ends.
                if (SelectionManager.instance.goSteamPanel.activeSelf)
                {
                    SelectionManager.instance.goSteamPanel.GetComponent<CanvasGroup>().alpha -= falpha;
                }
                if (PuzzleCam.GetComponent<UnityStandardAssets.ImageEffects.VignetteAndChromaticAberration>().blur < fDefaultBlur)
                {
                    CancelInvoke("RevertGameOver");
                    if (SelectionManager.instance.goSteamPanel.activeSelf)
                    {
                        SelectionManager.instance.goSteamPanel.GetComponent<CanvasGroup>().alpha = 0f;
                        SelectionManager.instance.goSteamPanel.SetActive(false);
                    }
                    PuzzleCam.GetComponent<UnityStandardAssets.ImageEffects.VignetteAndChromaticAberration>().intensity = fDefaultVignette;
                    PuzzleCam.GetComponent<UnityStandardAssets.ImageEffects.VignetteAndChromaticAberration>().blur = fDefaultBlur;
                }
            }
            else
            {
                if (SelectionManager.instance.goSteamPanel.activeSelf)
                {
                    SelectionManager.instance.goSteamPanel.GetComponent<CanvasGroup>().alpha -= falpha;
                }
                if (PuzzleCam.GetComponent<UnityStandardAssets.ImageEffects.VignetteAndChromaticAberration>().intensity < fDefaultVignette)
                {
                    CancelInvoke("RevertGameOver");
                    if (SelectionManager.instance.goSteamPanel.activeSelf)
                    {
                        SelectionManager.instance.goSteamPanel.GetComponent<CanvasGroup>().alpha = 0f;
                        SelectionManager.instance.goSteamPanel.SetActive(false);
                    }
                    PuzzleCam.GetComponent<UnityStandardAssets.ImageEffects.VignetteAndChromaticAberration>().intensity = fDefaultVignette;
                    PuzzleCam.GetComponent<UnityStandardAssets.ImageEffects.VignetteAndChromaticAberration>().intensity = fDefaultVignette;
                }
            }
        }
    }

    /// <summary>
    /// Raises vignette intensity by 0.01 per call up to 0.4 and blur by 0.03 up to 0.95. Where blur
    /// is raised, reaching 0.95 ends the loop: from a blur of 0.05 that takes about 30 calls, so
    /// intensity rises by only about 0.30. In the demo after a win, blur is untouched and the loop
    /// ends when intensity reaches 0.4.
    /// </summary>
    void ShowGameOver()
    {
        // This local shadows the falpha field, so a fade that is still running is not disturbed.
        float falpha = 0.01f;
        falpha2 = 0.03f;
        if (PuzzleCam.GetComponent<UnityStandardAssets.ImageEffects.VignetteAndChromaticAberration>().intensity < 0.4f)
        {
            PuzzleCam.GetComponent<UnityStandardAssets.ImageEffects.VignetteAndChromaticAberration>().intensity += falpha;
        }
        if (CurrentBuild == enumBuildType.DEFAULT)
        {
            if (PuzzleCam.GetComponent<UnityStandardAssets.ImageEffects.VignetteAndChromaticAberration>().blur < 0.95f)
            {
                PuzzleCam.GetComponent<UnityStandardAssets.ImageEffects.VignetteAndChromaticAberration>().blur += falpha2;
            }

            if (PuzzleCam.GetComponent<UnityStandardAssets.ImageEffects.VignetteAndChromaticAberration>().blur >= 0.95f)
            {
                CancelInvoke("ShowGameOver");
                PuzzleCam.GetComponent<UnityStandardAssets.ImageEffects.VignetteAndChromaticAberration>().blur = 0.95f;
            }
        }
        else
        {
            if (!bGameEnd)
            {
                if (PuzzleCam.GetComponent<UnityStandardAssets.ImageEffects.VignetteAndChromaticAberration>().blur < 0.95f)
                {
                    PuzzleCam.GetComponent<UnityStandardAssets.ImageEffects.VignetteAndChromaticAberration>().blur += falpha2;
                }

                if (PuzzleCam.GetComponent<UnityStandardAssets.ImageEffects.VignetteAndChromaticAberration>().blur >= 0.95f)
                {
                    CancelInvoke("ShowGameOver");
                    PuzzleCam.GetComponent<UnityStandardAssets.ImageEffects.VignetteAndChromaticAberration>().blur = 0.95f;
                }
            }
            else
            {
                if(PuzzleCam.GetComponent<UnityStandardAssets.ImageEffects.VignetteAndChromaticAberration>().intensity >= 0.4f)
                {
                    CancelInvoke("ShowGameOver");
                }
            }
        }
    }

    void exit()
    {
        Application.Quit();
    }

    // Use this for initialization
    void Awake()
    {
        // Only the first instance is kept and survives scene loads.
        if(s_Instance == null)
        {
            s_Instance = this;
            DontDestroyOnLoad(gameObject);
        }
        else
        {
            Destroy(gameObject);
        }

        // iPad gets wider zoom limits and no top and bottom black bars.
        if (SystemInfo.deviceModel.Contains("iPad"))
        {
            fMaxZoomOut = 45f;
            fMaxZoomIn = 35f;
            goTopBlackBG.SetActive(false);
            goBottomBlackBG.SetActive(false);
        }
        else
        {
            fMaxZoomOut = 35f;
            fMaxZoomIn = 25f;
            goTopBlackBG.SetActive(true);
            goBottomBlackBG.SetActive(true);
        }

        goBtnZoomIn.SetActive(true);
        goBtnZoomOut.SetActive(false);

        // The camera is found by name; its local position becomes the target ToggleZoom returns to
        // when zooming out.
        PuzzleCam = GameObject.Find("Camera_Puzzle");
        v3PuzzleCam = PuzzleCam.transform.localPosition;

        // With nothing saved, progress starts at chapter 1 stage 1, unlockable 0, English, and
        // both volumes 0.25.
        nLatestChapter = PlayerPrefs.GetInt("Chapter", 1);
        nLatestStage = PlayerPrefs.GetInt("Stage", 1);
        nUnlockable = PlayerPrefs.GetInt("Evergrow_Unlockable", 0);
        sLanguage = PlayerPrefs.GetString("Language", "English");
        nLanguageVal = PlayerPrefs.GetInt("LanguageVal", 0);

        fMasterBGM = PlayerPrefs.GetFloat("BGM", 0.25f);
        fMasterSFX = PlayerPrefs.GetFloat("SFX", 0.25f);
        goSliderBGM.GetComponent<Slider>().value = fMasterBGM;
        goSliderSFX.GetComponent<Slider>().value = fMasterSFX;

        // The BGM value drives both the music and ambient sources; the SFX value drives the
        // effects source and the UI sound.
        asBGM.volume = fMasterBGM;
        asAmbient.volume = fMasterBGM;
        asSFX.volume = fMasterSFX;
        SelectionManager.instance.asUISound.volume = fMasterSFX;

        // Play resumes at the latest stage reached.
        nCurrentStage = nLatestStage;
        nCurrentChapter = nLatestChapter;

        SelectionManager.instance.UpdateSelectionScreen(nLatestChapter);
        UpdateStageButtons();
    }

    public int GetUnlockable()
    {
        return nUnlockable;
    }

    /// <summary>
    /// Writes and saves at once, so the flag survives a quit.
    /// </summary>
    public void SetUnlockable(int nVal)
    {
        PlayerPrefs.SetInt("Evergrow_Unlockable", nVal);
        nUnlockable = nVal;
        PlayerPrefs.Save();
    }

    public void SetLanguage(string sLang, int nVal)
    {
        PlayerPrefs.SetString("Language", sLang);
        PlayerPrefs.SetInt("LanguageVal", nVal);
        PlayerPrefs.Save();
        sLanguage = sLang;
        nLanguageVal = nVal;
    }

    /// <summary>
    /// Reads the BGM slider, applies the value to the music and ambient sources and saves it.
    /// </summary>
    public void SaveBGM()
    {
        fMasterBGM = goSliderBGM.GetComponent<Slider>().value;
        asBGM.volume = fMasterBGM;
        asAmbient.volume = fMasterBGM;
        PlayerPrefs.SetFloat("BGM", fMasterBGM);
        PlayerPrefs.Save();
    }

    public void SaveSFX()
    {
        fMasterSFX = goSliderSFX.GetComponent<Slider>().value;
        asSFX.volume = fMasterSFX;
        SelectionManager.instance.asUISound.volume = fMasterSFX;
        PlayerPrefs.SetFloat("SFX", fMasterSFX);
        PlayerPrefs.Save();
    }

    /// <summary>
    /// Advances saved progress only when the finished stage is at or beyond the latest one.
    /// Replaying chapter 2 stage 3 with latest 2/5 changes nothing; finishing 2/5 makes latest 2/6.
    /// Ten stages make a chapter, and finishing a chapter's last stage when on the latest chapter
    /// moves to stage 1 of the next chapter. Past chapter 5, latest holds at 5/10 and bFinished is
    /// set.
    /// </summary>
    void FinishCurrentStage()
    {
        int n_chapter = 1;
        int n_stage = 1;
        bool b_update = false;

        if (nCurrentChapter > nLatestChapter)
        {
            b_update = true;
        }
        else if (nCurrentChapter == nLatestChapter)
        {
            if (nCurrentStage >= nLatestStage)
            {
                b_update = true;
            }
            else
            {
                b_update = false;
            }
        }
        else
        {
            b_update = false;
        }

        if (b_update)
        {
            if (nCurrentStage > 9)
            {
                n_stage = 1;
                n_chapter = nCurrentChapter + 1;

                if (n_chapter > 5)
                {
                    n_chapter = 5;
                    n_stage = 10;
                    bFinished = true;
                }
            }
            else
            {
                n_chapter = nLatestChapter;
                n_stage = nCurrentStage + 1;
            }

            if (n_stage < 1)
            {
                n_stage = 1;
            }

            PlayerPrefs.SetInt("Chapter", n_chapter);
            PlayerPrefs.SetInt("Stage", n_stage);
            PlayerPrefs.Save();
            nLatestChapter = n_chapter;
            nLatestStage = n_stage;

            // The finished stage's button gets state 2, the state UpdateButtonState gives stages
            // behind the latest; the next button gets 3, the state for the latest stage.
            goCurrentStage.GetComponent<LevelManager>().ChangeState(2);
            int n_next = nCurrentIndex + 1;
            if (n_next > goStages.Length)
            {
                n_next--;
            }
            SelectionManager.instance.UpdateSelectionScreen(n_chapter);
            UpdateStageButtons();

            if (!bFinished)
            {
                goStages[n_next].GetComponent<LevelManager>().ChangeState(3);
            }
        }
    }

    /// <summary>
    /// Passes the latest and current chapter and stage to every button in goStages, and each
    /// LevelManager picks its own state; every slot must hold an object with a LevelManager. It
    /// also sets nStageLength, which GetNextLevel relies on.
    /// </summary>
    public void UpdateStageButtons()
    {
        nStageLength = goStages.Length;

        for (int i = 0; i < nStageLength; i++)
        {
            goStages[i].GetComponent<LevelManager>().UpdateButtonState(nLatestChapter, nLatestStage, nCurrentChapter, nCurrentStage);
        }
    }

    /// <summary>
    /// Tints the Next button white with alpha rising 0.01 per call, ending at full opacity after
    /// 100 calls.
    /// </summary>
    void ShowNextButton()
    {
        falpha += 0.01f;
        SelectionManager.instance.goBtnNext.GetComponent<Image>().color = new Color(1, 1, 1, falpha);
        if (falpha >= 1f)
        {
            CancelInvoke("ShowNextButton");
        }
    }

    void ShowSteamButton()
    {
        falpha += 0.01f;
        SelectionManager.instance.goSteamPanel.GetComponent<CanvasGroup>().alpha = falpha;
        if (falpha >= 1f)
        {
            CancelInvoke("ShowSteamButton");
        }
    }

    /// <summary>
    /// Unity calls this after a scene loads; the manager persists, so it re-reads scene-specific
    /// state. For the puzzle scene it clears the end flags, counts "puzzle" tiles for the win
    /// threshold, clears the background overlay, resets the zoom limits and buttons, and finds the
    /// new camera. The end scene sets the camera straight to the zoomed-out field of view.
    /// </summary>
    void OnLevelWasLoaded()
    {
        if (SelectionManager.instance.CurrentScene == SelectionManager.enumSceneType.PUZZLESCENE)
        {
            nPuzzleCount = GameObject.FindGameObjectsWithTag("puzzle").Length;
            bGameEnd = false;
            bGameOver = false;
            bZoomFinished = false;
            SelectionManager.instance.imgBGTrans.color = new Color(SelectionManager.instance.imgBGTrans.color.r, SelectionManager.instance.imgBGTrans.color.g, SelectionManager.instance.imgBGTrans.color.b, 0f);
            SelectionManager.instance.InitTitleScreen();
            if (SystemInfo.deviceModel.Contains("iPad"))
            {
                fMaxZoomOut = 45f;
                fMaxZoomIn = 35f;
                goTopBlackBG.SetActive(false);
                goBottomBlackBG.SetActive(false);
            }
            else
            {
                fMaxZoomOut = 35f;
                fMaxZoomIn = 25f;
                goTopBlackBG.SetActive(true);
                goBottomBlackBG.SetActive(true);
            }
            goBtnZoomIn.SetActive(true);
            goBtnZoomOut.SetActive(false);
            PuzzleCam = GameObject.Find("Camera_Puzzle");
            v3PuzzleCam = PuzzleCam.transform.localPosition;
        }
        else if (SelectionManager.instance.CurrentScene == SelectionManager.enumSceneType.ENDSCENE)
        {
            bGameEnd = false;
            bGameOver = false;
            bZoomFinished = false;
            if (SystemInfo.deviceModel.Contains("iPad"))
            {
                fMaxZoomOut = 45f;
                fMaxZoomIn = 35f;
                goTopBlackBG.SetActive(false);
                goBottomBlackBG.SetActive(false);
            }
            else
            {
                fMaxZoomOut = 35f;
                fMaxZoomIn = 25f;
                goTopBlackBG.SetActive(true);
                goBottomBlackBG.SetActive(true);
            }
            PuzzleCam = GameObject.Find("Camera_Puzzle");
            PuzzleCam.GetComponent<Camera>().fieldOfView = fMaxZoomOut;
            SelectionManager.instance.imgBGTrans.color = new Color(SelectionManager.instance.imgBGTrans.color.r, SelectionManager.instance.imgBGTrans.color.g, SelectionManager.instance.imgBGTrans.color.b, 0f);
            SelectionManager.instance.InitEndingTitleScreen();
        }
    }
    
    
    //this function is for marking which tile is the latest tile selected by the user. call this for every selected tile
    public void SelectTile(Tile tile, bool chain = false)
    {
        // Before the game starts, a previous tile that never activated is reset; otherwise only
        // its arrows are hidden.
        if (tileSelected != null)
        {
            if (!tileSelected.bActivated && !s_Instance.Started())
            {
                tileSelected.Reset();
            }
            else
            {
                tileSelected.ShowArrows(false);
            }
        }
        

        // After the start, each selection counts a move and notifies DirectionalEvent subscribers.
        // Before it, the selection clears the reset flag and summons the rabbit on the chosen
        // tile.
        if (Started())
        {
            //move the rabbit
            nMoveCount++;
            if (DirectionalEvent != null)
            {
                DirectionalEvent();
            }
        }
        else
        {
            if (isResetButtonClicked())
            {
                ResetClicked(false);
            }
            // Deactivating then reactivating restarts the rabbit object before it is turned 180
            // degrees and placed on the tile.
            goRabbit.SetActive(false);
            goRabbit.SetActive(true);
            goRabbit.transform.localRotation = Quaternion.Euler(0, 180, 0);
            goRabbit.transform.position = new Vector3(tile.gameObject.transform.position.x, tile.gameObject.transform.position.y, tile.gameObject.transform.position.z);
            asSFX.PlayOneShot(acRabbitSummon);
        }
        // The old selection must be saved before it is overwritten.
        prevTileSelected = tileSelected;
        tileSelected = tile;

        tileSelected.ShowArrows(true);
    }

    /// <summary>
    /// Called with the tile the chain starts from; after this, SelectTile counts moves instead of
    /// summoning the rabbit.
    /// </summary>
    public void GameStart(Tile origin)
    {
        originTileSelected = origin;
        bGameStart = true;
        bFirstChain = false;
    }

    public bool Started()
    {
        return bGameStart;
    }

    /// <summary>
    /// Clears only selection and start state and the active-tile count; tiles, effects, bGameEnd
    /// and the clouds are left as they are, unlike GameReset.
    /// </summary>
    public void ResetGameStart()
    {
        bGameStart = false;
        tileSelected = null;
        prevTileSelected = null;
        originTileSelected = null;
        bGameStart = false;
        bFirstChain = true;
        nPuzzleActive = 0;
    }

    /// <summary>
    /// Full restart of the current puzzle, skipped while the reset flag from an earlier reset is
    /// still set.
    /// </summary>
    public void GameReset()
    {
        if (!isResetButtonClicked())
        {
            tileSelected = null;
            prevTileSelected = null;
            originTileSelected = null;
            bGameStart = false;
            // Saved before bGameEnd is cleared so RevertGameOver still knows whether this game
            // over followed a win.
            bRevertAfterWin = bGameEnd;
            bGameEnd = false;
            bZoomFinished = false;
            bFirstChain = true;
            nPuzzleActive = 0;
            // Every tile group is found by tag and reset; tunnel tiles also mark their well as
            // unused.
            foreach (GameObject go in GameObject.FindGameObjectsWithTag("puzzle"))
            {
                go.GetComponent<Tile>().Reset();
            }
            foreach (GameObject go in GameObject.FindGameObjectsWithTag("bridge"))
            {
                go.GetComponent<Tile>().Reset();
            }
            foreach (GameObject go in GameObject.FindGameObjectsWithTag("stop"))
            {
                go.GetComponent<Tile>().Reset();
            }
            foreach (GameObject go in GameObject.FindGameObjectsWithTag("tunnel"))
            {
                go.GetComponent<Tile>().Reset();
                go.GetComponent<Tile>().WellIsUsed(false);
            }

            foreach (GameObject go in GameObject.FindGameObjectsWithTag("directional"))
            {
                go.GetComponent<Tile>().Reset();
            }
            // Winner objects are hidden again along with their single child, ready for the next
            // win.
            foreach (GameObject go in GameObject.FindGameObjectsWithTag("winner"))
            {
                if(go.transform.childCount == 1)
                {
                    go.transform.GetChild(0).gameObject.SetActive(false);
                }
                go.GetComponent<MeshRenderer>().enabled = false;
            }
            
            goCurrentTile = null;
            goPrevTile = null;
            SelectionManager.instance.asUISound.PlayOneShot(SelectionManager.instance.acArrowTap);

            // A running game-over effect is stopped and reversed step by step every 0.03 seconds.
            if (bGameOver)
            {
                CancelInvoke("ShowGameOver");
                InvokeRepeating("RevertGameOver", 0f, 0.03f);
                bGameOver = false;
            }
            // The pending cloud drop is cancelled before the clouds move back up, so the two
            // tweens do not conflict.
            if (goClouds.activeSelf)
            {
                LeanTween.cancel(nCloudId);
                LeanTween.moveLocalY(goClouds, 1f, 0.75f).setEase(LeanTweenType.easeInBack);
            }
            goRabbit.SetActive(false);
            SelectionManager.instance.goBtnNext.SetActive(false);
            ResetClicked(true);
        }
    }

    // Use this for initialization
    void Start()
    {
        // Applies the language Awake loaded from PlayerPrefs.
        SelectionManager.instance.SetLanguage(sLanguage);
        SelectionManager.instance.UpdatePuzzleQuotes();
    }

    /// <summary>
    /// Only a touch that ends is handled, and only on the puzzle UI while not game over; the hit
    /// object is expected to carry a Tile. Read once a frame, as the touch's phase lasts one frame.
    /// </summary>
    void Update()
    {
        if (Input.touchCount > 0)
        {
            if (Input.GetTouch(0).phase == TouchPhase.Ended)
            {
                Ray ray = Camera.main.ScreenPointToRay(Input.GetTouch(0).position);
                if (Physics.Raycast(ray, out hit, Mathf.Infinity) && SelectionManager.instance.CurrentUI == SelectionManager.enumUIType.Puzzle && !bGameOver)
                {
                    // Only the first touch is read; the ray uses the main camera.
                    hit.transform.GetComponent<Tile>().SelectedTile();
                }
            }
        }
    }

    public void SetDirection(TileCollider.enumDirection p_Direction)
    {
        enumCurrent = p_Direction;
    }

    /// <summary>
    /// Continues the chain from goCurrentTile in the direction last given to SetDirection;
    /// goCurrentTile must be set, and GameReset clears it.
    /// </summary>
    public void ContinueChain()
    {
        goCurrentTile.GetComponent<Tile>().Chain(enumCurrent);
    }

    public void ReduceArrowCounter(bool p_bBool)
    {
        if (p_bBool)
        {
            nArrowCounter--;
        }
    }

    public void ResetArrowCounter(bool p_bBool)
    {
        if (p_bBool)
        {
            nArrowCounter = 4;
        }
    }

    public int GetArrowCounter()
    {
        return (nArrowCounter);
    }

    public int GetMoveCount()
    {
        return nMoveCount;
    }

    /// <summary>
    /// Reads the chapter and stage from the stage's LevelManager; Array.IndexOf gives -1 if the
    /// stage is not in goStages.
    /// </summary>
    public void SetCurrentLevel(GameObject p_goStage)
    {
        goCurrentStage = p_goStage;
        nCurrentChapter = goCurrentStage.GetComponent<LevelManager>().nChapter;
        nCurrentStage = goCurrentStage.GetComponent<LevelManager>().nStage;

        nCurrentIndex = Array.IndexOf(goStages, goCurrentStage);
    }

    /// <summary>
    /// Opens a fixed web page with Application.OpenURL.
    /// </summary>
    public void OpenSteamURL()
    {
        Application.OpenURL("http://steamcommunity.com/sharedfiles/filedetails/?id=833365951");
    }

    /// <summary>
    /// Clamps to the last stage: with 50 stages and index 49 it returns stage 49 again.
    /// </summary>
    public GameObject GetNextLevel()
    {
        int i = nCurrentIndex + 1;
        if (i >= nStageLength)
        {
            i = nStageLength - 1;
        }
        return goStages[i].gameObject;
    }

    /// <summary>
    /// These flag pairs only store and return a value set by the caller.
    /// </summary>
    public void ButtonClicked(bool p_bBool)
    {
        bButtonClicked = p_bBool;
    }
    public bool IsButtonClicked()
    {
        return bButtonClicked;
    }

    public void ResetClicked(bool p_bBool)
    {
        bResetClicked = p_bBool;
    }
    public bool isResetButtonClicked()
    {
        return bResetClicked;
    }

    public void NextButtonClicked(bool p_bBool)
    {
        bNextClicked = p_bBool;
    }
    public bool isNextButtonClicked()
    {
        return bNextClicked;
    }

    public void LevelButtonClicked(bool p_bBool)
    {
        bLevelSelected = p_bBool;
    }
    public bool IsLevelButtonClicked()
    {
        return bLevelSelected;
    }

    /// <summary>
    /// Changes progress in memory only; unlike FinishCurrentStage, nothing is written to
    /// PlayerPrefs.
    /// </summary>
    public void UpdateLatestChapter(int nVal)
    {
        nLatestChapter = nVal;
    }

    public void UpdateLatestStage(int nVal)
    {
        nLatestStage = nVal;
    }
}
