/*
 * Keeps locally stored DLC files in step with a server list, and also offers coroutine entry
 * points that forward straight to VCDownloadRequest. VCDownloadApiHandler first reads a JSON
 * version list from the save root. It then asks download_api.php which files exist for the
 * requested groups, deletes local files the server no longer lists, and queues files that are
 * missing or whose hash differs. Those files are fetched one at a time through
 * VCDownloadRequestDownloadOnly, and the handler finally rewrites the version list. A batch
 * registers its downloaders in the shared VCDownloadRequest.RequestList and first waits while
 * IsSavePathInUse reports one of its save paths. The public methods return IEnumerator for use as
 * Unity coroutines, and outcomes reach the caller only through callbacks.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using UnityEngine;
using SolteDor.Core;

namespace SolteDor
{
    /// <summary>
    /// Static holder for the forwarding entry points and the nested handler; apart from the version
    /// list path it keeps no state of its own.
    /// </summary>
    public static class VCDownloadUtility
    {
        /// <summary>
        /// DLCファイルを保存先パスを指定してダウンロードします
        /// </summary>
        /// <param name="url"></param>
        /// <param name="save_path">自由な保存先パス</param>
        /// <param name="onProgress"></param>
        /// <returns></returns>
        public static IEnumerator StartDownload(string url, string save_path, Action<VCDownloadRequest.ProgressInfo> onProgress)
        {
            // Each of the six wrappers passes its arguments unchanged to the VCDownloadRequest
            // method of the same name and returns that enumerator.
            return VCDownloadRequest.StartDownload(url, save_path, onProgress);
        }

        /// <summary>
        /// DLCファイルを保存先パスを指定してダウンロードします
        /// </summary>
        /// <param name="url"></param>
        /// <param name="save_path">自由な保存先パス</param>
        /// <param name="onProgress"></param>
        /// <returns></returns>
        public static IEnumerator StartDownloadTexture2D(string url, string save_path, Action<VCDownloadRequest.ProgressInfo, Texture2D> onProgress)
        {
            return VCDownloadRequest.StartDownloadTexture2D(url, save_path, onProgress);
        }

        /// <summary>
        /// DLCファイルを保存先パスを指定してダウンロードします
        /// </summary>
        /// <param name="url"></param>
        /// <param name="save_path">自由な保存先パス</param>
        /// <param name="onProgress"></param>
        /// <returns></returns>
        public static IEnumerator StartDownloadAudioClip(string url, string save_path, Action<VCDownloadRequest.ProgressInfo, AudioClip> onProgress)
        {
            return VCDownloadRequest.StartDownloadAudioClip(url, save_path, onProgress);
        }

        /// <summary>
        /// DLCファイルをダウンロードします キャッシュフォルダに保存されます
        /// </summary>
        /// <param name="url"></param>
        /// <param name="onProgress"></param>
        /// <returns></returns>
        public static IEnumerator StartDownloadOrCache(string url, Action<VCDownloadRequest.ProgressInfo> onProgress)
        {
            // The cache variants take no save path; where the file ends up is decided inside
            // VCDownloadRequest.
            return VCDownloadRequest.StartDownloadOrCache(url, onProgress);
        }

        /// <summary>
        /// DLCファイルをダウンロードします キャッシュフォルダに保存されます
        /// </summary>
        /// <param name="url"></param>
        /// <param name="onProgress"></param>
        /// <returns></returns>
        public static IEnumerator StartDownloadOrCacheTexture2D(string url, Action<VCDownloadRequest.ProgressInfo, Texture2D> onProgress)
        {
            return VCDownloadRequest.StartDownloadOrCacheTexture2D(url, onProgress);
        }

        /// <summary>
        /// DLCファイルをダウンロードします キャッシュフォルダに保存されます
        /// </summary>
        /// <param name="url"></param>
        /// <param name="onProgress"></param>
        /// <returns></returns>
        public static IEnumerator StartDownloadOrCacheAudioClip(string url, Action<VCDownloadRequest.ProgressInfo, AudioClip> onProgress)
        {
            return VCDownloadRequest.StartDownloadOrCacheAudioClip(url, onProgress);
        }

        /// <summary>
        /// Local version list: a JSON array of entries holding file_path, file_dir, hash and
        /// download_group, all stored as strings. ProcessConnectApi and DeleteStartAsync both read
        /// it first. DeleteStartAsync and ProcessDownload rewrite it.
        /// </summary>
        private static readonly string SOLTEDOR_DOWNLOAD_LIST_PATH = VCAppConfig.SOLTEDOR_DOWNLOAD_API_DLC_SAVE_ROOT + "vc_dlc_version_list.dat";

        /// <summary>
        /// Stateful handler for one group selection. ConnectStartAsync drives ProcessConnectApi and
        /// then ProcessDownload, keeping the in-memory version list and the built request between
        /// them. DeleteStartAsync is a separate path that removes files for the selected groups.
        /// </summary>
        public class VCDownloadApiHandler
        {
            /// <summary>
            /// Stage reached by ConnectStartAsync. It only moves forward and is kept after a failed
            /// call, so calling ConnectStartAsync again on the same instance resumes at the failed
            /// stage. Once Complete, a further call just reports Success.
            /// </summary>
            public enum ProcessStatus
            {
                None,
                ConnectApi,
                Download,
                Complete,
            }

            /// <summary>
            /// Outcome carried in ProgressInfo.result. The ErrorDownload values come from
            /// ProcessDownload and the ErrorApi values from ProcessConnectApi. Downloading is the
            /// value seen in progress callbacks sent while files are still transferring.
            /// </summary>
            public enum Result
            {
                None,
                Downloading,
                Success,
                ErrorDownloadTimeout,
                ErrorDownloadConnect,
                ErrorDownloadStorage,
                ErrorDownloadUnknown,
                ErrorApiTimeout,
                ErrorApiMaintenance,
                ErrorApiMaintenanceParts,
                ErrorApiForceUpdate,
                ErrorApiTransferred,
                ErrorApiUnknown
            }

            public ProcessStatus processStatus { get; private set; }

            /// <summary>
            /// Download groups to work on. Null or empty means all groups. In that case
            /// ProcessConnectApi also deletes local files the server list omits, and
            /// DeleteStartAsync deletes every listed file.
            /// </summary>
            private List<int> groupList;

            /// <summary>
            /// Fixed at 10 by the constructor. It is passed to the download request and, truncated
            /// to int, to VHttp.SetTimeout for each file.
            /// </summary>
            private float timeout;

            /// <summary>
            /// Built only by a successful ProcessConnectApi that has something to fetch, then run
            /// by ProcessDownload. While it is null, ProcessDownload only rewrites the version
            /// list.
            /// </summary>
            private VCDownloadRequestDownloadOnly request;

            /// <summary>
            /// In-memory version list, replaced by a fresh instance at the start of
            /// ProcessConnectApi and DeleteStartAsync. ProcessConnectApi upserts the server entries
            /// into it, and ProcessDownload writes it back to disk.
            /// </summary>
            private DlcVersionList dlcVersionList;

            /// <summary>
            /// Request key that carries groupList to download_api.php; the keys after it name
            /// fields of the JSON response and of each dlc_list entry.
            /// </summary>
            private static readonly string API_REQUEST_KEY_DOWNLOAD_GROUP_LIST = "download_group_list";
            private static readonly string API_RESPONSE_KEY_STATUS = "status";
            private static readonly string API_RESPONSE_KEY_DLC_LIST = "dlc_list";
            private static readonly string API_RESPONSE_KEY_IS_FORCE_CALC_HASH = "is_force_calc_hash";
            private static readonly string API_RESPONSE_KEY_FILE_PATH = "file_path";
            private static readonly string API_RESPONSE_KEY_FILE_DIR = "file_dir";
            private static readonly string API_RESPONSE_KEY_HASH = "hash";
            private static readonly string API_RESPONSE_KEY_DOWNLOAD_GROUP = "download_group";

            /// <summary>
            /// ConnectStartAsync creates one instance per call and passes that same object again on
            /// every callback, so a receiver that keeps it will see later values. downloadedCount
            /// is the batch's DownloadedCount and downloadRequestCount is the batch size, held as a
            /// float.
            /// </summary>
            public class ProgressInfo
            {
                public Result result;
                public float downloadFileProgress;
                public int downloadedCount;
                public float downloadRequestCount;
            }

            /// <summary>
            /// Version list kept as string dictionaries so MiniJson can serialize it directly. File
            /// paths stay unique as long as entries are added only through AddItem.
            /// </summary>
            public class DlcVersionList : List<Dictionary<string, string>>
            {
                public static readonly string itemKeyFilePath = API_RESPONSE_KEY_FILE_PATH;
                public static readonly string itemKeyFileDir = API_RESPONSE_KEY_FILE_DIR;
                public static readonly string itemKeyHash = API_RESPONSE_KEY_HASH;
                public static readonly string itemKeyDownloadGroup = API_RESPONSE_KEY_DOWNLOAD_GROUP;

                /// <summary>
                /// Upserts by file path: an entry with the same path is overwritten in place,
                /// otherwise a new one is appended. The group is stored as its decimal string, so 3
                /// becomes "3". The method always returns true.
                /// </summary>
                public bool AddItem(string file_path, string file_dir, string hash, int download_group)
                {
                    Dictionary<string, string> item = Find((a) => a[itemKeyFilePath] == file_path);
                    if (item == null)
                    {
                        item = new Dictionary<string, string>();
                        Add(item);
                    }
                    item[itemKeyFilePath] = file_path;
                    item[itemKeyFileDir] = file_dir;
                    item[itemKeyHash] = hash;
                    item[itemKeyDownloadGroup] = download_group.ToString();
                    return true;
                }

                /// <summary>
                /// The output is the JSON array that the readers later check with a regex and parse
                /// with MiniJson.
                /// </summary>
                public string JsonSerialize()
                {
                    return MiniJson.Serialize(this);
                }
            }

            /// <summary>
            /// Status starts at None so the first ConnectStartAsync begins with the API call; the
            /// group list is held by reference.
            /// </summary>
            public VCDownloadApiHandler(List<int> group_list)
            {
                processStatus = ProcessStatus.None;

                groupList = group_list;

                timeout = 10;
            }

            /// <summary>
            /// DLCを更新する ダウンロードも含む
            /// </summary>
            /// <param name="onAction"></param>
            /// <returns></returns>
            public IEnumerator ConnectStartAsync(Action<ProgressInfo> onAction)
            {
                // result stays Downloading during file progress callbacks and is overwritten with
                // the final outcome just before the last callback of this call.
                ProgressInfo progress_info = new ProgressInfo();
                progress_info.result = Result.Downloading;
                if (processStatus == ProcessStatus.None)
                {
                    processStatus = ProcessStatus.ConnectApi;
                }
                yield return null;
                if (processStatus == ProcessStatus.ConnectApi)
                {
                    Result res = Result.None;
                    // ProcessConnectApi reports through the callback; res stays None until it
                    // does.
                    yield return ProcessConnectApi((a) => { res = a; });
                    if (res == Result.Success)
                    {
                        processStatus = ProcessStatus.Download;
                    }
                    else
                    {
                        // On an API failure processStatus stays ConnectApi, so a later call on
                        // this instance retries the API step.
                        progress_info.result = res;
                        onAction(progress_info);
                        yield break;
                    }
                }
                yield return null;
                if (processStatus == ProcessStatus.Download)
                {
                    Result res = Result.None;
                    // The progress lambda copies the batch counters into the shared ProgressInfo
                    // and forwards it with result still Downloading.
                    yield return ProcessDownload(
                        (_progress, _downloaded_count, _request_count) =>
                        {
                            progress_info.downloadFileProgress = _progress;
                            progress_info.downloadedCount = _downloaded_count;
                            progress_info.downloadRequestCount = _request_count;
                            onAction(progress_info);
                        },
                        (a) => { res = a; }
                    );
                    if (res == Result.Success)
                    {
                        processStatus = ProcessStatus.Complete;
                    }
                    else
                    {
                        // On a download failure processStatus stays Download. A retry then skips
                        // the API call and runs ProcessDownload again with the same request
                        // object.
                        progress_info.result = res;
                        onAction(progress_info);
                        yield break;
                    }
                }
                // Reached after both stages succeed, or straight away when an earlier call already
                // reached Complete.
                progress_info.result = Result.Success;
                onAction(progress_info);
            }

            /// <summary>
            /// Deletes the downloaded files for groupList, removes their entries and rewrites the
            /// version list. With groupList null or empty it deletes every listed file. Nothing is
            /// reported back: a missing list ends without changes. A malformed list only deletes
            /// the list file and leaves the downloaded files on disk.
            /// </summary>
            public IEnumerator DeleteStartAsync()
            {
                dlcVersionList = new DlcVersionList();

                //repositoryからバージョンリスト読み出し
                byte[] local_list_data = null;

                // The file reader is pumped by hand and every value it yields is passed on to the
                // caller. The last value is kept as the file content; if the reader yields nothing
                // the list counts as absent.
                IEnumerator<byte[]> read_async_proc = VCLocalFileAccess.ReadAsync(SOLTEDOR_DOWNLOAD_LIST_PATH);
                while (read_async_proc.MoveNext())
                {
                    local_list_data = read_async_proc.Current;
                    yield return local_list_data;
                }

                if (local_list_data != null)
                {
                    bool is_none_version_list = false;
                    string json_str_version_list = Encoding.UTF8.GetString(local_list_data);
                    // Shape check before parsing: the text needs "[{" followed later by "}]" on
                    // the same line, since '.' does not match a newline. An empty array "[]" fails
                    // this check and is handled as a bad format, so the list file is deleted.
                    Regex regex_array = new Regex(@"\[(\{.*\})\]");
                    if (regex_array.IsMatch(json_str_version_list))
                    {
                        //辞書型明示
                        IList version_list = MiniJson.Deserialize(json_str_version_list) as IList;
                        // A parse result that is not a list, or is an empty list, leaves
                        // dlcVersionList empty without marking the format as bad.
                        if (version_list != null && version_list.Count > 0)
                        {
                            foreach (IDictionary item in version_list)
                            {
                                // Every entry needs all four keys with non-null values. The first
                                // entry that lacks one marks the whole list as bad and stops
                                // reading.
                                if (!item.Contains(DlcVersionList.itemKeyFilePath) ||
                                    !item.Contains(DlcVersionList.itemKeyFileDir) ||
                                    !item.Contains(DlcVersionList.itemKeyHash) ||
                                    !item.Contains(DlcVersionList.itemKeyDownloadGroup))
                                {
                                    is_none_version_list = true;
                                    break;
                                }
                                if (item[DlcVersionList.itemKeyFilePath] == null ||
                                    item[DlcVersionList.itemKeyFileDir] == null ||
                                    item[DlcVersionList.itemKeyHash] == null ||
                                    item[DlcVersionList.itemKeyDownloadGroup] == null)
                                {
                                    is_none_version_list = true;
                                    break;
                                }
                                //遅い処理だがstring返す処理のためここで変換
                                dlcVersionList.AddItem(
                                    item[DlcVersionList.itemKeyFilePath].ToString(),
                                    item[DlcVersionList.itemKeyFileDir].ToString(),
                                    item[DlcVersionList.itemKeyHash].ToString(),
                                    int.Parse(item[DlcVersionList.itemKeyDownloadGroup].ToString())
                                );
                            }
                        }
                    }
                    else
                    {
                        is_none_version_list = true;
                    }
                    // A bad list also drops the entries read before the bad one and removes the
                    // stored list; this method then stops at once.
                    if (is_none_version_list)
                    {//フォーマットが違っていたらローカルリスト削除
                        dlcVersionList.Clear();
                        VCLocalFileAccess.Delete(SOLTEDOR_DOWNLOAD_LIST_PATH);
                        yield break;
                    }
                }

                // With no groups every entry is chosen; otherwise only entries whose
                // download_group is in groupList. For example, groupList {2} with entries in
                // groups 1 and 2 selects only the group 2 entry.
                List<IDictionary> delete_ref_list = new List<IDictionary>();
                foreach (Dictionary<string, string> item in dlcVersionList)
                {
                    if (groupList == null || groupList.Count <= 0)
                    {
                        delete_ref_list.Add(item);
                        continue;
                    }
                    int item_group = int.Parse(item[DlcVersionList.itemKeyDownloadGroup].ToString());
                    if (groupList == null || groupList.Count <= 0 || groupList.Contains(item_group))
                    {
                        delete_ref_list.Add(item);
                        continue;
                    }
                }
                if (delete_ref_list.Count > 0)
                {
                    foreach (IDictionary dlc_item in delete_ref_list)
                    {
                        string file_path = dlc_item[API_RESPONSE_KEY_FILE_PATH].ToString();
                        //遅い処理だがキー有りチェック済
                        string save_path = VCAppConfig.SOLTEDOR_DOWNLOAD_API_DLC_SAVE_ROOT + file_path;
                        // The file is deleted from disk only if its path resolves inside the save
                        // root and it exists; the list entry is removed either way.
                        if (IsInsideSaveRoot(file_path) && System.IO.File.Exists(save_path))
                        {
                            VCLocalFileAccess.Delete(save_path);
                        }
                        Dictionary<string, string> repository_item = dlcVersionList.Find((a) => a[DlcVersionList.itemKeyFilePath] == file_path);
                        if (repository_item != null)
                        {
                            dlcVersionList.Remove(repository_item);
                        }
                    }
                    yield return null;

                    // The old list file is deleted before the new JSON is written, so it is gone
                    // even if the write does not complete; the write result is not examined here.
                    VCLocalFileAccess.Delete(SOLTEDOR_DOWNLOAD_LIST_PATH);
                    string json_str = dlcVersionList.JsonSerialize();
                    byte[] write_buffer = Encoding.UTF8.GetBytes(json_str);
                    IEnumerator write_async_proc = VCLocalFileAccess.WriteAsync(SOLTEDOR_DOWNLOAD_LIST_PATH, write_buffer);
                    while (write_async_proc.MoveNext())
                    {
                        yield return write_async_proc.Current;
                    }
                }
            }

            /// <summary>
            /// 接続処理（同期）
            /// </summary>
            /// <returns>The connect start sync.</returns>
            private IEnumerator ProcessConnectApi(Action<Result> result)
            {
                // Reads the local list, calls download_api.php, deletes local files the server
                // dropped (only when all groups are requested) and builds the download request.
                // Unlike DeleteStartAsync, a malformed local list does not stop it: processing
                // continues with an empty list, which makes IsNeedDownload hash the files on disk.
                // res is written by the HTTP callback and checked around each step of the request.
                Result res = Result.None;

                // The server's dlc_list. Entries that need no download are removed from it in
                // place, and what is left becomes the download request.
                IList dlc_list = null;

                // Local entries to delete once the HTTP call has succeeded.
                List<IDictionary> delete_list = new List<IDictionary>();

                dlcVersionList = new DlcVersionList();

                //repositoryからバージョンリスト読み出し
                byte[] local_list_data = null;

                // The same reading and validation as DeleteStartAsync.
                IEnumerator<byte[]> read_async_proc = VCLocalFileAccess.ReadAsync(SOLTEDOR_DOWNLOAD_LIST_PATH);
                while (read_async_proc.MoveNext())
                {
                    local_list_data = read_async_proc.Current;
                    yield return local_list_data;
                }

                if (local_list_data != null)
                {
                    bool is_none_version_list = false;
                    string json_str_version_list = Encoding.UTF8.GetString(local_list_data);
                    Regex regex_array = new Regex(@"\[(\{.*\})\]");
                    if (regex_array.IsMatch(json_str_version_list))
                    {
                        //辞書型明示
                        IList version_list = MiniJson.Deserialize(json_str_version_list) as IList;
                        if (version_list != null && version_list.Count > 0)
                        {
                            foreach (IDictionary item in version_list)
                            {
                                if (!item.Contains(DlcVersionList.itemKeyFilePath) ||
                                    !item.Contains(DlcVersionList.itemKeyFileDir) ||
                                    !item.Contains(DlcVersionList.itemKeyHash) ||
                                    !item.Contains(DlcVersionList.itemKeyDownloadGroup))
                                {
                                    is_none_version_list = true;
                                    break;
                                }
                                if (item[DlcVersionList.itemKeyFilePath] == null ||
                                    item[DlcVersionList.itemKeyFileDir] == null ||
                                    item[DlcVersionList.itemKeyHash] == null ||
                                    item[DlcVersionList.itemKeyDownloadGroup] == null)
                                {
                                    is_none_version_list = true;
                                    break;
                                }
                                //遅い処理だがstring返す処理のためここで変換
                                dlcVersionList.AddItem(
                                    item[DlcVersionList.itemKeyFilePath].ToString(),
                                    item[DlcVersionList.itemKeyFileDir].ToString(),
                                    item[DlcVersionList.itemKeyHash].ToString(),
                                    int.Parse(item[DlcVersionList.itemKeyDownloadGroup].ToString())
                                );
                            }
                        }
                    }
                    else
                    {
                        is_none_version_list = true;
                    }
                    // Here a bad list only resets the in-memory list and deletes the stored file;
                    // the API call still follows.
                    if (is_none_version_list)
                    {//フォーマットが違っていたらローカルリスト削除
                        dlcVersionList.Clear();
                        VCLocalFileAccess.Delete(SOLTEDOR_DOWNLOAD_LIST_PATH);
                    }
                }

                // groupList is sent as it is, even when it is null or empty.
                Dictionary<string, object> additional_param_list = new Dictionary<string, object>();
                //指定ダウンロードグループのみダウンロードの場合はリクエストパラメータに指定群を追加
                additional_param_list[API_REQUEST_KEY_DOWNLOAD_GROUP_LIST] = groupList;

                // With no groups the server list is taken as complete, which allows deleting local
                // files it does not mention.
                bool isAllDownload = true;
                if (groupList != null && groupList.Count > 0)
                {
                    isAllDownload = false;
                }

                VCHttpWebRequest webRequest = new VCHttpWebRequest();
                webRequest.SetURL("/download_api.php");
                webRequest.SetRequestParam(additional_param_list, null);
                // The callback only sets res, dlc_list and the version list data; file deletions
                // and request building happen after the loop below.
                IEnumerator connect_proc = webRequest.ConnectStartAsync((response) =>
                {
                    bool result_api = response.result;
                    if (result_api)
                    {
                        Dictionary<string, object> api_response = null;
                        api_response = MiniJson.Deserialize((string)response.data) as Dictionary<string, object>;
                        // The status and is_force_calc_hash flags go through ToString and
                        // bool.Parse, so each may be a JSON boolean or a string such as "true".
                        bool status = bool.Parse(api_response[API_RESPONSE_KEY_STATUS].ToString());
                        if (status)
                        {
                            bool is_force_calc_hash = false;
                            is_force_calc_hash = bool.Parse(api_response[API_RESPONSE_KEY_IS_FORCE_CALC_HASH].ToString());

                            // A response without dlc_list, or with a dlc_list that is not a list,
                            // still ends in Success, and nothing is deleted or downloaded.
                            if (api_response.ContainsKey(API_RESPONSE_KEY_DLC_LIST))
                            {
                                dlc_list = api_response[API_RESPONSE_KEY_DLC_LIST] as IList;
                                if (dlc_list != null)
                                {
                                    if (dlcVersionList != null)
                                    {
                                        if (isAllDownload)
                                        {//全件ダウンロードの場合、ローカルリストに全体になく、リモートリストに含まれないキーは収集して削除
                                            // is_none_in_remote becomes true when some remote
                                            // entry has the same file_path, so only unmatched
                                            // local entries go to delete_list. For example, local
                                            // a.bin and b.bin with only a.bin on the server queues
                                            // b.bin for deletion.
                                            foreach (Dictionary<string, string> item in dlcVersionList)
                                            {
                                                bool is_none_in_remote = false;
                                                for (int i = dlc_list.Count - 1; i >= 0; i--)
                                                {
                                                    IDictionary info = dlc_list[i] as IDictionary;
                                                    if (item[DlcVersionList.itemKeyFilePath] == info[API_RESPONSE_KEY_FILE_PATH].ToString())
                                                    {
                                                        is_none_in_remote = true;
                                                        break;
                                                    }
                                                }
                                                if (!is_none_in_remote)
                                                {//全体リストになく、リモートリストにもない場合削除リストへ
                                                    delete_list.Add(item);
                                                }
                                            }
                                        }
                                    }

                                    //DL可否判定元
                                    DlcVersionList is_need_dl_target = dlcVersionList;
                                    // If is_force_calc_hash is false or the local list is empty,
                                    // IsNeedDownload receives null and hashes each existing file
                                    // with MD5. Otherwise it compares the server hash with the
                                    // hash stored in the local list and reads no file.
                                    if (!is_force_calc_hash || dlcVersionList.Count == 0)
                                    {
                                        //首切れてたらHash強制計算リストにしない
                                        is_need_dl_target = null;
                                    }

                                    // The loop walks backward so that removing the entry at index
                                    // i leaves the lower indices, still to be visited, unchanged.
                                    for (int i = dlc_list.Count - 1; i >= 0; i--)
                                    {
                                        IDictionary download_group_item = dlc_list[i] as IDictionary;
                                        string file_path = download_group_item[API_RESPONSE_KEY_FILE_PATH].ToString();
                                        string file_dir = download_group_item[API_RESPONSE_KEY_FILE_DIR].ToString();
                                        string hash = download_group_item[API_RESPONSE_KEY_HASH].ToString();
                                        string download_group = download_group_item[API_RESPONSE_KEY_DOWNLOAD_GROUP].ToString();

                                        // An entry whose non-empty path resolves outside the save
                                        // root is dropped. It is neither downloaded nor added to
                                        // the version list.
                                        if (!string.IsNullOrEmpty(file_path) && !IsInsideSaveRoot(file_path))
                                        {
                                            dlc_list.Remove(dlc_list[i]);
                                            continue;
                                        }

                                        // Entries needing no download leave the download list, but
                                        // like the kept ones they are still upserted below. The
                                        // version list thus ends up with the server hash for every
                                        // accepted path, including empty paths, for which
                                        // IsNeedDownload returns false.
                                        if (!IsNeedDownload(is_need_dl_target, file_path, hash))
                                        {
                                            dlc_list.Remove(dlc_list[i]);
                                        }

                                        //リストに追加（またはハッシュを更新）
                                        dlcVersionList.AddItem(
                                            file_path,
                                            file_dir,
                                            hash,
                                            int.Parse(download_group)
                                        );
                                    }

                                }
                            }
                            // Success is set once status is true, whatever dlc_list contained.
                            res = Result.Success;
                        }
                        else
                        {
                            //ステータスfalse
                            res = Result.ErrorApiUnknown;
                            webRequest = null;
                        }
                        return;
                    }
                    else
                    {
                        //通信不能系
                        switch (response.errorInfo.errorStatus)
                        {
                            // Server-state and timeout errors map one to one onto the ErrorApi
                            // results; any other status becomes ErrorApiUnknown.
                            case VCHttpWebRequest.ErrorStatus.Timeout:
                                res = Result.ErrorApiTimeout;
                                break;
                            case VCHttpWebRequest.ErrorStatus.ForceUpdate:
                                res = Result.ErrorApiForceUpdate;
                                break;
                            case VCHttpWebRequest.ErrorStatus.Maintenance:
                                res = Result.ErrorApiMaintenance;
                                break;
                            case VCHttpWebRequest.ErrorStatus.MaintenanceParts:
                                res = Result.ErrorApiMaintenanceParts;
                                break;
                            case VCHttpWebRequest.ErrorStatus.Transferred:
                                res = Result.ErrorApiTransferred;
                                break;
                            default:
                                res = Result.ErrorApiUnknown;
                                break;
                        }
                    }
                    webRequest = null;
                    return;
                }
                );
                // The error check runs before each step is passed on, so a failure set by the
                // callback ends the loop before the next step. The check after the loop catches a
                // failure set in the final step.
                while (connect_proc.MoveNext())
                {
                    if (
                        res != Result.None &&
                        res != Result.Downloading &&
                        res != Result.Success)
                    {
                        //失敗
                        result(res);
                        yield break;
                    }
                    yield return connect_proc.Current;
                }
                if (
                    res != Result.None &&
                    res != Result.Downloading &&
                    res != Result.Success)
                {
                    //失敗
                    result(res);
                    yield break;
                }

                // Deletion runs only after a successful response. Entries leave dlcVersionList
                // here, but the list file is rewritten only later by ProcessDownload.
                if (delete_list.Count > 0)
                {
                    foreach (IDictionary dlc_item in delete_list)
                    {
                        string file_path = dlc_item[API_RESPONSE_KEY_FILE_PATH].ToString();
                        //遅い処理だがキー有りチェック済
                        string save_path = VCAppConfig.SOLTEDOR_DOWNLOAD_API_DLC_SAVE_ROOT + file_path;
                        if (IsInsideSaveRoot(file_path) && System.IO.File.Exists(save_path))
                        {
                            VCLocalFileAccess.Delete(save_path);
                        }
                        Dictionary<string, string> repository_item = dlcVersionList.Find((a) => a[DlcVersionList.itemKeyFilePath] == file_path);
                        if (repository_item != null)
                        {
                            dlcVersionList.Remove(repository_item);
                        }
                    }
                    yield return null;
                }

                // Each remaining server entry becomes one request. Its URL is the URL root plus
                // file_dir plus file_path, and it is saved to the save root plus file_path, with
                // the hash sent as url parameter v. For example, file_dir "img/" and file_path
                // "a.png" give URL root + "img/a.png" and save root + "a.png".
                if (dlc_list != null && dlc_list.Count > 0)
                {
                    request = new VCDownloadRequestDownloadOnly(timeout);
                    foreach (IDictionary info in dlc_list)
                    {
                        string file_path = info[API_RESPONSE_KEY_FILE_PATH].ToString();
                        string file_dir = info[API_RESPONSE_KEY_FILE_DIR].ToString();
                        string hash = info[API_RESPONSE_KEY_HASH].ToString();
                        string url = VCAppConfig.SOLTEDOR_DOWNLOAD_API_DLC_URL_ROOT + file_dir + file_path;
                        request.Add(url, VCAppConfig.SOLTEDOR_DOWNLOAD_API_DLC_SAVE_ROOT + file_path, new Dictionary<string, string>() { { "v", hash } });
                    }
                }
                // Reaching this point means the API step succeeded, whether or not there is
                // anything to download.
                result(Result.Success);
            }

            /// <summary>
            /// ダウンロード処理（非同期）
            /// </summary>
            /// <returns>The start async.</returns>
            private IEnumerator ProcessDownload(Action<float, int, int> onProgress, Action<Result> result)
            {
                // Runs the request built by ProcessConnectApi and then rewrites the version list
                // file. res starts at Success, and the per-file callback overwrites it only for
                // the four mapped errors, so any other file result leaves it unchanged.
                Result res = VCDownloadUtility.VCDownloadApiHandler.Result.Success;
                if (request != null)
                {
                    IEnumerator download_proc = request.ConnectStartAsyncHttpWebRequest(
                        onProgress,
                        (result_download) =>
                        {//下部の「リクエストリストを開放」のライフサイクルと連動してる
                            switch (result_download.Result)
                            {
                                case VCDownloadResult.ErrorDownloadConnect:
                                    res = Result.ErrorDownloadConnect;
                                    break;
                                case VCDownloadResult.ErrorDownloadTimeout:
                                    res = Result.ErrorDownloadTimeout;
                                    break;
                                case VCDownloadResult.ErrorStorage:
                                    res = Result.ErrorDownloadStorage;
                                    break;
                                case VCDownloadResult.ErrorUnknown:
                                    res = Result.ErrorDownloadUnknown;
                                    break;
                            }
                        }
                    );
                    while (download_proc.MoveNext())
                    {
                        yield return download_proc.Current;
                    }

                    // IsAllCompleted decides the failure, not res. If the batch stopped early, res
                    // holds the last mapped error and the version list is not written, so the
                    // updated hashes stay only in memory.
                    if (!request.IsAllCompleted)
                    {
                        result(res);
                        yield break;
                    }
                }

                // The list is written even when request is null, which stores the deletions and
                // hash updates from ProcessConnectApi; the old file is deleted first.
                VCLocalFileAccess.Delete(SOLTEDOR_DOWNLOAD_LIST_PATH);
                string json_str = dlcVersionList.JsonSerialize();
                byte[] write_buffer = Encoding.UTF8.GetBytes(json_str);
                IEnumerator write_async_proc = VCLocalFileAccess.WriteAsync(SOLTEDOR_DOWNLOAD_LIST_PATH, write_buffer);
                while (write_async_proc.MoveNext())
                {
                    yield return write_async_proc.Current;
                }
                // A failed list write turns the result into ErrorDownloadStorage when storage is
                // full and into ErrorDownloadUnknown otherwise, even if every download succeeded.
                VCLocalFileAccess.Result write_result = VCLocalFileAccess.GetWriteResult(write_async_proc);
                if (write_result == VCLocalFileAccess.Result.ErrorStorageNoSpace)
                {
                    res = Result.ErrorDownloadStorage;
                }
                else if (write_result != VCLocalFileAccess.Result.Success)
                {
                    res = Result.ErrorDownloadUnknown;
                }

                result(res);
            }

            /// <summary>
            /// Checks that a server path such as "../x" cannot leave the save root: both the root
            /// and root plus file_path are made absolute and compared by ordinal prefix. A null or
            /// empty root means the current directory.
            /// </summary>
            private static bool IsInsideSaveRoot(string file_path)
            {
                string root = VCAppConfig.SOLTEDOR_DOWNLOAD_API_DLC_SAVE_ROOT ?? string.Empty;
                try
                {
                    string full_root = Path.GetFullPath(root.Length > 0 ? root : ".");
                    // When the root is empty or ends in a separator, the absolute root is made to
                    // end in exactly one DirectorySeparatorChar. A sibling folder sharing the
                    // root's name as prefix then fails the prefix test.
                    if (root.Length == 0 || root.EndsWith("/") || root.EndsWith("\\"))
                    {
                        full_root = full_root.TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
                    }
                    string full_path = Path.GetFullPath(root + file_path);
                    // Example: root "dlc/" and file_path "../a" resolve to the parent of dlc plus
                    // "a", which lacks the root prefix and returns false.
                    return full_path.StartsWith(full_root, StringComparison.Ordinal);
                }
                catch (Exception)
                {
                    // Any exception from Path.GetFullPath, for example on an empty or invalid
                    // path, counts as outside the root.
                    return false;
                }
            }

            /// <summary>
            /// Steps in order: an empty path never downloads, and a missing local file or an empty
            /// server hash always downloads. After that, either the file's MD5 (when list is null)
            /// or the hash stored in list is compared with the server hash, ignoring case.
            /// </summary>
            private bool IsNeedDownload(DlcVersionList list, string file_path, string check_file_hash)
            {
                if (string.IsNullOrEmpty(file_path))
                {
                    return false;
                }

                string save_path = VCAppConfig.SOLTEDOR_DOWNLOAD_API_DLC_SAVE_ROOT + file_path;
                if (!System.IO.File.Exists(save_path))
                {
                    return true;
                }
                if (string.IsNullOrEmpty(check_file_hash))
                {
                    return true;
                }

                if (list == null)
                {//再ダウンロード可否ファイルリストがnullの場合、全てハッシュ計算してチェックする（高負荷）
                    MD5 md5 = null;
                    md5 = new MD5CryptoServiceProvider();
                    using (FileStream fStream = new FileStream(save_path, FileMode.Open, FileAccess.Read))
                    {
                        byte[] hash = md5.ComputeHash(fStream);
                        // The hash is converted to hex without dashes: bytes 0A and FF give
                        // "0A-FF" and then "0AFF", and the comparison ignores case.
                        string file_hash = BitConverter.ToString(hash).Replace("-", string.Empty);
                        if (file_hash.Equals(check_file_hash, StringComparison.OrdinalIgnoreCase))
                        {//保存フォルダとサーバ上のファイルのハッシュが一致すればDLしない
                            return false;
                        }
                        else
                        {//不一致はDLする
                            return true;
                        }
                    }
                }
                else
                {//リストがnullでないなら、ハッシュを取ってきたリストから比較する
                    // A file that exists on disk but has no entry in the list is treated as up to
                    // date and ends at the final false.
                    Dictionary<string, string> item = list.Find((a) => a[DlcVersionList.itemKeyFilePath] == file_path);
                    if (item != null)
                    {
                        string hash = item[DlcVersionList.itemKeyHash];
                        if (!hash.Equals(check_file_hash, StringComparison.OrdinalIgnoreCase))
                        {//ローカルとサーバ上のファイルのハッシュが不一致ならDLする
                            return true;
                        }
                    }
                }

                return false;
            }
        }

        /// <summary>
        /// Download batch built on VCDownloadRequest's reqList, DownloadedCount and IsConnect
        /// state. It writes each file to its save path through VHttp, one file after another.
        /// </summary>
        private class VCDownloadRequestDownloadOnly : VCDownloadRequest
        {
            public VCDownloadRequestDownloadOnly(float timeout) : base(timeout)
            {
                // Passed to each file's Access; when it is true, the downloaded data is also kept
                // in the request's bytes field.
                IsNotMemBytes = true;
            }

            /// <summary>
            /// Queues one file; while the batch is running it logs an error and returns false
            /// instead.
            /// </summary>
            public bool Add(string url, string save_path, Dictionary<string, string> url_param)
            {
                if (IsConnect)
                {
                    Debug.LogError("ダウンロード中なのでリクエスト追加できません");

                    return false;
                }
                reqList.Add(new RequestItem(url, save_path, url_param));

                return true;
            }
            /// <summary>
            /// ダウンロード実行（同期）
            /// </summary>
            /// <returns></returns>
            public IEnumerator ConnectStartAsyncHttpWebRequest(Action<float, int, int> onProgress, Action<VCDownloadData> onOneRequestEnd)
            {
                // A second run is refused while IsConnect is set.
                if (IsConnect)
                {
                    Debug.LogError("ダウンロード中です");
                    yield break;
                }

                List<DownloaderHttpWebRequest> request_list = new List<DownloaderHttpWebRequest>();

                // Before anything is registered, each pending save path from DownloadedCount
                // onward is checked. The method waits one frame at a time until IsSavePathInUse no
                // longer reports that path.
                int req_cnt = DownloadedCount;
                while (req_cnt < reqList.Count)
                {//ダウンロード元、保存先のログ1件目からこのタイミングで、処理中のログが見つからなければダウンロード開始可能
                    RequestItem req = reqList[req_cnt];
                    if (!string.IsNullOrEmpty(req.savePath))
                    {
                        //既にダウンロード済みまたはダウンロード中の場合処理を見送る（開放待ち）
                        while (IsSavePathInUse(req.savePath))
                        {
                            yield return null;
                        }
                    }
                    req_cnt++;
                }

                // A downloader is created for every pending request, and all of them are
                // registered under lock in the shared RequestList as in progress before any
                // transfer starts.
                for (req_cnt = DownloadedCount; req_cnt < reqList.Count; req_cnt++)
                {
                    RequestItem req = reqList[req_cnt];
                    DownloaderHttpWebRequest request = new DownloaderHttpWebRequest(req.url, req.savePath, timeout, req.urlParam);
                    request_list.Add(request);
                    //ダウンロード中として登録
                    lock (VCDownloadRequest.RequestList)
                    {
                        VCDownloadRequest.RequestList.Add(request);
                    }
                }

                // With nothing pending it logs and stops without setting IsConnect.
                if (request_list.Count == 0)
                {
                    Debug.LogError("ダウンロードリクエストがありません。");
                    yield break;
                }

                IsConnect = true;
                yield return null;

                // Files download strictly in order, and progress reports DownloadedCount against
                // the full reqList count.
                req_cnt = 0;
                while (req_cnt < request_list.Count)
                {
                    DownloaderHttpWebRequest request = request_list[req_cnt];
                    //1ファイルあたりのダウンロード
                    IEnumerator access = request.Access(
                                            (progress) =>
                                            {
                                                if (onProgress != null)
                                                {
                                                    onProgress(progress, DownloadedCount, reqList.Count);
                                                }
                                            },
                                            IsNotMemBytes);
                    while (access.MoveNext())
                    {
                        yield return null;
                    }
                    // Called for every attempted file, failed ones included, before its result is
                    // checked.
                    if (onOneRequestEnd != null)
                    {
                        onOneRequestEnd(request);
                    }
                    if (VCDownloadResult.Success != request.Result)
                    {//タイムアウト等エラー時、以降の処理をスキップ
                        break;
                    }
                    // DownloadedCount is set from the index within this run, and only after that
                    // file succeeded.
                    DownloadedCount = req_cnt + 1;

                    req_cnt++;
                }
                // Every downloader of this run is unregistered, including ones never started after
                // a failure, and then IsConnect is cleared.
                lock (VCDownloadRequest.RequestList)
                {
                    for (int i = 0; i < request_list.Count; i++)
                    {//処理中として登録していたゴミのリストを掃除
                        VCDownloadRequest.RequestList.Remove(request_list[i]);
                    }
                }
                request_list.Clear();

                IsConnect = false;
                yield break;
            }

            /// <summary>
            /// ダウンロード処理単位
            /// </summary>
            protected class DownloaderHttpWebRequest : VCDownloadData
            {
                /// <summary>
                /// Result stays None until Access finishes.
                /// </summary>
                public DownloaderHttpWebRequest(string url, string save_path, float timeout, Dictionary<string, string> url_param)
                {
                    Result = VCDownloadResult.None;
                    Url = url;
                    SavePath = save_path;
                    Timeout = timeout;
                    UrlParam = url_param;
                }

                /// <summary>
                /// ダウンロード処理
                /// </summary>
                /// <returns></returns>
                public IEnumerator Access(Action<float> progress, bool not_mem_data)
                {
                    // A call made while this object is already downloading returns at once.
                    if (IsDownloading)
                    {
                        yield break;
                    }
                    IsDownloading = true;

                    Result = VCDownloadResult.None;

                    string url = GetUrl();
                    VHttp dl_http = new VHttp(url);
                    // The timeout is truncated to int, so 10.9 becomes 10.
                    dl_http.SetTimeout((int)Timeout);
                    IEnumerator download_proc = dl_http.ExecDownload(SavePath);
                    // Progress is reported after every step of the transfer and once more after it
                    // ends.
                    while (download_proc.MoveNext())
                    {
                        yield return null;
                        progress(dl_http.progress);
                    }
                    progress(dl_http.progress);

                    // Code 200 is success and 408 is a timeout. Codes 1000 to 1003 map to a
                    // storage error, and every other code maps to a connection error.
                    int code = dl_http.code;
                    switch (code)
                    {
                        case 200:
                            if (not_mem_data)
                            {
                                bytes = dl_http.data;
                            }
                            Result = VCDownloadResult.Success;
                            break;
                        case 408://タイムアウト
                            Result = VCDownloadResult.ErrorDownloadTimeout;
                            break;
                        case 1000:
                        case 1001:
                        case 1002:
                        case 1003:
                            Result = VCDownloadResult.ErrorStorage;
                            break;
                        default:
                            Result = VCDownloadResult.ErrorDownloadConnect;
                            break;
                    }

                    // Cleared once the result is set, so Access can run again on this object.
                    IsDownloading = false;
                }
            }
        }
    }
}
