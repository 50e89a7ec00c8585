/*
 * Fades the scene in from black, then fades the title screen in. A later ShowMainScreen call
 * cross-fades the selection panel out and the title back in. Each fade is an InvokeRepeating
 * callback that steps the two shared alpha fields and cancels itself at its target, and the
 * black-screen fade chains into the title fade.
 */
using UnityEngine.UI;
using UnityEngine;

public class MainSceneManager : MonoBehaviour {
	/// <summary>
	/// Set by the first instance to wake; later instances leave it unchanged.
	/// </summary>
	public static MainSceneManager instance = null;
	public GameObject goCollider;
	public GameObject goSelectionManager;
	public GameObject goTitleScreen;
	public GameObject goBlackScreen;
	GameObject PuzzleCam;

	private float falpha;
	private float falpha2;

	void Awake() {
		if (instance == null) {
			instance = this;
		}
	}

	void Start () {
		InitiateScene();
		PuzzleCam = GameObject.Find("Camera_Puzzle");

		// iPad models get a 45 degree field of view, other devices 35.
		if(SystemInfo.deviceModel.Contains("iPad")) {
			PuzzleCam.GetComponent<Camera>().fieldOfView = 45.0f;
		} else {
			PuzzleCam.GetComponent<Camera>().fieldOfView = 35.0f;
		}

		GameManager.s_Instance.acBGMusic = Resources.Load("Audio/BGM/bgm_theme",typeof(AudioClip)) as AudioClip;
		GameManager.s_Instance.asBGM.Stop();
		GameManager.s_Instance.asBGM.clip = GameManager.s_Instance.acBGMusic;
		GameManager.s_Instance.asBGM.Play();
	}

	public void InitiateScene() {
		falpha = 0;
		falpha2 = 1;
		InvokeRepeating("RemoveBlackScreen", 0.0f, 0.01f);
	}

	public void RemoveBlackScreen() {
		falpha2 -= 0.01f;
		goBlackScreen.GetComponent<CanvasGroup>().alpha = falpha2;

		// Starting at 1 and dropping 0.01 per call, this takes about 100 calls before the title
		// fade begins.
		if(falpha2 <= 0.0f) {
			CancelInvoke("RemoveBlackScreen");
			InvokeRepeating("InitiateTransition", 0.0f, 0.02f);
		}
	}

	public void ShowMainScreen() {
		falpha = 0;
		falpha2 = 1;
		goCollider.gameObject.SetActive(true);
		SelectionManager.instance.asUISound.PlayOneShot(SelectionManager.instance.acArrowTap);
		InvokeRepeating("InitiateMainScreen", 0.0f, 0.01f);
	}

	void InitiateTransition() {
		falpha += 0.02f;
		goTitleScreen.GetComponent<CanvasGroup>().alpha = falpha;

		if(falpha >= 1.0f) {
			CancelInvoke("InitiateTransition");

		}
	}

	void InitiateMainScreen() {
		falpha += 0.02f;
		falpha2 -= 0.02f;
		SelectionManager.instance.goSelectionPanel.GetComponent<CanvasGroup>().alpha = falpha2;
		goTitleScreen.GetComponent<CanvasGroup>().alpha = falpha;
		// Both alphas move 0.02 per call, from 0 and 1, so they reach their limits together after
		// about 50 calls.
		if(falpha >= 1.0f && falpha2 <= 0.0f) {
			goCollider.SetActive(true);
			SelectionManager.instance.CurrentUI = SelectionManager.enumUIType.Title;
			SelectionManager.instance.goSelectionPanel.SetActive(false);
			CancelInvoke("InitiateMainScreen");
		}
	}
}
