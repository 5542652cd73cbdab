/*
 * Builds the feature tab's contents one frame after start. The home screen's common layouts go
 * first, then the tab's own, and each is passed to HomeSceneController.CreateTabLayout as a
 * coroutine that fills ContentsTable. Awake first hides every child already under that table.
 */
using System.Collections.Generic;
using System.Collections;
using UnityEngine;

public class FeatureTabContainer : MonoBehaviour
{
    static HomeSceneController _Instance;

    [SerializeField] Transform contentsTable;
    UITable contentsUiTable;

    public static HomeSceneController Singleton()
    {
        if (_Instance == null)
            _Instance = FindObjectOfType<HomeSceneController>();
        return _Instance;
    }

    void Awake()
    {
        // The serialized reference is replaced by a lookup of the ContentsTable child.
        contentsTable = transform.Find("ContentsTable").transform;

        foreach (Transform child in contentsTable)
        {
            child.gameObject.SetActive(false);
        }
        contentsUiTable = contentsTable.GetComponent<UITable>();
    }

    void Start()
    {
        StartCoroutine(StartTask());
    }

    IEnumerator StartTask()
    {
        // Waits one frame before reading the layout lists.
        yield return null;

        // ホームレイアウト取得
        SetHomeLayout();
    }

    public void SetHomeLayout()
    {
        // 特集階層にあるレイアウトを取る
        IList<MHomeLayoutDto> homeLayoutFeatureList = FeatureTabDao.MHomeLayoutDao.GetDtoList();
        // ホームの特集エリアの全てのレイアウトを取る
        IList<MHomeLayoutDto> homeLayoutCommonList = HomeDao.MHomeLayoutDao.GetDtoListCommonCategoryList();

        // Logs and stops only when there are no common layouts and the tab list is null or empty.
        if (homeLayoutCommonList == null)
        {
            if (homeLayoutFeatureList == null || homeLayoutFeatureList.Count == 0)
            {
                Debug.LogError("homeLayoutFeatureList is null");
                return;
            }
        }

        int row = 0;
        // ホームの特集エリアのレイアウトが生成されている場合だけ実行
        if (homeLayoutCommonList != null && homeLayoutCommonList.Count > 0)
        {
            // Common layout coroutines are started before the tab's own, in list order.
            foreach (MHomeLayoutDto homeLayoutDto in homeLayoutCommonList)
            {
                CreateLayout(homeLayoutDto, true);
                row += 1;
            }
        }

        foreach (MHomeLayoutDto homeLayoutDto in homeLayoutFeatureList)
        {
            CreateLayout(homeLayoutDto, false);
            row += 1;
        }
    }

    void CreateLayout(MHomeLayoutDto homeLayoutDto, bool commonLayout)
    {
        if (commonLayout)//HomeSceneContollerのやつを使う
        {
            // Common layouts read their sources from HomeDao and pass null for the scenario-choice
            // source; tab layouts take all five sources from FeatureTabDao.
            StartCoroutine(HomeSceneController.Singleton().CreateTabLayout(homeLayoutDto, contentsUiTable,
                HomeDao.MHomeLayoutBannerDao, HomeDao.MAnnounceBannerDao, HomeDao.MFeatureGroupDao, HomeDao.MFeatureListDao, null));
        }
        else//HomeSceneContollerのやつを使う
        {
            StartCoroutine(HomeSceneController.Singleton().CreateTabLayout(homeLayoutDto, contentsUiTable,
                FeatureTabDao.MHomeLayoutBannerDao, FeatureTabDao.MAnnounceBannerDao, FeatureTabDao.MFeatureGroupDao, FeatureTabDao.MFeatureListDao, FeatureTabDao.MHomeScenarioChoiceBannerDao));
        }
    }

    void Update()
    {
    }
}
