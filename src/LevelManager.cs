/*
 * A stage button that picks one of four display states from the player's progress and opens its
 * stage when pressed.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public partial class LevelManager : MonoBehaviour {
    public GameObject goActive;
    public GameObject goLocked;
    public GameObject goFinished;
    public GameObject goUnfinished;
    public int nChapter = 1;
    public int nStage = 1;
    private AudioSource asUISource;
    private AudioClip acLevelTap;

    /// <summary>
    /// State 1 marks the stage being played, 2 any earlier stage, 3 the latest stage reached, and 0
    /// any stage after it. With latest 2/5 and current 2/3, stage 2/3 gets 1, 1/7 and 2/4 get 2,
    /// 2/5 gets 3, and 2/6 and 3/1 get 0.
    /// </summary>
    public void UpdateButtonState(int nLatestChapter = 1, int nLatestStage = 1, int nCurrentChapter = 1, int nCurrentStage = 1)
    {
        if (nLatestChapter > nChapter)
        {
            if (nCurrentChapter == nChapter && nCurrentStage == nStage)
            {
                ChangeState(1);
            }
            else
            {
                ChangeState(2);
            }
        }
        else if (nLatestChapter == nChapter)
        {
            if (nLatestStage > nStage)
            {
                if (nCurrentChapter == nChapter && nCurrentStage == nStage)
                {
                    ChangeState(1);
                }
                else
                {
                    ChangeState(2);
                }
            }
            else if (nLatestStage == nStage)
            {
                if (nCurrentChapter == nChapter && nCurrentStage == nStage)
                {
                    ChangeState(1);
                }
                else
                {
                    ChangeState(3);
                }
            }
            else
            {
                ChangeState(0);
            }
        }
        else
        {
            ChangeState(0);
        }
    }

    /// <summary>
    /// Plays the level-open sound, has SelectionManager start this stage, and sets the level-button
    /// flag on the manager.
    /// </summary>
    public void SetLevelButton()
    {
        SelectionManager.instance.asUISound.PlayOneShot(SelectionManager.instance.acLevelOpen);
        SelectionManager.instance.InitiateLevel(this.gameObject);
        GameManager.s_Instance.LevelButtonClicked(true);
    }
}
