using System;
using System.Text;

/// <summary>
/// The project's reversible encoding for values put into URLs: lowercase hex of the UTF-8 bytes.
/// </summary>
public static class EncryptUtility
{
    /// <summary>
    /// "12" gives "3132". null is encoded as "".
    /// </summary>
    public static string Encode(string text)
    {
        return Convert.ToHexString(Encoding.UTF8.GetBytes(text ?? "")).ToLowerInvariant();
    }

    /// <summary>
    /// Throws FormatException for text that is not hex of an even length; callers rely on it to
    /// tell encoded values from plain ones.
    /// </summary>
    public static string Decode(string text)
    {
        return Encoding.UTF8.GetString(Convert.FromHexString(text ?? ""));
    }
}
