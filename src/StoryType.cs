/// <summary>
/// Story types of MGstoryDto.StoryType that the story detail shows without ratings.
/// </summary>
public class StoryType
{
    public enum Type
    {
        TRAINING_COURSE = 3,
        CDDVD_SPECIAL = 4,
        LOVE_CHOICE = 7,
    }
}
