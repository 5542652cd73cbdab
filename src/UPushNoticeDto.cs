/*
 * Holds one push-notice setting that Set fills from a decoded map; after that, only the ignore
 * flag can be changed, through its setter.
 */
using System;
using System.Collections.Generic;

public class UPushNoticeDto
{
    private int pushNoticeType;
    private int titleId;
    private int ignorePushFlag;

    public int PushNoticeType { get { return this.pushNoticeType; } }
    public int TitleId { get { return this.titleId; } }

    public int IgnorePushFlag
    {
        get { return this.ignorePushFlag; }
        set { this.ignorePushFlag = value; }
    }

    public void Set(IDictionary<string, object> data)
    {
        // A null map leaves every field as it was, so an instance that was never filled reads 0
        // throughout.
        if (data != null)
        {
            this.pushNoticeType = Convert.ToInt32(data["m_push_notice_type_id"]);
            this.titleId = Convert.ToInt32(data["title_id"]);
            this.ignorePushFlag = Convert.ToInt32(data["ignore_push_flag"]);
        }
    }
}
