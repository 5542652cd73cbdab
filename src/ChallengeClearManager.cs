/*
 * Shows one challenge-clear popup for each entry in ChallengeClearDao.DtoList, as a coroutine that
 * waits for each popup to close before opening the next, then resets the DAO. It does nothing
 * unless both beginner-improvement feature switches are on.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;


///<summary>
///チャレンジクリア管理用クラス
///</summary>
public class ChallengeClearManager : MonoBehaviour
{

    /// <summary>
    ///ChallengeClear管理
    /// </summary>
    public static IEnumerator ShowPopup()
    {
        // Either switch being off, or a null list, ends the coroutine before Reset runs, so any
        // queued entries stay in the DAO.
        if (MasterDao.FunctionDao.isEnableBeginnerImprovement() == false)
        {
            yield break;
        }

        if (MasterDao.FunctionDao.isEnableBeginnerImprovementChallengeClear() == false)
        {
            yield break;
        }

        IList<ChallengeClearDto> dtoList = ChallengeClearDao.DtoList;

        if (dtoList == null)
        {
            yield break;
        }

        foreach (var dto in dtoList)
        {
            // Each popup gets its own flag. The close callback sets it, and the loop below checks
            // it once per frame, so popups appear one at a time in list order.
            bool closeFlag = false;

            var unityObj = CommonPopupManager.ShowPopup(
                Resources.Load<GameObject>("Prefabs/Popup/ChallengeClearPopup"),
                () => { closeFlag = true; }
                );

            var popup = unityObj.GetComponent<ChallengeClearPopup>();
            popup.ShowPopup(dto);

            while (!closeFlag)
            {
                yield return null;
            }
        }

        ChallengeClearDao.Reset();

    }//ShowPopup()

}//ChallengeClearManager
