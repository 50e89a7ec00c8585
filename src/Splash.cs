/*
 * Runs a splash sequence: the publishers panel fades in, holds about a second, disappears, then
 * the other panel fades in and a level scene chosen from the saved chapter loads. Steps chain
 * through InvokeRepeating and CancelInvoke by method-name strings, so renaming a method silently
 * breaks the chain.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class Splash : MonoBehaviour
{
    private int nChapter;
    private bool bChecker;
    public GameObject goIxtavo, goPublishers;

    // Use this for initialization
    void Awake()
    {
        // Adding 0.01 alpha per 0.01-second tick reaches 1 after about 100 ticks, roughly one
        // second.
        InvokeRepeating("FadeInPublishers", 0f, 0.01f);
    }

    void FadeInPublishers()
    {
        goPublishers.GetComponent<CanvasGroup>().alpha += 0.01f;
        if (goPublishers.GetComponent<CanvasGroup>().alpha >= 1f)
        {
            CancelInvoke("FadeInPublishers");
            // The first call comes after one second; its 15-second repeat never fires because
            // RemovePublishers cancels itself.
            InvokeRepeating("RemovePublishers", 1f, 15f);
        }
    }

    void RemovePublishers()
    {
        goPublishers.GetComponent<CanvasGroup>().alpha = 0f;
        CancelInvoke("RemovePublishers");
        InvokeRepeating("FadeInIxtavo", 0f, 0.01f);
    }


    void FadeInIxtavo()
    {
        goIxtavo.GetComponent<CanvasGroup>().alpha += 0.01f;
        if (goIxtavo.GetComponent<CanvasGroup>().alpha >= 1f)
        {
            CancelInvoke("FadeInIxtavo");
            // The saved chapter loads once the logo is fully shown.
            InitializeScene();
        }
    }

    void InitializeScene()
    {
        // A missing key yields 1, and any value outside 1 to 5 also loads Level0-1.
        switch(PlayerPrefs.GetInt("Chapter", 1))
        {
            case 1:SceneManager.LoadScene("Level0-1");break;
            case 2:SceneManager.LoadScene("Level0-2");break;
            case 3:SceneManager.LoadScene("Level0-3");break;
            case 4:SceneManager.LoadScene("Level0-4");break;
            case 5:SceneManager.LoadScene("Level0-5");break;
            default: SceneManager.LoadScene("Level0-1"); break;
        }
    }
}
