/*
 * Extends StoryResource with a handler for the finished next-story check and two cleanup steps.
 * DeleteCaches removes cached .bytes scripts from Config.Instance.TempDir, and ClearCurrentStatus
 * logs the change and clears LoadedScriptId.
 */
using System.IO;
using ScriptEngine;

/// <summary>
/// このアプリ用のストーリーリソース。次話の確認結果を受ける先と、キャッシュの削除を持つ。
/// </summary>
public class PersonalStoryResource : ScriptEngine.StoryResource
{
    public delegate void DownloadedHandler(Config config);

    /// <summary>
    /// 次話の確認が済んだ時に呼ぶ先。
    /// </summary>
    public DownloadedHandler OnCheckedNextStory;

    /// <summary>
    /// このgstoryのフォルダから、再生中のもの以外のスクリプトを消す。
    /// </summary>
    public void DeleteCaches()
    {
        Config config = Config.Instance;
        // A null config, an empty TempDir or a missing folder makes this a no-op.
        if (config == null || string.IsNullOrEmpty(config.TempDir) || !Directory.Exists(config.TempDir))
        {
            return;
        }
        foreach (string path in Directory.GetFiles(config.TempDir, "*.bytes"))
        {
            // Names are compared without the extension, so "abc.bytes" stays while LoadedScriptId
            // is "abc". While LoadedScriptId is null, every .bytes file is deleted.
            if (Path.GetFileNameWithoutExtension(path) != LoadedScriptId)
            {
                File.Delete(path);
            }
        }
    }

    /// <summary>
    /// 再生中のスクリプトの状態を消し、エンジンに次のスクリプトを読ませる。
    /// </summary>
    public void ClearCurrentStatus(string nextScriptId)
    {
        Log.Singleton().Info = "ClearCurrentStatus(): " + LoadedScriptId + " -> " + nextScriptId;
        LoadedScriptId = null;
    }
}
