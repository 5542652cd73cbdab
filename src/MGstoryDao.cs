/*
 * Keeps every story row in one dictionary keyed by story ID, filled by setList on a lazily created
 * shared instance. Each list query joins the rows with the genre type map from MasterDao.MGenreDao
 * and drops genres whose type is hidden. It also drops pay stories the user has not bought
 * according to UserDao.isGstoryPurchase, then returns the rest ordered by SortNumber. GetDto
 * applies only the purchase rule, to a single ID.
 */
using System.Linq;
using System.Collections.Generic;

public class MGstoryDao
{
    /// <summary>
    /// These genre constants are compared with genre types from GetGenreTypeMap, not with genre
    /// IDs. Type 3 marks genres kept out of every list.
    /// </summary>
    public const int GENRE_MAIN = 1;    // 本編
    public const int GENRE_SUB = 2;     // 外伝
    private const int GENRE_INVISIBLE = 3;

    /// <summary>
    /// These are StoryType values. In this class only TYPE_CAPITALIZATION changes behaviour, by
    /// triggering the purchase check.
    /// </summary>
    public const int TYPE_PROLOGUE = 1;        // 導入
    public const int TYPE_MAIN = 2;            // 第1決戦～最終決戦
    public const int TYPE_COMPLETE = 3;        // 完結編
    public const int TYPE_CAPITALIZATION = 4;         // 課金
    public const int TYPE_CHAT = 5; // チャット風のストーリー
    public const int TYPE_COMIC = 6;   // コミック風カットイン

    //返却ストーリータイプ
    public const int ALL_FREE_STORY_TYPE_NORMAL = 1;
    public const int ALL_FREE_STORY_TYPE_REWARD = 2;

    // シングルトンインスタンス
    private static MGstoryDao _Instance;

    public static MGstoryDao Singleton()
    {
        if (_Instance == null)
        {
            _Instance = new MGstoryDao();
        }
        return _Instance;
    }

    public MGstoryDao() { }

    // ストーリーIDをキーにしたディクショナリ
    private IDictionary<int, MGstoryDto> mDtoDic = new Dictionary<int, MGstoryDto>();

    /// <summary>
    /// The outer keys are ignored, and each row is stored under its own gsid. A repeated ID
    /// replaces the older row, and rows already loaded stay unless replaced. A row without gsid
    /// lands under ID 0. A value that is not a Dictionary&lt;string, object&gt; reaches the
    /// MGstoryDto constructor as null, which throws NullReferenceException.
    /// </summary>
    public void setList(Dictionary<string, object> dataList)
    {
        foreach (KeyValuePair<string, object> pData in dataList)
        {

            MGstoryDto tempDto = new MGstoryDto(pData.Value as Dictionary<string, object>);
            this.mDtoDic[tempDto.GstoryId] = tempDto;
        }
    }

    public MGstoryDto GetDto(int gstoryId)
    {
        if (mDtoDic.ContainsKey(gstoryId))
        {
            // An unbought pay story looks the same to callers as an unknown ID: both return null.
            if (mDtoDic[gstoryId].StoryType == TYPE_CAPITALIZATION)
            {
                // 課金ストーリーの場合、購入していない場合はnullを返却
                if (!UserDao.isGstoryPurchase(gstoryId))
                {
                    return null;
                }
            }
            return mDtoDic[gstoryId];
        }
        return null;
    }

    // 作品IDで絞り込んだデータ一覧を抽出
    public IList<MGstoryDto> GetDtoListTitle(int titleId)
    {
        // ジャンルIDのタイプ情報を取得する
        IDictionary<int, int> genreTypeMap = MasterDao.MGenreDao.GetGenreTypeMap();

        // Copying Values gives dictionary enumeration order, which decides the order of entries
        // with equal SortNumber after the stable sort.
        List<MGstoryDto> dtoList = new List<MGstoryDto>(mDtoDic.Values);
        IList<MGstoryDto> reDtoList = new List<MGstoryDto>();
        foreach (MGstoryDto dto in dtoList)
        {
            // 未登録または表示しないジャンルの場合は除外
            if (!genreTypeMap.ContainsKey(dto.GenreId) || genreTypeMap[dto.GenreId] == GENRE_INVISIBLE)
            {
                continue;
            }

            if (dto.StoryType == TYPE_CAPITALIZATION)
            {
                // 課金ストーリーの場合、購入していない場合は除外
                if (!UserDao.isGstoryPurchase(dto.GstoryId))
                {
                    continue;
                }
            }
            if (dto.TitleId == titleId)
            {
                reDtoList.Add(dto);
            }

        }

        return dtoListSort(reDtoList);
    }

    // 作品IDとキャラで絞り込んだデータ一覧を抽出
    public IList<MGstoryDto> GetDtoListTitleChara(int titleId, int charaId)
    {
        // ジャンルIDのタイプ情報を取得する
        IDictionary<int, int> genreTypeMap = MasterDao.MGenreDao.GetGenreTypeMap();

        IList<MGstoryDto> reDtoList = new List<MGstoryDto>();
        List<MGstoryDto> dtoList = new List<MGstoryDto>(mDtoDic.Values);
        if (dtoList != null)
        {
            foreach (MGstoryDto dto in dtoList)
            {
                // Unlike GetDtoListTitle, this passes only genres whose type is GENRE_MAIN, so
                // genres of type GENRE_SUB are left out as well as hidden ones.
                if (dto.TitleId == titleId && dto.CharaId == charaId && genreTypeMap.ContainsKey(dto.GenreId) && genreTypeMap[dto.GenreId] == GENRE_MAIN)
                {
                    if (dto.StoryType == TYPE_CAPITALIZATION)
                    {
                        // 課金ストーリーの場合、購入していない場合は除外
                        if (!UserDao.isGstoryPurchase(dto.GstoryId))
                        {
                            continue;
                        }
                    }
                    reDtoList.Add(dto);
                }
            }
        }
        return dtoListSort(reDtoList);
    }

    // 返却データのソート（ソート番号の昇順でソート）
    private IList<MGstoryDto> dtoListSort(IList<MGstoryDto> dtoList)
    {
        // ソート番号でソート
        var query = from a in dtoList orderby a.SortNumber select a;

        // リストに変換
        return query.ToList<MGstoryDto>();
    }

    // 作品ID、ジャンルIDで絞り込んだデータ一覧を抽出
    public IList<MGstoryDto> GetDtoListTitleGenre(int titleId, int genreType)
    {
        // ジャンルIDのタイプ情報を取得する
        IDictionary<int, int> genreTypeMap = MasterDao.MGenreDao.GetGenreTypeMap();

        IList<MGstoryDto> reDtoList = new List<MGstoryDto>();
        // GetDtoListTitle has already removed hidden genres and unbought pay stories. The checks
        // below apply the same rules again, and the genre type match is what narrows the list.
        IList<MGstoryDto> dtoList = GetDtoListTitle(titleId);
        if (dtoList != null)
        {
            foreach (MGstoryDto dto in dtoList)
            {
                // 未登録または表示しないジャンルの場合は除外
                if (!genreTypeMap.ContainsKey(dto.GenreId) || genreTypeMap[dto.GenreId] == GENRE_INVISIBLE)
                {
                    continue;
                }
                if (dto.StoryType == TYPE_CAPITALIZATION)
                {
                    // 課金ストーリーの場合、購入していない場合は除外
                    if (!UserDao.isGstoryPurchase(dto.GstoryId))
                    {
                        continue;
                    }
                }
                // ジャンルタイプを判定
                if (genreTypeMap[dto.GenreId] == genreType)
                {
                    reDtoList.Add(dto);
                }
            }
        }
        return dtoListSort(reDtoList);
    }
}
