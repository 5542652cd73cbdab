/*
 * Wraps server API calls, file downloads and texture fetches as Unity coroutines that callers run
 * by yielding on them or calling MoveNext. Api sends each request with the last known data-renewal
 * time and passes a successful response to the master, config, user and room data handlers. On
 * failure, Api hands the error to CheckErrorInfoAction, which shows a popup and reports through a
 * callback whether to retry. A single loading panel kept in a static field is shared by every
 * call; it is created lazily and shown or hidden around each request. Texture reads a cached file
 * when the URL carries the configured cache-type query parameter and the file already exists, and
 * otherwise downloads it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;
using SolteDor;
using SolteDor.Core;

/// <summary>
/// Every member is static, so the loading panel and the renewal time are shared by all requests in
/// the process.
/// </summary>
public class CommonWebRequest {
    //リトライ回数上限
    private const int RETRY_COUNT_MAX = 5;
    //ローディングパネル
    private static LoadingPanel mLoadingPanel;
    //更新日時チェック用
    private static int mLastRenewDataTime;


    //========================================
    // API関連
    //========================================
    public static IEnumerator Api(string apiPath, IDictionary<string, object> postDataMap = null, Action<string> callback = null, bool loading = true, Action errorCallback = null, bool isCache = false, string log_text = null) {
        if (loading) {
            //ローディングパネル用意
            CreateLoadingPanel();
        }

        // This stays empty if no attempt succeeds, so the callback can receive an empty string.
        string responseData = "";
        // The request closure captures this counter. It rises on each retry, so later failures
        // pass a higher count to CheckErrorInfoAction.
        int retryCount = 0;

        var webRequest = new VCHttpWebRequest();
        //URLセット
        webRequest.SetURL(apiPath);

        // A map from the caller is changed in place and must not already hold
        // "last_renew_data_time", because Dictionary.Add throws on a duplicate key. It must also
        // be a Dictionary<string, object>, because SetRequestParam receives it through a cast.
        if (postDataMap == null) {
            postDataMap = new Dictionary<string, object> { };
        }

        //データ更新日時チェック用
        postDataMap.Add("last_renew_data_time", mLastRenewDataTime);

        //API通信
        webRequest.SetRequestParam((Dictionary<string, object>)postDataMap, null);
        // The request callback sets these flags, and the code after the process loop reads them.
        bool renewDataFlag = false;
        bool masterErrorFlag = false;

        // One lambda handles both outcomes. A retry started from inside it runs within the same
        // process enumerator.
        var process = webRequest.ConnectStartAsync((response) => {
            //------------------
            //  通信成功
            //------------------
            if (response.result == true) {
                // The raw JSON is kept here and is what the final callback receives.
                responseData = response.data;

                //共通マスター
                masterErrorFlag = MasterDao.CheckCommonMasterData(responseData);

                //topapi以外は処理を行う
                if (apiPath != "/api/top_api.php") {
                    //設定系
                    MasterDao.CheckConfigData(responseData);

                    //ユーザー情報
                    UserDao.CheckCommonUserData(responseData);

                    //マイルーム(アバター)
                    MyRoomDao.CheckCommonUserData(responseData);

                    //最終データ更新日時
                    var dict = MiniJson.Deserialize(responseData) as Dictionary<string, object>;
                    // dict is null when the response is not a JSON object. The bool cast throws if
                    // renew_data_flag is not a boolean.
                    if (dict != null && dict.ContainsKey("renew_data_flag")) {
                        renewDataFlag = (bool)dict["renew_data_flag"];
                    }
                    if (dict != null && dict.ContainsKey("last_base_time_u")) {
                        // Stored in the static field so that the next Api call sends it as
                        // last_renew_data_time.
                        mLastRenewDataTime = Convert.ToInt32(dict["last_base_time_u"]);
                    }

                }
                // Reset after every successful response, including the top API.
                MasterDao.tibiIconNum = 0;
            }

            //------------------
            //  通信失敗
            //------------------
            else {
                //リトライ時に実行したいコールバック
                if (errorCallback != null) {
                    // Runs on each failure, including failures after a retry, and before the error
                    // popup appears.
                    errorCallback();
                }
                //ローディング消す
                if (loading) {
                    mLoadingPanel.Invisibul();
                }

                //エラーチェック
                CheckErrorInfoAction(response.errorInfo, (retry) => {
                    if (retry) {
                        if (loading) {
                            //ロードパネル復活
                            mLoadingPanel.Visible(700);
                        }
                        //API リトライ
                        response.errorInfo.OnRetry();
                        retryCount++;
                    } else {
                        // When no retry is chosen the request is closed, and responseData keeps
                        // whatever it last held.
                        webRequest.Close();
                    }
                }, retryCount);
            }
        });

        if (loading) {
            // Shown only once the request and its callback exist.
            mLoadingPanel.Visible(700);
        }

        //リトライ必要の可能性があるので、UNITY本体で個別で通信している
        while (process.MoveNext()) {
            // Advances the request one step per frame until it and any retries finish.
            yield return null;
        }

        //ローディング消す
        if (loading) {
            // Hidden before any follow-up popup or scene change.
            mLoadingPanel.Invisibul();
        }

        // After a master-data error the player returns to the top scene. Execution then continues,
        // so the callback still runs unless renewDataFlag is set.
        if (masterErrorFlag) {
            bool isDone = false;
            // The popup's close action flips isDone, which ends the wait loop below.
            CommonPopupManager.ShowSmallPopupMessage(Message.DataFileError, () => {
                isDone = true;
            });

            //ダイアログ終了待ち
            while (isDone == false) {
                yield return null;
            }

            // The scene load is driven inline so this coroutine finishes only after it completes.
            IEnumerator i = CommonSceneManager.LoadScene(SceneName.TopScene);

            while (i.MoveNext()) {
                yield return null;
            }

            // Pauses one second after the scene load before continuing.
            yield return new WaitForSeconds(1);
        }

        //更新実行
        if (renewDataFlag) {
            // The server asked for a data refresh, so the same popup-then-top-scene flow runs and
            // the caller's callback is skipped.
            bool isDone = false;
            CommonPopupManager.ShowSmallPopupMessage(Message.DataUpdate, () => {
                isDone = true;
            });

            //ダイアログ終了待ち
            while (isDone == false) {
                yield return null;
            }

            IEnumerator i = CommonSceneManager.LoadScene(SceneName.TopScene);

            while (i.MoveNext()) {
                yield return null;
            }

            yield return new WaitForSeconds(1);
        }
        //コールバック処理
        else if (callback != null) {
            // Reached only when no renewal was requested; a failed call passes an empty string.
            callback(responseData);
        }
    }

    // ダウンロード
    public static IEnumerator Download(string url, string savePath, Action<bool> callback, bool errPopupFlag = true, bool useFirstServer = true) {

        // These flags are shared with the progress lambda. isRetry and isDone are reset at the
        // start of each attempt.
        bool isRetry = false;
        bool isDone = false;
        bool errCheck = false;

        // Each pass is one download attempt, and the loop repeats while the user chooses Retry.
        do {
            isRetry = false;
            isDone = false;

            var process = VCDownloadUtility.StartDownload(url, savePath, (progress) => {
                // Only the final progress report is handled; intermediate reports are ignored.
                if (progress.IsEndDownload()) {
                    //Success
                    if (progress.GetResult() == VCDownloadResult.Success) {
                        if (callback != null) {
                            callback(true);
                        }

                        // Success ends the loop with callback(true).
                        isDone = true;
                        isRetry = false;
                        return;
                    }


                    //通信ポップアップが出ない場合
                    if (!errPopupFlag) {
                        // With popups disabled, a failure finishes at once with callback(false)
                        // and is not reported to the server.
                        isDone = true;
                        isRetry = false;
                        if (callback != null) {
                            callback(false);
                            return;
                        }
                    } else {
                        // Timeouts are not reported, but any other failure sets errCheck so an
                        // error report is posted after this attempt.
                        if (progress.GetResult() != VCDownloadResult.ErrorDownloadTimeout) {
                            errCheck = true;
                        }

                        // The timeout message is shown for every failure type.
                        string message = Message.ApiErrorTimeout;
                        MessagePopup.Format format = new MessagePopup.Format();
                        // Retry sets isRetry so the do-while runs again. Give up reports false and
                        // ends the loop.
                        format.SetButton(Message.ApiErrorButtonRetry, () => {
                            isDone = true;
                            isRetry = true;
                            CommonPopupManager.ClosePopup();
                        }, Message.ApiErrorButtonGiveup, () => {
                            if (callback != null) {
                                callback(false);
                            }
                            isDone = true;
                            isRetry = false;
                            CommonPopupManager.ClosePopup();
                        });
                        CommonPopupManager.ShowSmallPopupMessage(message, null, 20, format);
                    }
                }
            });

            // Runs the download to its end; the popup may still be open afterward.
            while (process.MoveNext())
                yield return null;

            // The flag is cleared before posting so a later retry pass reports its own failure.
            if (errCheck) {
                errCheck = false;

                IEnumerator processs = ErrorCallDao.DoErrorCallPostAPI(string.Format(Message.ErrorMaterial, url), ErrorCallDao.ERROR_TYPE.ERROR, 5f);
                while (processs.MoveNext()) {
                    yield return null;
                }
            }

            // Waits for a popup button, since the download enumerator can finish before the user
            // answers.
            while (!isDone)
                yield return null;
        } while (isRetry);
    }

    // テクスチャ取得
    public static IEnumerator Texture(string url, Action<Texture2D> callback, int width = 0, int height = 0) {

        // This is null when no cache parameter name is configured, the cache directory is empty,
        // or the URL lacks the parameter.
        string path = GetSaveFilePath(url);

        // Downloads when there is no cache path or the file is not yet saved. The path, possibly
        // null, is handed to the downloader.
        if (path == null || FileUtility.IsFile(path) == false) {
            // Logs only URLs without a "type=" query, whose images are fetched on every call.
            if (url.Contains("type=") == false) {
                Debug.Log("<color=yellow>Image Get Each Time!! : " + url + "</color>");
            }
            var process = VCDownloadUtility.StartDownloadTexture2D(url, path, (progress, backTexture) => {
                // The callback runs only on success, so on failure the caller never hears back.
                if (progress.GetResult() == VCDownloadResult.Success) {
                    if (callback != null) {
                        if (backTexture != null) {
                            backTexture.wrapMode = TextureWrapMode.Clamp;
                        }
                        callback(backTexture);
                    }
                }
            });

            while (process.MoveNext()) {
                yield return null;
            }
        } else {
            if (callback != null) {
                // width and height are passed through unchanged to the file loader.
                Texture2D backTexture = FileUtility.Texture2DFromFile(path, width, height);
                callback(backTexture);
            }
        }
    }


    //========================================
    // 内部処理
    //========================================
    //------------------------------
    //  ローディング
    //------------------------------
    /// <summary>
    /// ローディングパネル、返す
    /// </summary>
    public static LoadingPanel GetLoadingPanel() {
        //ローディングパネル用意
        CreateLoadingPanel();
        //返す
        return mLoadingPanel;
    }

    /// <summary>
    /// ローディングパネルを作る
    /// </summary>
    private static void CreateLoadingPanel() {
        //あったら作らない
        if (null != mLoadingPanel) {
            // Reuses the existing panel. Because Unity's == treats a destroyed object as null, a
            // panel destroyed by a scene change is rebuilt.
            return;
        }

        // Builds a fresh GameObject carrying only a LoadingPanel component.
        var loadingObj = new GameObject("Loading");
        mLoadingPanel = loadingObj.AddComponent<LoadingPanel>();
    }


    /// <summary>
    /// ローディングパネルを消す
    /// </summary>
    public static void DestryLoadingPanel() {
        //なかったら処理しない
        if (null == mLoadingPanel) {
            return;
        }

        // Destroys the whole GameObject, not just the component.
        UnityEngine.Object.Destroy(mLoadingPanel.gameObject);
        // Cleared so the next CreateLoadingPanel call builds a new panel.
        mLoadingPanel = null;
    }


    //------------------------------
    // エラー関係
    //------------------------------

    /// <summary>
    /// エラーによってアクション起こす
    /// </summary>
    /// <param name="errorInfo"></param>
    /// <param name="doneCallback"></param>
    /// <param name="retryCount"></param>
    public static void CheckErrorInfoAction(ApiErrorInfo errorInfo, Action<bool> doneCallback, int retryCount) {
        bool isRetry = false;
        bool isInquiry = false;

        var message = "";
        MessagePopup.Format format = new MessagePopup.Format();

        switch (errorInfo.errorStatus) {
            //-----------------------------------
            // 成功
            //-----------------------------------
            case VCHttpWebRequest.ErrorStatus.None:
                // No error, so the caller is told not to retry and no popup is shown.
                if (doneCallback != null) {
                    doneCallback(false);
                }
                return;

            //-----------------------------------
            // タイムアウト
            //-----------------------------------
            case VCHttpWebRequest.ErrorStatus.Timeout:
                //TIMEOUTリトライ回数チェック

                if (retryCount < RETRY_COUNT_MAX) {
                    // Below the limit the user may retry; otherwise the inquiry screen is offered.
                    message = Message.ApiErrorTimeout;
                    format.SetButton(Message.ApiErrorButtonRetry, () => {
                        isRetry = true;
                        CommonPopupManager.ClosePopup();
                    }, Message.ApiErrorButtonGiveup, () => {
                        CommonSceneManager.LoadSceneSync(SceneName.TopScene);
                    });
                }
                //問い合わせボタンのエラー画面へ
                else {
                    message = Message.ApiErrorInquiry;
                    format.SetButton(Message.ApiErrorButtonInquiry, () => {
                        isInquiry = true;
                        CommonPopupManager.ClosePopup();
                    }, Message.ApiErrorButtonGiveup, () => {
                        CommonSceneManager.LoadSceneSync(SceneName.TopScene);
                    });
                }
                break;


            //-----------------------------------
            // 機種変更
            //-----------------------------------
            case VCHttpWebRequest.ErrorStatus.Transferred:
                // Reset deletes the local user store, all PlayerPrefs, the saved story and the
                // Data folder, then goes to the top scene.
                message = Message.ApiErrorTransferred;
                format.SetButton(Message.ApiErrorButtonReset, () => {
                    //Users.sqlite、各保存ファイルの削除
                    VCUserRegisterUtility.UserDelete();
                    //PlayerPrefs削除
                    PlayerPrefs.DeleteAll();
                    ShortCutStoryHelper.RemoveStory();

                    //Data内保存されたデータ削除
                    FileUtility.DeleteDirectory(VCPlugin.GetPersistentDataPath() + "/Data");

                    CommonSceneManager.LoadSceneSync(SceneName.TopScene);
                }, Message.ApiErrorButtonQuit, () => {
                    Application.Quit();
                });
                break;


            //-----------------------------------
            // アカウント削除
            //-----------------------------------
            case VCHttpWebRequest.ErrorStatus.AccountDeleted:
                // The restore type is stored in session data before the restore scene loads.
                SessionData.Set(SessionDataKey.RESTORE_TYPE, 1);    //機種変更からの復帰
                CommonSceneManager.LoadSceneSync(SceneName.UserRestoreScene);
                break;

            //-----------------------------------
            // メンテナンス
            //-----------------------------------
            case VCHttpWebRequest.ErrorStatus.Maintenance:
                // Shows the server's own maintenance text. OK requests a retry, so Api sends the
                // call again.
                message = errorInfo.message;
                format.SetButton(Message.OK, () => {
                    isRetry = true;
                    CommonPopupManager.ClosePopup();
                });
                break;

            //部分メンテナンスエラー
            case VCHttpWebRequest.ErrorStatus.MaintenanceParts:
                // Partial maintenance sends the player back to the top scene with no retry.
                message = errorInfo.message;
                format.SetButton(Message.OK, () => {
                    CommonSceneManager.LoadSceneSync(SceneName.TopScene);
                });
                break;

            //-----------------------------------
            // アップデート
            //-----------------------------------
            case VCHttpWebRequest.ErrorStatus.ForceUpdate:
                CommonPopupManager.ShowPopup(Resources.Load<GameObject>("Prefabs/Popup/UpdateMessagePopup"), null);
                break;

            //-----------------------------------
            // API エラー
            //-----------------------------------
            case VCHttpWebRequest.ErrorStatus.ApiError:
                // The server message is preferred; otherwise the error code is formatted into a
                // generic message.
                if (!string.IsNullOrEmpty(errorInfo.message)) {
                    message = errorInfo.message;
                } else {
                    message = string.Format(Message.ApiErrorApiErrorCode, errorInfo.code);
                }

                //IERROR表示リトライ回数チェック
                if (retryCount < RETRY_COUNT_MAX) {
                    // Same Retry and Give up pair as the timeout case, under the same retry limit.
                    format.SetButton(Message.ApiErrorButtonRetry, () => {
                        isRetry = true;
                        CommonPopupManager.ClosePopup();
                    }, Message.ApiErrorButtonGiveup, () => {
                        CommonSceneManager.LoadSceneSync(SceneName.TopScene);
                    });
                }
                //問い合わせボタンのエラー画面へ
                else {
                    // Past the limit the server message is replaced by the inquiry text.
                    message = Message.ApiErrorInquiry;
                    format.SetButton(Message.ApiErrorButtonInquiry, () => {
                        isInquiry = true;
                        CommonPopupManager.ClosePopup();
                    }, Message.ApiErrorButtonGiveup, () => {
                        CommonSceneManager.LoadSceneSync(SceneName.TopScene);
                    });
                }
                break;

            //-----------------------------------
            // その他値異常
            //-----------------------------------
            case VCHttpWebRequest.ErrorStatus.Exception:
                // Falls back from the message to a positive code and then to the unknown-error
                // text; a code of zero or below counts as unknown.
                if (!string.IsNullOrEmpty(errorInfo.message)) {
                    message = errorInfo.message;
                } else if (0 < errorInfo.code) {
                    message = string.Format(Message.ApiErrorApiErrorCode, errorInfo.code);
                } else {
                    message = Message.ApiErrorUnknown;
                }
                format.SetButton(Message.OK, () => {
                    CommonSceneManager.LoadSceneSync(SceneName.TopScene);
                });
                break;

            default:
                // Any other status shows the unknown-error text and returns to the top scene on
                // OK.
                message = Message.ApiErrorUnknown;
                format.SetButton(Message.OK, () => {
                    CommonSceneManager.LoadSceneSync(SceneName.TopScene);
                });
                break;
        }

        // Every status except ForceUpdate shows the shared small popup, and its close action
        // decides the outcome.
        if (errorInfo.errorStatus != VCHttpWebRequest.ErrorStatus.ForceUpdate) {
            CommonPopupManager.ShowSmallPopupMessage(message, () => {
                // Inquiry opens the support page with the stored UID and quits the app without
                // calling doneCallback.
                if (isInquiry) {
                    CommonPopupManager.ClosePopup();
                    Application.OpenURL(string.Format("https://support.example/ggl/view_inquire.php?d={0}", VCPermanentData.GetData(VCPermanentData.KEY.UID)));
                    Application.Quit();
                    return;
                }

                if (doneCallback != null) {
                    // Reports the user's retry choice back to the caller, such as Api's
                    // retry-or-close branch.
                    doneCallback(isRetry);
                }
            }, 20, format);
        }
    }

    //------------------------------
    // ファイル関連
    //------------------------------

    // URLから保存場所取得
    private static string GetSaveFilePath(string url) {
        // Without a configured parameter name nothing is cached, so Texture always downloads.
        string cacheParamName = MasterDao.MCacheTypeParamName;
        if (cacheParamName == null || cacheParamName == "") {
            return null;
        }

        // Throws UriFormatException for a relative or malformed URL.
        var uri = new System.Uri(url);

        string urlname = uri.AbsolutePath;

        var parseQueryString = StringUtility.ParseQueryString(uri.Query);
        string path = null;
        //値が存在するとき
        if (parseQueryString != null && parseQueryString.ContainsKey(cacheParamName)) {
            // Throws if the parameter's value is not numeric.
            int cacheType = Convert.ToInt32(parseQueryString[cacheParamName]);
            path = FileUtility.GetCacheDirPath(cacheType, "");
            if (path == "") {
                return null;
            }
            // For example, with cache dir X and URL path /img/a.png, the daily type gives
            // X/yyyyMMdd/img/a.png, so each day uses a new file.
            if (cacheType == (int)FileUtility.CACHE_TYPE.Daily) {
                //毎日撮るやつは日付を入れる
                path = path + "/" + DateTime.Now.ToString("yyyyMMdd");
            }
            // AbsolutePath starts with "/", so no separator is added.
            path += urlname;
        }
        // Stays null when the query lacks the cache parameter.
        return path;
    }

    /// <summary>
    /// A lighter request that sends both POST and GET parameters. It has no loading panel, no error
    /// handling or retry, no renewal time, and no room-data or renewal-flag processing.
    /// </summary>
    public static IEnumerator AsynchronousAPI(
       string apiPath, IDictionary<string, object> postDataMap, IDictionary<string, object> getDataMap = null, Action<string> callback = null) {
        var webRequest = new VCHttpWebRequest();
        //URLセット
        webRequest.SetURL(apiPath);

        if (postDataMap == null) {
            postDataMap = new Dictionary<string, object> { };
        }
        // Both maps are cast to Dictionary<string, object> below, so other IDictionary types are
        // not accepted.
        if (getDataMap == null) {
            getDataMap = new Dictionary<string, object> { };
        }

        string responseData = "";

        //API通信
        webRequest.SetRequestParam((Dictionary<string, object>)postDataMap, (Dictionary<string, object>)getDataMap);
        var process = webRequest.ConnectStartAsync((response) => {
            //------------------
            //  通信成功
            //------------------
            if (response.result == true) {
                // The master-data check runs, but its error result is ignored here.
                responseData = response.data;

                //共通マスター
                MasterDao.CheckCommonMasterData(responseData);

                //設定系
                MasterDao.CheckConfigData(responseData);

                //ユーザー情報
                UserDao.CheckCommonUserData(responseData);
            }
        });

        // Advances the request one frame at a time.
        while (process.MoveNext()) {
            yield return null;
        }

        //単体返す用
        if (callback != null) {
            // The callback always runs, and a failed request passes an empty string.
            callback(responseData);
        }
    }
}
