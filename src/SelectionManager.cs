using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using SmartLocalization;

/// <summary>
/// Singleton beside GameManager that runs the menus: the stage selection pages, the panels, the
/// stage and ending titles, and the language of the texts.
/// </summary>
public class SelectionManager : MonoBehaviour
{
    public static SelectionManager instance = null;

    public enum enumSceneType
    {
        TITLESCENE,
        PUZZLESCENE,
        ENDSCENE
    }
    public enumSceneType CurrentScene;

    public enum enumUIType
    {
        Title,
        Puzzle
    }
    public enumUIType CurrentUI;

    public GameObject goSelectionPanel;
    public GameObject goSteamPanel;
    public GameObject goBtnNext;
    public GameObject goUnlocker;
    public GameObject goPrevArrow;
    public GameObject goNextArrow;
    // One page of ten stage buttons a chapter.
    public GameObject[] goChapterPages = new GameObject[5];
    public Image imgBGTrans;
    public Text txtTitle;
    public Text txtQuote;
    public AudioSource asUISound;
    public AudioClip acArrowTap;
    public AudioClip acLevelOpen;
    public string[] sLanguages = { "English", "French" };
    public int nChapterShown;

    void Awake()
    {
        if (instance == null)
        {
            instance = this;
        }
    }

    /// <summary>
    /// Shows the chapter's page of stage buttons, with an arrow on each side that has a chapter.
    /// </summary>
    public void UpdateSelectionScreen(int nChapter)
    {
        nChapterShown = nChapter;
        for (int i = 0; i < goChapterPages.Length; i++)
        {
            goChapterPages[i].SetActive(i == nChapter - 1);
        }
        goPrevArrow.SetActive(nChapter > 1);
        goNextArrow.SetActive(nChapter < goChapterPages.Length);
    }

    public void ShowPrevChapter()
    {
        asUISound.PlayOneShot(acArrowTap);
        UpdateSelectionScreen(nChapterShown - 1);
    }

    public void ShowNextChapter()
    {
        asUISound.PlayOneShot(acArrowTap);
        UpdateSelectionScreen(nChapterShown + 1);
    }

    public void OpenUI(GameObject goPanel)
    {
        asUISound.PlayOneShot(acArrowTap);
        goPanel.SetActive(true);
        goPanel.GetComponent<CanvasGroup>().alpha = 1f;
    }

    /// <summary>
    /// Loads the scene of the stage button, for example chapter 2 stage 3 is Level2-3.
    /// </summary>
    public void InitiateLevel(GameObject goStage)
    {
        GameManager.s_Instance.SetCurrentLevel(goStage);
        GameManager.s_Instance.ResetGameStart();
        goSelectionPanel.SetActive(false);
        goBtnNext.SetActive(false);
        CurrentScene = enumSceneType.PUZZLESCENE;
        CurrentUI = enumUIType.Puzzle;
        SceneManager.LoadScene("Level" + GameManager.s_Instance.nCurrentChapter + "-" + GameManager.s_Instance.nCurrentStage);
    }

    /// <summary>
    /// The Next button: the next stage, or the ending after the last one.
    /// </summary>
    public void LoadNextLevel()
    {
        GameManager.s_Instance.NextButtonClicked(true);
        GameObject goNext = GameManager.s_Instance.GetNextLevel();
        if (goNext == GameManager.s_Instance.goCurrentStage)
        {
            goBtnNext.SetActive(false);
            CurrentScene = enumSceneType.ENDSCENE;
            SceneManager.LoadScene("Ending");
        }
        else
        {
            InitiateLevel(goNext);
        }
    }

    public void InitTitleScreen()
    {
        txtTitle.text = LanguageManager.Instance.GetTextValue("Chapter") + " " + GameManager.s_Instance.nCurrentChapter + "-" + GameManager.s_Instance.nCurrentStage;
        UpdatePuzzleQuotes();
    }

    public void InitEndingTitleScreen()
    {
        txtTitle.text = LanguageManager.Instance.GetTextValue("Ending");
        txtQuote.text = LanguageManager.Instance.GetTextValue("EndingQuote");
    }

    public void SetLanguage(string sLang)
    {
        LanguageManager.Instance.ChangeLanguage(sLang);
    }

    /// <summary>
    /// The quote of the current chapter, in the current language.
    /// </summary>
    public void UpdatePuzzleQuotes()
    {
        txtQuote.text = LanguageManager.Instance.GetTextValue("Quote" + GameManager.s_Instance.nCurrentChapter);
    }

    /// <summary>
    /// The language choice: nVal is the index in sLanguages.
    /// </summary>
    public void ChooseLanguage(int nVal)
    {
        GameManager.s_Instance.SetLanguage(sLanguages[nVal], nVal);
        SetLanguage(sLanguages[nVal]);
        UpdatePuzzleQuotes();
    }
}
