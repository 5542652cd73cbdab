/*
 * Fetches a ticket holding summary from a caller-given API path and keeps it in static fields:
 * exchange ratio, total ticket count, an image file name, and a nested record of name and heart
 * counts. Using copies each non-null value it finds, builds the nested record from the same
 * top-level response, then sets isDone. Reading TicketCheckData before that only logs an error and
 * still returns the current value.
 */
using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
///　チケット所持数情報
/// </summary>
public class VoteTicketCheckDao
{
    /// <summary>
    /// Never set back to false, so once one Using finishes, later reads stop logging even while a
    /// new request is running.
    /// </summary>
    private static bool isDone = false;
    private static int ticketExchangeRatio = 0;
    private static int ticketTotalCount = 0;
    private static string imageFileName = null;
    private static TicketCheckDto ticketCheckData = null;

    //チケット交換条件のデータ
    public class TicketCheckDto
    {
        private string name = null;
        private int heart = 0;
        private int freeHeart = 0;

        public string Name
        {
            get
            {
                return name;
            }
        }

        public int Heart
        {
            get
            {
                return heart;
            }
        }

        public int FreeHeart
        {
            get
            {
                return freeHeart;
            }
        }

        /// <summary>
        /// Reads name, heart and free_heart from the top-level response, not from a nested object.
        /// All three keys are required, or construction throws KeyNotFoundException.
        /// </summary>
        public TicketCheckDto(IDictionary<string, object> data)
        {
            this.name = (string)data["name"];
            this.heart = Convert.ToInt32(data["heart"]);
            this.freeHeart = Convert.ToInt32(data["free_heart"]);
        }
    }

    public static TicketCheckDto TicketCheckData
    {
        get
        {
            init();
            return ticketCheckData;
        }
    }

    /// <summary>
    /// Only calls Debug.LogError, which has an empty body in the global Debug class, so nothing is
    /// blocked or loaded.
    /// </summary>
    private static void init()
    {
        if (!isDone)
        {
            Debug.LogError("MasterDaoへのアクセスはUsing後!!");
        }
    }

    public static int TicketExchangeRatio
    {
        get { return ticketExchangeRatio; }
    }

    /// <summary>
    /// Writable so the count can be adjusted locally. The next Using overwrites it only if
    /// total_ticket is present and non-null.
    /// </summary>
    public static int TotalTicketCount
    {
        get
        {
            return ticketTotalCount;
        }
        set
        {
            ticketTotalCount = value;
        }
    }

    public static string ImageFileName
    {
        get
        {
            // A null or empty name gives null. Otherwise the name passes through
            // MasterDao.SetPathUrl.
            if (string.IsNullOrEmpty(imageFileName))
            {
                return null;
            }

            return MasterDao.SetPathUrl(imageFileName);
        }
    }

    public static IEnumerator Using(string url, Dictionary<string, object> sendDic)
    {
        string responseData = "";
        IEnumerator process = CommonWebRequest.Api(url,
                                                   sendDic,
                                                   (string response) =>
        {
            responseData = response;
        });
        while (process.MoveNext())
        {
            yield return null;
        }
        // An empty response ends the run without touching the fields or isDone.
        if (string.IsNullOrEmpty(responseData))
        {
            yield break;
        }

        IDictionary<string, object> datas = SolteDor.MiniJson.Deserialize(responseData) as Dictionary<string, object>;

        if (datas != null)
        {
            if (datas.ContainsKey("exchange_ratio") && datas["exchange_ratio"] != null)
            {
                ticketExchangeRatio = Convert.ToInt32(datas["exchange_ratio"]);
            }
            if (datas.ContainsKey("total_ticket") && datas["total_ticket"] != null)
            {
                ticketTotalCount = Convert.ToInt32(datas["total_ticket"]);
            }
            if (datas.ContainsKey("image_file_name") && datas["image_file_name"] != null)
            {
                imageFileName = (string)datas["image_file_name"];
            }

        }
        ticketCheckData = new TicketCheckDto(datas);

        isDone = true;
    } //Using
} //VoteTicketCheckDao
