using System.Collections;
using System.Collections.Generic;

namespace ResponseTypes
{
    /// <summary>
    /// アルバムのまとまり（キャラ1人分）
    /// </summary>
    public class AlbumListDto
    {
        private List<AlbumDto> albumList;

        public List<AlbumDto> AlbumList
        {
            get { return albumList; }
        }

        /// <summary>
        /// data is the JSON array of one group's albums.
        /// </summary>
        public AlbumListDto(IList data)
        {
            albumList = new List<AlbumDto>(data.Count);
            foreach (IDictionary<string, object> album in data)
            {
                albumList.Add(new AlbumDto(album));
            }
        }
    }
}
