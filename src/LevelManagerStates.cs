using UnityEngine;

public partial class LevelManager
{
    /// <summary>
    /// Shows the one state object of the stage button: 0 locked, 1 being played, 2 finished, 3 the
    /// latest reached.
    /// </summary>
    public void ChangeState(int nState)
    {
        goLocked.SetActive(nState == 0);
        goActive.SetActive(nState == 1);
        goFinished.SetActive(nState == 2);
        goUnfinished.SetActive(nState == 3);
    }
}
