/*
 * Wraps one album entry of a response dictionary. The constructor copies its IDs, type, file names
 * and owned flag into private fields, and turns the optional touch_voice_info map into a list of
 * TouchVoiceInfoDto. The properties only read these fields, so nothing changes an album after it
 * is built.
 */
using System;
using System.Collections.Generic;

namespace ResponseTypes
{
    /// <summary>
    /// アルバム1件分の情報
    /// </summary>
    public class AlbumDto
    {
        private int albumId;

        private int albumType;

        private string downloadFileName;

        private int gstoryId;

        private bool releaseFlag;

        private string thumbnailFileName;

        private IList<TouchVoiceInfoDto> touchVoiceInfoList;

        public int AlbumId
        {
            get { return albumId; }
        }

        public int AlbumType
        {
            get { return albumType; }
        }

        public string DownloadFileName
        {
            // Both file names go through SetPathUrl on every read. The fields keep the raw names.
            get { return MasterDao.SetPathUrl(downloadFileName); }
        }

        public int GstoryId
        {
            get { return gstoryId; }
        }

        public bool ReleaseFlag
        {
            get { return releaseFlag; }
        }

        public string ThumbnailFileName
        {
            get { return MasterDao.SetPathUrl(thumbnailFileName); }
        }

        public IList<TouchVoiceInfoDto> TouchVoiceInfoList
        {
            get { return touchVoiceInfoList; }
        }

        public AlbumDto(IDictionary<string, object> data)
        {
            // album_id is read by a literal key, and the others by the MasterDao.KEY names. Any of
            // these keys missing makes the dictionary indexer throw, so no album gets built.
            albumId = Convert.ToInt32(data["album_id"]);

            albumType = Convert.ToInt32(data[MasterDao.KEY.album_type.ToString()]);

            // A null value stays null here. Any value that is not a string makes the cast throw.
            downloadFileName = (string)data[MasterDao.KEY.download_file_name.ToString()];

            gstoryId = Convert.ToInt32(data[MasterDao.KEY.gstory_id.ToString()]);

            // release_flag is 1 for an album the user owns.
            releaseFlag = Convert.ToInt32(data[MasterDao.KEY.release_flag.ToString()]) == 1;

            thumbnailFileName = (string)data[MasterDao.KEY.thumbnail_file_name.ToString()];

            // touch_voice_info is optional; the list stays null without it.
            if (data.ContainsKey(MasterDao.KEY.touch_voice_info.ToString()) && data[MasterDao.KEY.touch_voice_info.ToString()] != null)
            {
                IDictionary<string, object> val = data[MasterDao.KEY.touch_voice_info.ToString()] as IDictionary<string, object>;
                // Sized to the map. Each entry's key is passed to its TouchVoiceInfoDto along with
                // its value, and the list keeps the map's enumeration order.
                touchVoiceInfoList = new List<TouchVoiceInfoDto>(val.Count);
                foreach (KeyValuePair<string, object> kvp in val)
                {
                    touchVoiceInfoList.Add(new TouchVoiceInfoDto(kvp.Value as IDictionary<string, object>, kvp.Key));
                }
            }
        }
    }
}
