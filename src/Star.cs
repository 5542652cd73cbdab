/// <summary>
/// The five stars of a rating, numbered from 0: a star is filled when the score is above its
/// number, so a score of 3 fills R1 to R3.
/// </summary>
public enum Star
{
    R1,
    R2,
    R3,
    R4,
    R5,
}
