// Stands in for NGUI's Localization: the current language name.
public static class Localization
{
    public static string language { get; set; } = "";
}
