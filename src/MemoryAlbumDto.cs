/*
 * Holds one memory-gallery album entry built from a server response dictionary in which every key
 * is optional. The constructor copies only the keys that are present. The two file-name getters
 * turn the stored names into paths through MasterDao.SetPathUrl on each read.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// メモリー強化図鑑　メモリーギャラリーデータ
/// </summary>
public class MemoryAlbumDto 
{
    private int albumType;
    public int AlbumType { get { return albumType; } } //アルバムタイプ

    private string thumbnailFileName;
    /// <summary>
    /// When thumbnail_file_name was absent, the stored name is null and is passed to SetPathUrl as
    /// null.
    /// </summary>
    public string ThumbnailFileName { get { return MasterDao.SetPathUrl(thumbnailFileName, MasterDao.KEY.none, MasterDao.SUB_KEY.none, 0,0,0); } } //画像URL

    private string downloadFileName;
    public string DownloadFileName { get { return MasterDao.SetPathUrl(downloadFileName, MasterDao.KEY.none, MasterDao.SUB_KEY.none, 0, 0, 0); } } //画像URL(DLすると表示されるやつ)

    private string name;
    public string Name { get { return name; } } //アルバム名

    private int newFlag;
    public int NewFlag { get { return newFlag; } } //New記号の表示（0:非表示　1：表示）

    private int releaseFlag;
    public int ReleaseFlag { get { return releaseFlag; } } //解禁

    private int sortNumber;
    public int SortNumber { get { return sortNumber; } } //ソート用番号

    /// <summary>
    /// コンストラクタ
    /// </summary>
    /// <param name="data"></param>
    public MemoryAlbumDto(IDictionary<string, System.Object> data)
    {
        // Each field falls back to its own current value, which inside the constructor is the type
        // default, so a missing album_type gives 0 and a missing name gives null. data must be
        // non-null, because ContainsKey is called on it directly.
        albumType = (data.ContainsKey("album_type")) ? Convert.ToInt32(data["album_type"]) : albumType;
        thumbnailFileName = (data.ContainsKey("thumbnail_file_name")) ? (string)data["thumbnail_file_name"] : thumbnailFileName;
        downloadFileName = (data.ContainsKey("download_file_name")) ? (string)data["download_file_name"] : downloadFileName;
        name = (data.ContainsKey("name")) ? (string)data["name"] : name;
        newFlag = (data.ContainsKey("new_flag")) ? Convert.ToInt32(data["new_flag"]) : newFlag;
        releaseFlag = (data.ContainsKey("release_flag")) ? Convert.ToInt32(data["release_flag"]) : releaseFlag;
        sortNumber = (data.ContainsKey("sort_number")) ? Convert.ToInt32(data["sort_number"]) : sortNumber;
    }
}
