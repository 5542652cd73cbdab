/*
 * Stores one tutorial's display flag with its title and tutorial ids, all filled by Set from a
 * decoded map; only the display flag can be rewritten later.
 */
using System;
using System.Collections.Generic;

public class UTutorialDto
{
    private int displayFlag;
    private int titleId;
    private int tutorialId;

    public int DisplayFlag
    {
        get { return this.displayFlag; }
        set { this.displayFlag = value; }
    }
    public int TitleId { get { return this.titleId; } }
    public int TutorialId { get { return this.tutorialId; } }

    public void Set(IDictionary<string, object> data)
    {
        // Every key is required. A missing key throws KeyNotFoundException partway through, and
        // the fields assigned before it keep their new values.
        this.displayFlag = Convert.ToInt32(data["display_flag"]);
        this.titleId = Convert.ToInt32(data["title_id"]);
        this.tutorialId = Convert.ToInt32(data["tutorial_id"]);
    }
}
