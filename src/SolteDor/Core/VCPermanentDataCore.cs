namespace SolteDor.Core
{
    /// <summary>
    /// Writes the identity keys (uid, install token, key) of the persisted store.
    /// </summary>
    public static class VCPermanentDataCore
    {
        public static void SetData(VCPermanentData.KEY key, string value)
        {
            VCPermanentData.SetData(key.ToString(), value);
        }
    }
}
