/*
 * Holds one settable flag, which the constructor sets false, the same as bool's default.
 */
namespace ScriptEngine
{
    /// <summary>
    /// 文の進行。新しく作ったものは止まった状態で、エンジンは止まっている間は次の行を出さない。
    /// </summary>
    public class TextProgress
    {
        public bool IsMoving { get; set; }

        public TextProgress()
        {
            IsMoving = false;
        }
    }
}
