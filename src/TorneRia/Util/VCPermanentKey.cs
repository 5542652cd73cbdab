namespace TorneRia.Util
{
    /// <summary>
    /// Names of the SolteDor.VCPermanentData keys made from a format.
    /// </summary>
    public static class VCPermanentKey
    {
        /// <summary>
        /// When the startup popup {0} was last shown, as a Unix timestamp.
        /// </summary>
        public const string STARTUP_POPUP_DATA = "STARTUP_POPUP_DATA_{0}";
    }
}
