using UnityEngine;
using UnityEngine.EventSystems;

public class AdScript : MonoBehaviour
{

    void Start()
    {
        var content = transform.FindChild("Contents").gameObject;
        Debug.Log(content.name);

        var android = content.transform.FindChild("Android").gameObject;
        android.SetActive(true);
    }

    void Update()
    {

    }

    public void hideAds(GameObject go)
    {
        go.SetActive(false);
        Destroy(go);
    }

    public void gotoPage()
    {
        var btn = EventSystem.current.currentSelectedGameObject;
        Debug.Log("name :" + btn.transform.name);
        var pakageName = btn.transform.name;
#if UNITY_ANDROID
        Debug.Log("android");
        Application.OpenURL("https://play.google.com/store/apps/details?id=" + pakageName);
#elif UNITY_IPHONE
        Application.OpenURL("https://play.google.com/store/apps/details?id=" + pakageName);
#endif

    }
}
