// Stands in for the UniClipboard plugin: keeps the copied text instead of the device clipboard.
public static class UniClipboard
{
    public static string Text { get; private set; } = "";

    public static void SetText(string str)
    {
        Text = str;
    }
}
