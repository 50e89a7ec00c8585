/*
 * Each time the object is enabled, every grass piece and the base tile are shrunk to 60% and
 * tweened back to their original scale. The grass bounces back over 0.5 seconds and the tile grows
 * back over 0.15 seconds.
 */
using UnityEngine;

public class Grass : MonoBehaviour {
    public GameObject goGrassTile;
    public GameObject[] goGrass = new GameObject[5];
    private Vector3 v3Original;
    private Vector3 v3Small;

    void Start()
    {

    }

	void OnEnable()
    {
        for(int i = 0; i < goGrass.Length; i++)
        {
            v3Original = goGrass[i].transform.localScale;
            v3Small = goGrass[i].transform.localScale * 0.6f;
            goGrass[i].transform.localScale = v3Small;
            LeanTween.scale(goGrass[i], v3Original, 0.5f).setEase(LeanTweenType.easeOutBounce);
        }

        v3Original = goGrassTile.transform.localScale;
        v3Small = goGrassTile.transform.localScale * 0.6f;
        goGrassTile.transform.localScale = v3Small;
        LeanTween.scale(goGrassTile, v3Original, 0.15f);
    }

    // Update is called once per frame
    void Update () {
		
	}
}
