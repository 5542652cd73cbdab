/// <summary>
/// 読んでいる本
/// </summary>
public class Reading
{
    /// <summary>シナリオID</summary>
    public int ScenarioId { get; set; }

    /// <summary>更新日時</summary>
    public string uUpdateDate { get; set; }
}
