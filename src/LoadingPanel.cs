/*
 * Builds an NGUI loading overlay at runtime: a spinning loading icon plus a randomly chosen
 * character image, parented under the main camera or the UIRoot. Awake assembles everything and
 * leaves the object inactive, so callers show it with Visible and hide it with Invisibul. The
 * chosen title and image number are kept in MasterDao, so later panels reuse them while those
 * values stay set.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.SceneManagement;

public class LoadingPanel : MonoBehaviour {
    Texture tibitexture;
    string imgPath;
    public LoadingPanel() : base() {
        iconTitleNameList = new List<string>(){
            "2ldk",
            "hoshi",
            "htkoi",
            "scndl",
            "sp2",
            "suite",
            "tokso",
       };
        // Each value is how many character images that title has; Awake picks a number from 1 up
        // to it.
        iconTitleDic = new Dictionary<string, int>(){
            {"2ldk",9},
            {"hoshi",12},
            {"htkoi",7},
            {"scndl",6},
            {"sp2",6},
            {"suite",5},
            {"tokso",9},
        };

    }

    List<string> iconTitleNameList;
    Dictionary<string, int> iconTitleDic;

    void Awake() {
        if (string.IsNullOrEmpty(MasterDao.loadingIconName)) {
            int num = UnityEngine.Random.Range(0, iconTitleNameList.Count);
            MasterDao.loadingIconName = iconTitleNameList[num];
        }
        gameObject.name = "LoadingPanel";
        gameObject.layer = LayerMask.NameToLayer("UI");
        // Falls back to the first UIRoot found when there is no main camera.
        if (null != Camera.main) {
            transform.parent = Camera.main.transform;
        } else {
            transform.parent = (GameObject.FindObjectOfType(typeof(UIRoot)) as UIRoot).transform;
        }
        transform.localPosition = Vector3.zero;
        transform.localScale = new Vector3(1f, 1f, 1f);
        UIPanel panel = gameObject.AddComponent<UIPanel>();
        panel.depth = 501;


        GameObject obj = new GameObject("Icon");
        obj.transform.parent = transform;
        obj.transform.localPosition = Vector3.zero;
        obj.transform.localScale = new Vector3(1f, 1f, 1f);
        Texture tex = Resources.Load("Common/loading") as Texture;
        UITexture uiTex = obj.AddComponent<UITexture>();
        uiTex.width = 80;
        uiTex.height = 80;
        uiTex.mainTexture = tex;
        // Turning z from 360 down to 0 with Loop style spins the icon continuously, one turn per
        // duration.
        TweenRotation rotTween = obj.AddComponent<TweenRotation>();
        rotTween.from.z = 360;
        rotTween.to.z = 0;
        rotTween.duration = 4;
        rotTween.style = UITweener.Style.Loop;

        GameObject chara = new GameObject("Icon_tibi");
        chara.transform.parent = transform;
        chara.transform.localPosition = Vector3.zero;
        chara.transform.localScale = new Vector3(1f, 1f, 1f);

        // Zero means no image has been picked yet; Random.Range excludes its upper bound, so the
        // +1 yields 1 to the count, e.g. 1 to 12 for "hoshi".
        if (MasterDao.tibiIconNum == 0) {
            MasterDao.tibiIconNum = UnityEngine.Random.Range(1, iconTitleDic[MasterDao.loadingIconName] + 1);
        }
        // For "htkoi" and 3 this gives "Common/tibi_chara/htkoi/loading_03"; a two-digit number
        // such as 12 gives "loading_012".
        imgPath = "Common/tibi_chara/" + MasterDao.loadingIconName + "/loading_0" + MasterDao.tibiIconNum;
        tibitexture = Resources.Load(imgPath) as Texture;
        UITexture uiTex_tibi = chara.AddComponent<UITexture>();
        uiTex_tibi.width = 50;
        uiTex_tibi.height = 50;
        uiTex_tibi.mainTexture = tibitexture;

        // In the three play scenes the panel uses a smaller icon spinning once per second and
        // hides the character.
        if (SceneManager.GetActiveScene().name == SceneName.PlayScene.ToString() ||
            SceneManager.GetActiveScene().name == SceneName.PlaySceneChatMode.ToString() ||
            SceneManager.GetActiveScene().name == SceneName.PlaySceneNovelMode.ToString()) {
            tex = Resources.Load("Common/loading_icon") as Texture;
            uiTex.width = 50;
            uiTex.height = 50;
            uiTex.mainTexture = tex;
            rotTween.duration = 1f;

            chara.SetActive(false);
        }

        // The 1000 by 1000 collider gives the panel a large hit area for NGUI events.
        BoxCollider col = gameObject.AddComponent<BoxCollider>();
        col.size = new Vector3(1000, 1000);

        Invisibul();
    }

    void OnDestroy() {
        CommonWebRequest.DestryLoadingPanel();
    }

    /// <summary>
    /// With a PopupCamera present the panel moves to the Popup layer at panelDepth, otherwise back
    /// to UI at the same depth 501 that Awake sets.
    /// </summary>
    public void Visible(int panelDepth = 700) {
        if (GameObject.Find("PopupCamera") != null) {
            gameObject.layer = LayerMask.NameToLayer("Popup");
            gameObject.GetComponent<UIPanel>().depth = panelDepth;
            // GetComponentInChildren checks the object itself first, so this is the panel's own
            // transform and the recursion covers every descendant; the root's layer is set above.
            Transform trans = GetComponentInChildren<Transform>(true);
            ChangeLayersRecursively(trans, "Popup");
        } else {
            gameObject.layer = LayerMask.NameToLayer("UI");
            gameObject.GetComponent<UIPanel>().depth = 501;
            Transform trans = GetComponentInChildren<Transform>(true);
            ChangeLayersRecursively(trans, "UI");
        }

        if (!gameObject.activeSelf) {
            gameObject.SetActive(true);
        }
    }

    public void Invisibul() {
        gameObject.SetActive(false);
    }

    void ChangeLayersRecursively(Transform t, string name) {
        foreach (Transform child in t) {
            child.gameObject.layer = LayerMask.NameToLayer(name);
            ChangeLayersRecursively(child, name);
        }
    }
}
