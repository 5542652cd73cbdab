/// <summary>
/// Forwards to SolteDor.MiniJson for files that name MiniJson without a using.
/// </summary>
public static class MiniJson
{
    public static object Deserialize(string json)
    {
        return SolteDor.MiniJson.Deserialize(json);
    }

    public static string Serialize(object obj)
    {
        return SolteDor.MiniJson.Serialize(obj);
    }
}
