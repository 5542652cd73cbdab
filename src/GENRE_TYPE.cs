/// <summary>
/// Genre types, as MGenreDao's Type holds them.
/// </summary>
public static class GENRE_TYPE
{
    public enum GSTORY
    {
        /// <summary>
        /// Side stories (MGstoryDao.GENRE_SUB).
        /// </summary>
        GENRE_TYPE_SUB = MGstoryDao.GENRE_SUB,
    }
}
