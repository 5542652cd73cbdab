/// <summary>
/// How an unlimited ticket in the history was got.
/// </summary>
public enum UnlimitedTicketHistoryType
{
    Buy = 1,
    BonusCredit = 2,
}
