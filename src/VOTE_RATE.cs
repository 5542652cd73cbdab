/// <summary>
/// Vote multipliers. One is the normal rate; any other rate is a fever.
/// </summary>
public enum VOTE_RATE
{
    One = 1,
}
