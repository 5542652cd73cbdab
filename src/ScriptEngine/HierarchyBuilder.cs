/*
 * Registering the play scene's controller through MainController is what starts the engine. A
 * non-null value builds the engine object, and its StoryHandler then reads the controller back
 * from MainController.
 */
using UnityEngine;
using ScriptEngine.Site;

namespace ScriptEngine
{
    /// <summary>
    /// 再生シーンのコントローラを受け取り、エンジンのオブジェクト(StoryHandler と ScriptEngineGraphicsRoot)を作る。
    /// </summary>
    public static class HierarchyBuilder
    {
        public const string GRAPHICS_ROOT_NAME = "ScriptEngineGraphicsRoot";
        public const string ENGINE_NAME = "ScriptEngine";

        private static IController _MainController;

        public static IController MainController
        {
            get
            {
                return _MainController;
            }
            set
            {
                _MainController = value;
                if (value != null)
                {
                    Build();
                }
            }
        }

        private static void Build()
        {
            // If a StoryHandler already exists, nothing is built, so setting the controller again
            // does not add a second engine.
            if (Object.FindObjectOfType<StoryHandler>() != null)
            {
                return;
            }
            // Only named here; nothing is added to it.
            new GameObject(GRAPHICS_ROOT_NAME);
            GameObject engine = new GameObject(ENGINE_NAME);
            engine.AddComponent<StoryHandler>();
        }
    }
}
