namespace SolteDor
{
    /// <summary>
    /// One answer of VCHttpWebRequest, handed to the caller's callback once per attempt.
    /// errorInfo is set on success too (errorStatus None).
    /// </summary>
    public class ApiResponseInfo
    {
        public bool result;

        /// <summary>
        /// The reply's payload as JSON text ("" when nothing usable came back).
        /// </summary>
        public string data;

        public string url;

        private ApiErrorInfo _errorInfo;

        /// <summary>
        /// Reading this in a failure callback tells the request that the caller handles the error,
        /// so it waits for OnRetry or Close instead of ending.
        /// </summary>
        public ApiErrorInfo errorInfo
        {
            get
            {
                IsErrorInfoRead = true;
                return _errorInfo;
            }
            set
            {
                _errorInfo = value;
            }
        }

        internal bool IsErrorInfoRead { get; private set; }
    }
}
