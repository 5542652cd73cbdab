namespace SolteDor
{
    /// <summary>
    /// Outcome of one file download.
    /// </summary>
    public enum VCDownloadResult
    {
        None,
        Success,
        ErrorDownloadTimeout,
        ErrorDownloadConnect,
        ErrorStorage,
        ErrorUnknown,
    }
}
