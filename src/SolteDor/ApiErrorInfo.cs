using System;

namespace SolteDor
{
    /// <summary>
    /// What went wrong in one attempt of VCHttpWebRequest, and the way to send it again.
    /// </summary>
    public class ApiErrorInfo
    {
        public VCHttpWebRequest.ErrorStatus errorStatus;

        /// <summary>
        /// The server's error_status, or the HTTP status for a transport failure.
        /// </summary>
        public int code;

        /// <summary>
        /// The server's error_message.
        /// </summary>
        public string message;

        /// <summary>
        /// Set when the exchange itself failed (no connection, timeout, bad reply).
        /// </summary>
        public Exception exception;

        private readonly Action retry;

        public ApiErrorInfo(Action retry)
        {
            this.retry = retry;
        }

        /// <summary>
        /// Sends the same request again (same URL and parameters, retry_count one higher); the
        /// callback runs again with its answer.
        /// </summary>
        public void OnRetry()
        {
            if (retry != null)
            {
                retry();
            }
        }
    }
}
