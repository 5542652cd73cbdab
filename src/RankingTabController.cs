/*
 * Builds the ranking tab only after the ranking data coroutine has finished. Start launches
 * StartTask, which waits on RankingTabDao.Using and then instantiates the ranking layout prefab as
 * a child of this object.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class RankingTabController : MonoBehaviour
{
    /// <summary>
    /// ランキングDto
    /// </summary>
    private IList<RankingDto> list = new List<RankingDto>();

    private void Awake()
    {
    }

    // Start is called before the first frame update
    private void Start()
    {
        StartCoroutine(StartTask());
    }

    /// <summary>
    /// ページ表示タスク
    /// </summary>
    private IEnumerator StartTask()
    {
        // Yielding the nested coroutine holds CreateLayout back until RankingTabDao.Using
        // completes, so the layout is never created before that work is done.
        yield return StartCoroutine(RankingTabDao.Using());
        CreateLayout();
    }

    /// <summary>
    /// レイアウトを作成する
    /// </summary>
    private void CreateLayout()
    {
        var rankingObject = (GameObject)Instantiate(Resources.Load("Prefabs/Scene/Home/Layout/Ranking"));
        rankingObject.name = "Ranking";

        // The prefab is parented first and then given a zero local position and unit scale, so it
        // sits at this object's origin at this object's size.
        rankingObject.transform.parent = transform;
        rankingObject.transform.localPosition = new Vector3(0f, 0f, 0f);
        rankingObject.transform.localScale = new Vector3(1f, 1f, 1f);
    }
}
