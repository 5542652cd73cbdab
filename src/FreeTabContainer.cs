/*
 * Builds the FREE tab of the home screen from layout lists already held by the DAOs, without
 * making an API call of its own. The first build runs one frame after Start. RemakeHomeFreeLayout
 * clears the table and builds it again. Common-category layouts are handed out first and the tab's
 * own layouts after them; each goes to HomeSceneController.CreateTabLayout as a coroutine started
 * on this component. The table is repositioned at the end. A static reference, found lazily in the
 * scene, serves as the singleton.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
///FREEタブ表示クラス
/// </summary>
public class FreeTabContainer : MonoBehaviour {
    /// <summary>
    /// シングルトンオブジェクト
    /// </summary>
    private static FreeTabContainer _Instance;
    
    [Header("Master")]
    /// <summary>
    /// コンテンツの親UITable
    /// </summary>
    [SerializeField]
    private UITable contentsTable;
    /// <summary>
    /// もっと見るを出す基準
    /// </summary>
    private const int SEE_MORE_COUNT = 20;

    /// <summary>
    /// シングルトンを返す
    /// </summary>
    public static FreeTabContainer Singleton() {
        // The scene is searched only while no reference is held, so the result is null if no
        // instance exists.
        if (_Instance == null) {
            _Instance = FindObjectOfType<FreeTabContainer>();
        }
        return _Instance;
    }

    /// 起動時に呼ばれるやつ
    void Start() {
        // Started as a coroutine so that the build waits one frame (see StartTask).
        StartCoroutine(this.StartTask());
    }
    void Update() {}
    /// タスク
    public System.Collections.IEnumerator StartTask() {
        //Update待ち
        yield return null;
        //Freeタブレイアウトセットアップ
        SetHomeFreeLayout();
    }
    /// <summary>
    /// HOMEページのFreeタブを更新する
    /// タブを開くたびに呼ばれる
    /// </summary>
    public void RemakeHomeFreeLayout() {
        // Each child is detached before Destroy because Unity removes destroyed objects only at
        // the end of the frame. Without the detach, the old rows would still be children when
        // SetHomeFreeLayout repositions the table.
        if (contentsTable.GetChildList() != null && contentsTable.GetChildList().Count != 0) {
            foreach (Transform child in contentsTable.GetChildList()) {
                var childComponent = (Component)child;
                childComponent.gameObject.transform.parent = null;
                Destroy(childComponent.gameObject);
            }
        }
        SetHomeFreeLayout();
    }
    
    /// Freeタブのセットアップ
    /// 必要なものはAPIで取ってこない
    /// Cache＆SessionでIconイメージなど取得
    private void SetHomeFreeLayout() {
        //無料タブのレイアウトを取得
		IList<MHomeLayoutDto> homeFreeLayoutDtoList = HomeFreeLayoutDao.MHomeLayoutDao.GetDtoList();
	    IList<MHomeLayoutDto> homeCommonFreeLayoutDtoList = HomeDao.MHomeLayoutDao.GetDtoListCommonCategoryList();
		// If the tab's own list is null or empty, nothing is built, not even the common layouts.
		if (homeFreeLayoutDtoList == null || homeFreeLayoutDtoList.Count == 0) {
			return;
		}
		var count = 0;
	    
	    // Common-category layouts are started before the tab's own layouts.
	    if (homeCommonFreeLayoutDtoList != null && homeCommonFreeLayoutDtoList.Count > 0) {
		    foreach(MHomeLayoutDto homeCommonFreeLayoutDto in  homeCommonFreeLayoutDtoList)
		    {
			    CreateLayout(homeCommonFreeLayoutDto, true);
			    count++;
            }
        }
		foreach(MHomeLayoutDto homeFreeLayoutDto in homeFreeLayoutDtoList)
		{
			CreateLayout(homeFreeLayoutDto, false);
			count++;
        }
	    
	    //表示順を更新
	    contentsTable.Reposition();
    }
    
    
    
    
    /// レイアウト作成
    private void CreateLayout(MHomeLayoutDto homeFreeLayoutDto, bool commonLayout)
    {
	    // The two branches differ only in their data source. Common layouts read HomeDao and pass
	    // null for the scenario choice banner source, while FREE layouts read HomeFreeLayoutDao,
	    // including its scenario choice banners.
	    if (commonLayout) {
		    //無料タブで共通コンテンツのレイアウト
		    StartCoroutine(HomeSceneController.Singleton().CreateTabLayout(homeFreeLayoutDto, contentsTable,
			    HomeDao.MHomeLayoutBannerDao,
			    HomeDao.MAnnounceBannerDao, HomeDao.MFeatureGroupDao, HomeDao.MFeatureListDao, null));
		    return;
	    }
	    	
	    //無料タブのレイアウト
	    StartCoroutine(HomeSceneController.Singleton().CreateTabLayout(homeFreeLayoutDto, contentsTable,
		    HomeFreeLayoutDao.MHomeLayoutBannerDao,
		    HomeFreeLayoutDao.MAnnounceBannerDao, HomeFreeLayoutDao.MFeatureGroupDao, HomeFreeLayoutDao.MFeatureListDao, HomeFreeLayoutDao.MHomeScenarioChoiceBannerDao));
	    
	  
    }
}
