/*
 * Error actions the site can send through OnReceiveErrorAction. NONE is the only value.
 */
namespace ScriptEngine
{
    public enum ErrorActionType
    {
        NONE = 0,
    }
}
