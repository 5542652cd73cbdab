/*
 * Reads a vote id and a tutorial id from a decoded map, taking the tutorial id from the
 * tutorial_type key.
 */
using System;
using System.Collections.Generic;

public class UVoteTutorialDto
{
    private int voteId;
    private int tutorialId;

    public int VoteId { get { return this.voteId; } }
    public int TutorialId { get { return this.tutorialId; } }

    public void Set(IDictionary<string, object> data)
    {
        this.voteId = Convert.ToInt32(data["m_vote_id"]);
        this.tutorialId = Convert.ToInt32(data["tutorial_type"]);
    }
}
