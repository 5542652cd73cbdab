namespace StoryReview
{
    /// <summary>
    /// States of a story review.
    /// </summary>
    public class StoryReview
    {
        /// <summary>
        /// How a reported review was judged.
        /// </summary>
        public enum REPORTSTATUS
        {
            /// <summary>
            /// Kept, but shown folded like a spoiler.
            /// </summary>
            CONDITIONAL_ADOPTION = 2,
        }
    }
}
