/*
 * Holds one genre row read from the required keys id, type and sort. The type is the per-genre
 * value that GetGenreTypeMap exposes.
 */
using System;
using System.Collections.Generic;

public class MGenreDto
{
    private int genreId;
    private int type;
    private int sort;

    public int GenreId
    {
        get { return genreId; }
    }

    public int Type
    {
        get { return type; }
    }

    public int Sort
    {
        get { return sort; }
    }

    public MGenreDto(IDictionary<string, object> data)
    {

        genreId = Convert.ToInt32(data["id"]);
        type = Convert.ToInt32(data["type"]);
        sort = Convert.ToInt32(data["sort"]);
    }
}
