/*
 * Holds one chapter number, set once by the constructor and then read-only through Chapterno.
 */
using UnityEngine;

using SolteDor;


public class ContinueChapterNo
{
    //通番
    private int chapterno;

    public int Chapterno
    {
        get
        {
            return chapterno;
        }
    }

    public ContinueChapterNo(int no)
    {
        chapterno = no;
    }
}
