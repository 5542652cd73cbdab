using System.Collections;

namespace ScriptEngine.Site
{
    /// <summary>
    /// The play scene's controller, found through HierarchyBuilder.MainController. The engine calls
    /// OnEngineAwake, then OnEngineStart, then loads the script. The view runs OnEndScript after
    /// the last line and GoingToOtherScene when leaving.
    /// </summary>
    public interface IController
    {
        bool IsReady { get; }
        void OnEngineAwake();
        void OnEngineStart(Config config);
        IEnumerator OnEndScript(Config config);
        IEnumerator GoingToOtherScene(PersonalConfig config);
    }
}
