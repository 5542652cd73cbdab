using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Net.Http;
using System.Text;
using System.Text.RegularExpressions;
using UnityEngine;
using SolteDor.Core;

namespace SolteDor
{
    /// <summary>
    /// One server call: a form POST (application/x-www-form-urlencoded) of the caller's parameters
    /// to VCAppConfig.API_URL_ROOT + path, through the engine's WWW. The enumerators yield null
    /// each frame until the exchange has finished, then hand the answer to the callback.
    /// Lists and dictionaries are sent as JSON text. The traffic is not encrypted.
    /// </summary>
    public class VCHttpWebRequest
    {
        public enum ErrorStatus
        {
            None,
            Timeout,
            Exception,
            Transferred,
            AccountDeleted,
            Maintenance,
            MaintenanceParts,
            ForceUpdate,
            ApiError,
        }

        private string url = "";
        private Dictionary<string, object> postParam = null;
        private Dictionary<string, object> getParam = null;
        private bool isRetry = false;
        private bool isClose = false;

        /// <summary>
        /// A path ("/api/x.php") is put after the server base URL; an absolute http(s) URL is used
        /// as it is.
        /// </summary>
        public void SetURL(string path)
        {
            if (path.StartsWith(VCAppConfig.LINK_HOST_URL + "/", StringComparison.OrdinalIgnoreCase))
            {
                // the link-banner service: asked where the settings point
                url = VCAppConfig.LINK_URL_ROOT + path.Substring(VCAppConfig.LINK_HOST_URL.Length);
            }
            else if (path.StartsWith("http://", StringComparison.OrdinalIgnoreCase) || path.StartsWith("https://", StringComparison.OrdinalIgnoreCase))
            {
                url = path;
            }
            else
            {
                url = VCAppConfig.API_URL_ROOT + path;
            }
        }

        /// <summary>
        /// post goes in the form body, get in the query string; either may be null.
        /// </summary>
        public void SetRequestParam(Dictionary<string, object> post, Dictionary<string, object> get = null)
        {
            postParam = post;
            getParam = get;
        }

        /// <summary>
        /// Sends the request with the common fields (dlap_uid, install_token, appli_version,
        /// platform_id, retry_count) and maps the reply's error_status as VCConfig.ERROR_CODE says.
        /// The callback runs once per attempt. After a failure whose errorInfo the callback read,
        /// the enumerator keeps yielding until errorInfo.OnRetry() sends the request again or
        /// Close() ends it; a callback that does not look at errorInfo ends the request.
        /// </summary>
        public IEnumerator ConnectStartAsync(Action<ApiResponseInfo> callback)
        {
            isClose = false;
            int retryCount = 0;
            while (true)
            {
                isRetry = false;
                string requestUrl = RequestUrl();
                WWW www = Send(requestUrl, CommonParam(retryCount));
                while (!www.isDone)
                {
                    if (isClose)
                    {
                        yield break;
                    }
                    yield return null;
                }
                if (isClose)
                {
                    yield break;
                }

                ApiResponseInfo response = ToResponse(Read(www), requestUrl);
                if (callback != null)
                {
                    callback(response);
                }
                if (response.result || isClose || !response.IsErrorInfoRead)
                {
                    yield break;
                }

                while (!isRetry && !isClose)
                {
                    yield return null;
                }
                if (isClose)
                {
                    yield break;
                }
                retryCount++;
            }
        }

        /// <summary>
        /// Sends only the caller's parameters (a GET when there are no POST parameters) and hands
        /// back the raw body. No error_status mapping and no waiting for a retry: a failure is
        /// Timeout or Exception, with exception set.
        /// </summary>
        public IEnumerator PlainConnectStartAsync(Action<ApiResponseInfo> callback)
        {
            isClose = false;
            string requestUrl = RequestUrl();
            WWW www = Send(requestUrl, postParam);
            while (!www.isDone)
            {
                if (isClose)
                {
                    yield break;
                }
                yield return null;
            }
            if (isClose)
            {
                yield break;
            }

            Reply reply = Read(www);
            ApiResponseInfo response = new ApiResponseInfo();
            response.url = requestUrl;
            ApiErrorInfo error = new ApiErrorInfo(null);
            error.code = reply.status;
            if (reply.exception == null)
            {
                response.result = true;
                response.data = reply.body;
                error.errorStatus = ErrorStatus.None;
            }
            else
            {
                response.result = false;
                response.data = "";
                error.errorStatus = reply.timedOut ? ErrorStatus.Timeout : ErrorStatus.Exception;
                error.exception = reply.exception;
            }
            response.errorInfo = error;
            if (callback != null)
            {
                callback(response);
            }
        }

        /// <summary>
        /// Ends the request: the enumerator stops at its next step and no further callback runs.
        /// </summary>
        public void Close()
        {
            isClose = true;
        }

        private class Reply
        {
            public int status;
            public string body = "";
            public Exception exception;
            public bool timedOut;
        }

        private string RequestUrl()
        {
            if (getParam == null || getParam.Count == 0)
            {
                return url;
            }
            return url + (url.Contains("?") ? "&" : "?") + Encode(getParam);
        }

        private Dictionary<string, object> CommonParam(int retryCount)
        {
            Dictionary<string, object> param = postParam == null
                ? new Dictionary<string, object>()
                : new Dictionary<string, object>(postParam);
            AddIfAbsent(param, VCConfig.POST_KEY_UID, VCPermanentData.GetData(VCPermanentData.KEY.UID));
            AddIfAbsent(param, VCConfig.POST_KEY_INSTALL_TOKEN, VCPermanentData.GetData(VCPermanentData.KEY.INSTALL_TOKEN));
            AddIfAbsent(param, VCConfig.POST_KEY_APPLI_VERSION, VCPlugin.GetAppliVersion());
            AddIfAbsent(param, VCConfig.POST_KEY_PLATFORM_ID, VCPlugin.GetPlatformID());
            param[VCConfig.POST_KEY_RETRY_COUNT] = retryCount;
            return param;
        }

        private static void AddIfAbsent(Dictionary<string, object> param, string key, object value)
        {
            if (!param.ContainsKey(key))
            {
                param.Add(key, value);
            }
        }

        private static string Encode(Dictionary<string, object> param)
        {
            StringBuilder builder = new StringBuilder();
            foreach (KeyValuePair<string, object> pair in param)
            {
                if (builder.Length > 0)
                {
                    builder.Append('&');
                }
                builder.Append(Uri.EscapeDataString(pair.Key));
                builder.Append('=');
                builder.Append(Uri.EscapeDataString(ToText(pair.Value)));
            }
            return builder.ToString();
        }

        private static string ToText(object value)
        {
            if (value == null)
            {
                return "";
            }
            if (value is string)
            {
                return (string)value;
            }
            if (value is bool)
            {
                return (bool)value ? "true" : "false";
            }
            if (value is IDictionary || value is IList)
            {
                return MiniJson.Serialize(value);
            }
            return Convert.ToString(value, CultureInfo.InvariantCulture);
        }

        // A POST when there is a form body, a GET otherwise. The engine's WWW runs the exchange
        // off the main thread.
        private static WWW Send(string requestUrl, Dictionary<string, object> form)
        {
            if (form == null)
            {
                return new WWW(requestUrl);
            }
            WWWForm wwwForm = new WWWForm();
            foreach (KeyValuePair<string, object> pair in form)
            {
                wwwForm.AddField(pair.Key, ToText(pair.Value));
            }
            return new WWW(requestUrl, wwwForm);
        }

        // Reads the finished exchange: the HTTP status is taken from the error text ("HTTP/1.1
        // 404 Not Found" gives 404); a 2xx answer has no error text and counts as 200.
        private static Reply Read(WWW www)
        {
            Reply reply = new Reply();
            if (string.IsNullOrEmpty(www.error))
            {
                reply.status = 200;
                reply.body = www.text;
            }
            else
            {
                Match status = Regex.Match(www.error, @"\b([1-5][0-9][0-9])\b");
                reply.status = status.Success ? int.Parse(status.Groups[1].Value, CultureInfo.InvariantCulture) : 0;
                reply.timedOut = www.error.IndexOf("timeout", StringComparison.OrdinalIgnoreCase) >= 0;
                reply.exception = new HttpRequestException(www.error);
            }
            www.Dispose();
            return reply;
        }

        private ApiResponseInfo ToResponse(Reply reply, string requestUrl)
        {
            ApiResponseInfo response = new ApiResponseInfo();
            response.url = requestUrl;
            response.result = false;
            response.data = "";
            ApiErrorInfo error = new ApiErrorInfo(() => { isRetry = true; });
            response.errorInfo = error;

            // A failed exchange: code is the HTTP status when there was one.
            if (reply.exception != null)
            {
                error.errorStatus = reply.timedOut ? ErrorStatus.Timeout : ErrorStatus.Exception;
                error.code = reply.timedOut ? (int)VCConfig.ERROR_CODE.Timeout : reply.status;
                error.exception = reply.exception;
                return response;
            }

            Dictionary<string, object> body = MiniJson.Deserialize(reply.body) as Dictionary<string, object>;
            if (body == null)
            {
                error.errorStatus = ErrorStatus.Exception;
                error.code = reply.status;
                error.exception = new FormatException("The reply is not a JSON object");
                return response;
            }

            // The envelope's error fields sit at the top level or under "error".
            Dictionary<string, object> errorFields = body;
            if (body.ContainsKey(VCConfig.POST_KEY_ERROR) && body[VCConfig.POST_KEY_ERROR] is Dictionary<string, object>)
            {
                errorFields = (Dictionary<string, object>)body[VCConfig.POST_KEY_ERROR];
            }
            int code = 0;
            if (errorFields.ContainsKey(VCConfig.POST_KEY_ERROR_CODE) && errorFields[VCConfig.POST_KEY_ERROR_CODE] != null)
            {
                code = Convert.ToInt32(errorFields[VCConfig.POST_KEY_ERROR_CODE], CultureInfo.InvariantCulture);
            }
            if (errorFields.ContainsKey(VCConfig.POST_KEY_ERROR_MESSAGE) && errorFields[VCConfig.POST_KEY_ERROR_MESSAGE] != null)
            {
                error.message = errorFields[VCConfig.POST_KEY_ERROR_MESSAGE].ToString();
            }
            bool resultFlag = !(body.ContainsKey(VCConfig.POST_KEY_RESULT) && false.Equals(body[VCConfig.POST_KEY_RESULT]));
            error.code = code;

            if (code == (int)VCConfig.ERROR_CODE.None && resultFlag)
            {
                response.result = true;
                error.errorStatus = ErrorStatus.None;
                // The payload is "data" when the reply has the envelope, else the whole body.
                response.data = body.ContainsKey(VCConfig.POST_KEY_DATA) ? MiniJson.Serialize(body[VCConfig.POST_KEY_DATA]) : reply.body;
                return response;
            }

            switch (code)
            {
                case (int)VCConfig.ERROR_CODE.Timeout:
                    error.errorStatus = ErrorStatus.Timeout;
                    break;
                case (int)VCConfig.ERROR_CODE.Exception:
                    error.errorStatus = ErrorStatus.Exception;
                    break;
                case (int)VCConfig.ERROR_CODE.Transferred:
                    error.errorStatus = ErrorStatus.Transferred;
                    break;
                case (int)VCConfig.ERROR_CODE.AccountDeleted:
                    error.errorStatus = ErrorStatus.AccountDeleted;
                    break;
                case (int)VCConfig.ERROR_CODE.Maintenance:
                    error.errorStatus = ErrorStatus.Maintenance;
                    break;
                case (int)VCConfig.ERROR_CODE.MaintenanceParts:
                    error.errorStatus = ErrorStatus.MaintenanceParts;
                    break;
                case (int)VCConfig.ERROR_CODE.ForceUpdate:
                    error.errorStatus = ErrorStatus.ForceUpdate;
                    break;
                default:
                    error.errorStatus = ErrorStatus.ApiError;
                    break;
            }
            return response;
        }
    }
}
