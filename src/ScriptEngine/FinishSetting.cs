/*
 * StoryHandler.Finish hands this to the site. The site can replace it earlier through
 * OnReceiveFinishSetting.
 */
namespace ScriptEngine
{
    /// <summary>
    /// 終了時の行き先。
    /// </summary>
    public class FinishSetting
    {
        public FinishDestination Destination { get; set; }
    }
}
