using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System;
using System.Security.Cryptography;

namespace SolteDor.Core
{
    /// <summary>
    /// An instance holds an ordered list of RequestItem and counts how many have finished. The
    /// static RequestList is shared by every instance, so two runs in progress never write to the
    /// same save path at once.
    /// </summary>
    public class VCDownloadRequest
    {
        #region == 公開 ==
        #region  == 静的  ==
        #region == 公開型 ==
        /// <summary>
        /// 進行状況(時間差なくしたい場合は receive 側でも)
        /// </summary>
        public class ProgressInfo
        {
            /// <summary>
            /// 進行度
            /// </summary>
            public float progress;

            /// <summary>
            /// ダウンロード情報
            /// </summary>
            public VCDownloadData downloadData;

            /// <summary>
            /// downloadData is set only by the end-of-request callback, so this stays false during
            /// every progress report and turns true on the final report.
            /// </summary>
            public bool IsEndDownload()
            {
                if (downloadData == null)
                    return false;
                return true;
            }

            /// <summary>
            /// Gives None until the request has ended, then whatever result the downloader
            /// recorded.
            /// </summary>
            public VCDownloadResult GetResult()
            {
                if (downloadData == null)
                    return VCDownloadResult.None;
                return downloadData.Result;
            }
        }
        #endregion   // == 公開型 ==

        #region == 公開関数 ==
        /// <summary>
        /// ダウンロード開始
        /// </summary>
        /// <param name="url">ダウンロードURL</param>
        /// <param name="save_path">保存パス</param>
        /// <param name="onProgress">進行状況受信</param>
        /// <returns>IEnumerator 外部から呼ぶ際は、StartCoroutineで</returns>
        public static IEnumerator StartDownload(string url, string save_path, Action<ProgressInfo> onProgress)
        {
            // One ProgressInfo object is mutated and passed on every report, so a caller that
            // keeps the reference sees later changes. onProgress is called without a null check,
            // so it must not be null.
            VCDownloadRequest req = CommonStartDownload(url, save_path);
            var info = new ProgressInfo();
            IEnumerator proc = req.ConnectStartAsync(
                progress =>
                {
                    info.progress = progress;
                    onProgress(info);
                },
                dd =>
                {
                    info.downloadData = dd;
                    onProgress(info);
                });
            // Forwarding each Current lets the caller's StartCoroutine advance the inner coroutine
            // frame by frame until the download and its cleanup are done.
            while (proc.MoveNext())
            {
                yield return proc.Current;
            }
        }

        /// <summary>
        /// ダウンロード(Texture2D) <br />
        /// www.texture で作成します
        /// </summary>
        /// <param name="url">ダウンロードURL</param>
        /// <param name="save_path">保存パス</param>
        /// <param name="onProgress">進行状況受信</param>
        /// <returns>IEnumerator 外部から呼ぶ際は、StartCoroutineで</returns>
        public static IEnumerator StartDownloadTexture2D(string url, string save_path, Action<ProgressInfo, Texture2D> onProgress)
        {
            VCDownloadRequest req = CommonStartDownload(url, save_path);
            var info = new ProgressInfo();
            IEnumerator proc = req.ConnectStartAsync(
                progress =>
                {
                    info.progress = progress;
                    onProgress(info, null);
                },
                dd =>
                {
                    info.downloadData = dd;
                    if (string.IsNullOrEmpty(dd.www.error))
                    {
                        onProgress(info, dd.www.texture);
                    }
                    else
                    {
                        onProgress(info, null);
                    }
                });
            while (proc.MoveNext())
            {
                yield return proc.Current;
            }
        }

        /// <summary>
        /// ダウンロード(AudioClip) <br />
        /// www.audioClip で作成します
        /// </summary>
        /// <param name="url">ダウンロードURL</param>
        /// <param name="save_path">保存パス</param>
        /// <param name="onProgress">進行状況受信</param>
        /// <returns>IEnumerator 外部から呼ぶ際は、StartCoroutineで</returns>
        public static IEnumerator StartDownloadAudioClip(string url, string save_path, Action<ProgressInfo, AudioClip> onProgress)
        {
            VCDownloadRequest req = CommonStartDownload(url, save_path);
            var info = new ProgressInfo();
            IEnumerator proc = req.ConnectStartAsync(
                progress =>
                {
                    info.progress = progress;
                    onProgress(info, null);
                },
                dd =>
                {
                    info.downloadData = dd;
                    if (string.IsNullOrEmpty(dd.www.error))
                    {
                        // Builds a 2D, streaming clip decoded as MPEG audio from the downloaded
                        // data.
                        onProgress(info, dd.www.GetAudioClip(false, true, AudioType.MPEG));
                    }
                    else
                    {
                        onProgress(info, null);
                    }
                });
            while (proc.MoveNext())
            {
                yield return proc.Current;
            }
        }

        /// <summary>
        /// ダウンロードOrキャッシュ <br />
        /// ダウンロードしていなければダウンロードする
        /// </summary>
        /// <param name="url">ダウンロードURL</param>
        /// <param name="onProgress">進行状況受信</param>
        /// <returns>IEnumerator 外部から呼ぶ際は、StartCoroutineで</returns>
        public static IEnumerator StartDownloadOrCache(string url, Action<ProgressInfo> onProgress)
        {
            // How the request is chosen, cached file or network, is decided in
            // CommonStartDownloadOrCache.
            VCDownloadRequest req = CommonStartDownloadOrCache(url);

            var info = new ProgressInfo();
            IEnumerator proc = req.ConnectStartAsync(
                progress =>
                {
                    info.progress = progress;
                    onProgress(info);
                },
                dd =>
                {
                    info.downloadData = dd;
                    onProgress(info);
                });
            while (proc.MoveNext())
            {
                yield return proc.Current;
            }
        }

        /// <summary>
        /// ダウンロードOrキャッシュ(Texture2D) <br />
        /// ダウンロードしていなければダウンロードする<br />
        /// www.texture で作成します
        /// </summary>
        /// <param name="url">ダウンロードURL</param>
        /// <param name="onProgress">進行状況受信</param>
        /// <returns>IEnumerator 外部から呼ぶ際は、StartCoroutineで</returns>
        public static IEnumerator StartDownloadOrCacheTexture2D(string url, Action<ProgressInfo, Texture2D> onProgress)
        {
            VCDownloadRequest req = CommonStartDownloadOrCache(url);

            var info = new ProgressInfo();
            IEnumerator proc = req.ConnectStartAsync(
                progress =>
                {
                    info.progress = progress;
                    onProgress(info, null);
                },
                dd =>
                {
                    info.downloadData = dd;
                    if (string.IsNullOrEmpty(dd.www.error))
                    {
                        onProgress(info, dd.www.texture);
                    }
                    else
                    {
                        onProgress(info, null);
                    }
                });
            while (proc.MoveNext())
            {
                yield return proc.Current;
            }
        }

        /// <summary>
        /// ダウンロードOrキャッシュ(AudioClip) <br />
        /// ダウンロードしていなければダウンロードする<br />
        /// www.audioClip で作成します
        /// </summary>
        /// <param name="url">ダウンロードURL</param>
        /// <param name="onProgress">進行状況受信</param>
        /// <returns>IEnumerator 外部から呼ぶ際は、StartCoroutineで</returns>
        public static IEnumerator StartDownloadOrCacheAudioClip(string url, Action<ProgressInfo, AudioClip> onProgress)
        {
            VCDownloadRequest req = CommonStartDownloadOrCache(url);

            var info = new ProgressInfo();
            IEnumerator proc = req.ConnectStartAsync(
                progress =>
                {
                    info.progress = progress;
                    onProgress(info, null);
                },
                dd =>
                {
                    info.downloadData = dd;
                    if (string.IsNullOrEmpty(dd.www.error))
                    {
                        // Uses the parameterless GetAudioClip overload, unlike the MPEG-typed call
                        // in StartDownloadAudioClip.
                        onProgress(info, dd.www.GetAudioClip());
                    }
                    else
                    {
                        onProgress(info, null);
                    }
                });
            while (proc.MoveNext())
            {
                yield return proc.Current;
            }
        }
        #endregion   // == 公開関数 ==
        #endregion  // == 静的 ==

        #region == 共通 ==
        #region == プロパティ ==
        /// <summary>
        /// ダウンロード完了した数
        /// </summary>
        public int DownloadedCount { get; protected set; }

        /// <summary>
        /// リクエストリスト数を取得
        /// </summary>
        /// <value>リクエスト数</value>
        public int RequestCount
        {
            get
            {
                if(reqList == null)
                    return 0;
                return reqList.Count;
            }
        }

        /// <summary>
        /// ダウンロード中か
        /// </summary>
        public bool IsConnect { get; protected set; }

        /// <summary>
        /// 全部のダウンロードが完了しているか
        /// </summary>
        public bool IsAllCompleted
        {
            get
            {
                if(reqList == null)
                    return true;
                // With the one-item requests built here, this turns true only after that item
                // downloaded and, when it has a save path, was written successfully.
                return reqList.Count == DownloadedCount;
            }
        }

        /// <summary>
        /// Seconds the WWW may go without any rise in progress before it counts as timed out; it is
        /// a stall limit, not a total limit.
        /// </summary>
        public float timeout { get; protected set;}
        #endregion   // == プロパティ ==
        #endregion   // == 共通 ==
        #endregion   // == 公開 ==

        #region == 非公開 ==
        #region == メンバ ==
        /// <summary>
        /// Downloaders of the current run only; rebuilt at the start of ConnectStartAsync and
        /// cleared at its end.
        /// </summary>
        List<VCDownloaderWWW> downloaderList;   // ダウンロード系リスト
        protected List<RequestItem> reqList;
        /// <summary>
        /// Every downloader of every instance that is in a run, used to find save paths in use;
        /// each access is under lock on the list itself.
        /// </summary>
        protected static List<VCDownloadData> RequestList = new List<VCDownloadData>();
        protected bool IsNotMemBytes;            // ダウンロードデータをメモリに配置しない
        #endregion   // == メンバ ==

        #region == 非公開型 ==
        /// <summary>
        /// リクエスト情報
        /// </summary>
        protected class RequestItem
        {
            public string url;
            public string savePath;
            public Dictionary<string, string> urlParam;

            /// <summary>
            /// A null savePath means the data is kept in memory and not written to a file.
            /// </summary>
            public RequestItem(string url, string save_path, Dictionary<string, string> url_param)
            {
                this.url = url;
                savePath = save_path;
                urlParam = url_param;
            }
        }
        #endregion   // == 非公開型 ==

        #region == 非公開関数 ==
        #region == コンストラクタ ==
        /// <summary>
        /// Protected, so callers get instances only from the static helpers below.
        /// </summary>
        protected VCDownloadRequest(float timeout)
        {
            reqList = new List<RequestItem>();
            DownloadedCount = 0;
            IsConnect = false;
            this.timeout = timeout;
        }

        /// <summary>
        /// Removes this instance's downloaders from the shared registry if a run never reached its
        /// own cleanup, for example when its coroutine was stopped early; otherwise their save
        /// paths would stay blocked.
        /// </summary>
        ~VCDownloadRequest()
        {
            if( downloaderList != null &&
                downloaderList.Count > 0)
            {
                lock (RequestList)
                {
                    for(int i = 0; i < downloaderList.Count; i++)
                    {
                        RequestList.Remove(downloaderList[i]);
                    }
                }
                downloaderList.Clear();
            }
        }
        #endregion   // == コンストラクタ ==

        /// <summary>
        /// ダウンロード開始 <br />
        /// 内部処理
        /// </summary>
        /// <param name="onProgress">進行状況受信</param>
        /// <param name="onOneRequestEnd">リクエスト1件終了時の受信</param>
        /// <returns>IEnumerator 外部から呼ぶ際は、StartCoroutineで</returns>
        IEnumerator ConnectStartAsync(Action<float> onProgress, Action<VCDownloaderWWW> onOneRequestEnd)
        {
            // A second run on the same instance is refused while one is in progress.
            if (IsConnect)
            {
                Debug.LogError("ダウンロード中です");
                yield break;
            }
            downloaderList = new List<VCDownloaderWWW>();

            // すでにダウンロード中のファイルがある場合は終わるまで待つ
            for (int req_cnt = DownloadedCount; req_cnt < reqList.Count; req_cnt++)
            {
                // Starts at DownloadedCount so items already fetched are not waited on again;
                // items without a save path never wait, and a busy path is polled once per frame.
                RequestItem req = reqList[req_cnt];
                if (string.IsNullOrEmpty(req.savePath))
                    continue;

                while (IsSavePathInUse(req.savePath))
                {
                    yield return null;
                }
            }

            // リクエスト生成
            for (int req_cnt = DownloadedCount; req_cnt < reqList.Count; req_cnt++)
            {
                RequestItem req = reqList[req_cnt];
                // Registering now makes other runs with the same save path wait until this run
                // finishes.
                var dlWWW = new VCDownloaderWWW(req.url, req.savePath, timeout, req.urlParam);
                downloaderList.Add(dlWWW);
                lock (RequestList)
                {
                    RequestList.Add(dlWWW);
                }
            }
            // Reached when every item was already downloaded; the run ends without setting
            // IsConnect.
            if (downloaderList.Count == 0)
            {
                Debug.LogError("ダウンロードリクエストがありません。");
                yield break;
            }

            IsConnect = true;


            // 通信開始
            for (int i = 0; i < downloaderList.Count; i++)
            {
                // Items run strictly one after another; the inner coroutine's values are replaced
                // by null, so each of its steps costs exactly one frame here.
                var e = downloaderList[i].Access(onProgress);
                while (e.MoveNext())
                {
                    yield return null;
                }

                if (onOneRequestEnd != null)
                {
                    // Called before the extra frame and WWWDispose below, so the callback can
                    // still read the WWW's texture, audio or error.
                    onOneRequestEnd(downloaderList[i]);
                }
                yield return null;

                downloaderList[i].WWWDispose();

                // A failed item stops the run; later items were already created and registered but
                // are never started.
                if (downloaderList[i].Result != VCDownloadResult.Success)
                {
                    // ダウンロードに成功していない場合は中断 
                    break;
                }
                // For a single item that succeeds, i is 0 and DownloadedCount becomes 1, matching
                // reqList.Count.
                DownloadedCount = i + 1;
            }
            // 通信キャンセル
            lock (RequestList)
            {
                // Runs after both success and failure, releasing the save paths so waiting runs
                // can continue.
                for (int i = 0; i < downloaderList.Count; i++)
                {
                    RequestList.Remove(downloaderList[i]);
                }
            }

            downloaderList.Clear();

            IsConnect = false;
        }

        protected static bool IsSavePathInUse(string savePath)
        {
            lock (RequestList)
            {
                // Matching is by string equality on SavePath; callers skip the check for null
                // paths.
                return RequestList.Find(find => find.SavePath == savePath) != null;
            }
        }

        #endregion   // == 非公開関数 ==

        #region == ダウンロード用共通関数群 ==
        private static VCDownloadRequest CommonStartDownload(string url, string save_path)
        {
            // The object initializer adds to the list the constructor has already created.
            return new VCDownloadRequest(10.0f)
            {
                reqList =
                {
                    new RequestItem(url, save_path, null)
                }
            };
        }

        private static VCDownloadRequest CommonStartDownloadOrCache(string url)
        {
            int index = url.LastIndexOf("?");
            string seed = "";
            string oriURL = url;
            // A '?' at position 0 is not split, and a trailing '?' yields an empty seed, which
            // disables caching below.
            if (index > 0)
            {
                seed = url.Substring(index + 1); 
                oriURL = url.Substring(0, index);
            }

            string dir = "";
            // urlで Dir 名
            SHA1CryptoServiceProvider sha1 = new SHA1CryptoServiceProvider();
            byte[] sha1Buffer = System.Text.Encoding.UTF8.GetBytes(oriURL);
            sha1Buffer = sha1.ComputeHash(sha1Buffer);
            // BitConverter gives uppercase hex pairs joined by hyphens; removing them leaves a
            // 40-character name that is the same for every query on one base URL.
            dir = BitConverter.ToString(sha1Buffer).Replace("-", string.Empty);

            // seedからファイル名
            var fineName = "";
            if (string.IsNullOrEmpty(seed) == false)
            {
                MD5CryptoServiceProvider md5 = new MD5CryptoServiceProvider();
                string md5Str = "";
                byte[] md5Buffer = System.Text.Encoding.UTF8.GetBytes(seed);
                md5Buffer = md5.ComputeHash(md5Buffer);
                md5Str = BitConverter.ToString(md5Buffer).Replace("-", string.Empty);

                // The file name joins the base-URL hash and a 32-character hash of the query, so a
                // new query gives a new file.
                fineName = Application.temporaryCachePath + "/" + dir + "_" + md5Str;

                // なければ古い物を削除する
                if (!System.IO.File.Exists(fineName))
                {
                    // A missing file for this query means any file with the same base-URL prefix
                    // belongs to another query, so all of them are deleted before downloading
                    // again.
                    foreach (var file in System.IO.Directory.GetFiles(Application.temporaryCachePath, dir + "_*"))
                    {
                        System.IO.File.Delete(file);
                    }
                }
            }
            else
            {
                // Without a query nothing is cached: the URL is always downloaded and kept only in
                // memory.
                fineName = null;
            }

            VCDownloadRequest req = new VCDownloadRequest(10.0f);
            if (string.IsNullOrEmpty(fineName) == false && System.IO.File.Exists(fineName))
            {
                req.reqList.Add(new RequestItem(VCConfig.PROTOCOL_FILE + fineName, null, null));    // あったら再ダウンロードしない
            }
            else
            {
                // The network request goes to the URL without its query; the query only chooses
                // the cache file name, which is null when there is no query.
                req.reqList.Add(new RequestItem(oriURL, fineName, null));  // パスワード付きURLの場合はマッチしない
            }
            return req;
        }
        #endregion   // == ダウンロード用共通関数群 ==
        
        #region == VCDownloaderWWW ==
        /// <summary>
        /// Wraps one WWW download and keeps the WWW alive until WWWDispose, so callbacks can still
        /// read from it.
        /// </summary>
        class VCDownloaderWWW : VCDownloadData
        {
            public WWW www;

            public VCDownloaderWWW(string url, string save_path, float timeout, Dictionary<string, string> url_param)
            {
                www = null;
                Result = VCDownloadResult.None;
                this.Url = url;
                this.SavePath = save_path;
                this.Timeout = timeout;
                this.UrlParam = url_param;
            }

            /// <summary>
            /// アクセス開始
            /// </summary>
            /// <remarks>
            /// ダウンロードのタイミング決定はアクセス内で行う
            /// </remarks>
            /// <param name="progress">進行状況受信</param>
            /// <returns>IEnumerator</returns>
            public IEnumerator Access(Action<float> progress)
            {
                // A second call on the same instance returns at once without touching Result.
                if ( IsDownloading )
                    yield break;
                IsDownloading = true;

                // One try only; the lambda stores the new WWW in the www field so the callbacks
                // and WWWDispose can reach it.
                var e = VCWWWRequestExtension.WithTimoutAndTries(() => www = new WWW(GetUrl()), Timeout, 1);
                while (e.MoveNext())
                {
                    var obj = e.Current;
                    // Only float values are progress; the success, timeout and error markers are
                    // passed on unchanged.
                    if (obj is float)
                        progress((float)obj);
                    yield return obj;
                }

                // GetResult reads the value the iterator yielded last, which is the outcome marker
                // once it has finished.
                if (VCWWWRequestExtension.GetResult(e) == VCWWWRequestExtension.Result.Success)
                {
                    progress(1.0f); // 最後にステータスを報告

                    // The bytes stay in memory even when they are also written to SavePath.
                    bytes = www.bytes;
                    if(SavePath != null)
                    {
                        e = VCLocalFileAccess.WriteAsync(SavePath, bytes);
                        while (e.MoveNext())
                        {
                            yield return e.Current;
                        }
                        VCLocalFileAccess.Result result = VCLocalFileAccess.GetWriteResult(e);
                        if (result == VCLocalFileAccess.Result.Success)
                        {
                            Result = VCDownloadResult.Success;
                        }
                        else if (result == VCLocalFileAccess.Result.ErrorStorageNoSpace)
                        {
                            // Only a full-storage write failure gets its own code; every other
                            // write failure becomes ErrorUnknown.
                            Result = VCDownloadResult.ErrorStorage;
                        }
                        else
                        {
                            Result = VCDownloadResult.ErrorUnknown;
                        }
                    }
                    else
                    {
                        Result = VCDownloadResult.Success;
                    }
                }
                else if (VCWWWRequestExtension.GetResult(e) == VCWWWRequestExtension.Result.Timeout)
                {
                    Result = VCDownloadResult.ErrorDownloadTimeout;
                }
                else
                {
                    // Covers a WWW error string and any final value GetResult cannot classify.
                    Result = VCDownloadResult.ErrorDownloadConnect;
                }
            }

            /// <summary>
            /// WWW閉じる
            /// </summary>
            public void WWWDispose()
            {
                // Repeated calls do nothing once the WWW has been disposed and cleared.
                if (www != null)
                {
                    www.Dispose();
                    www = null;
                }
            }
        }
        #endregion
        #endregion
    }
}
