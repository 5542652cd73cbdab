/*
 * Turns a WWW download into a coroutine that yields its progress as float values each frame and
 * ends with one marker: a success marker, a timeout marker or the error string. GetResult
 * classifies the last yielded value, and WithTimoutAndTries repeats the download with a fresh WWW
 * until success or the try count runs out.
 */
using System;
using System.Collections;
using UnityEngine;

namespace SolteDor
{
    public static class VCWWWRequestExtension
    {
        private class TimeoutType
        {
        }

        /// <summary>
        /// Both markers are Type objects compared by reference, so they cannot be confused with a
        /// float progress value or a string error.
        /// </summary>
        public static readonly object SUCCESS_ID   = typeof(VCWWWRequestExtension);
        private static readonly object TIMEOUT_MESSAGE = typeof(VCWWWRequestExtension.TimeoutType);

        public enum Result : int
        {
            Success,
            Error,
            Timeout,
            Loading,
            Unknown,
        }

        public static Result GetResult(IEnumerator enumerator)
        {
            var current = enumerator.Current;
            if (current == VCWWWRequestExtension.SUCCESS_ID)    { return Result.Success; }
            if (current == VCWWWRequestExtension.TIMEOUT_MESSAGE)   { return Result.Timeout; }
            if (current is float)                               { return Result.Loading; }
            if (current is string)                              { return Result.Error; }
            return Result.Unknown;
        }

        public static IEnumerator WithTimeout(this WWW www, float timeOut)
        {
            float time = UnityEngine.Time.time;
            float progress = 0f;

            while (!www.isDone)
            {
                if (www.progress > progress)
                {
                    progress = www.progress;
                    time = UnityEngine.Time.time;
                }

                // The clock restarts whenever progress rises, so with timeOut 10 a download stuck
                // at 0.4 from second 3 times out at second 13. Time.time is game time, so it does
                // not advance while Time.timeScale is 0.
                if (Time.time - time < timeOut)
                {
                    yield return www.progress;
                }
                else
                {
                    yield return TIMEOUT_MESSAGE;
                    yield break;
                }
            }

            if (www.error != null)
            {
                yield return www.error;
                yield break;
            }

            yield return SUCCESS_ID;
        }

        public static IEnumerator WithTimoutAndTries(Func<WWW> wwwGen, float timeOut, int tryNum)
        {
            // With tryNum 0 or less nothing is yielded and GetResult finds null, giving Unknown.
            for (int i = 0; i < tryNum; i++)
            {
                IEnumerator req = VCWWWRequestExtension.WithTimeout(wwwGen(), timeOut);
                while (req.MoveNext()) { yield return req.Current; }

                if (req.Current == VCWWWRequestExtension.SUCCESS_ID)
                {
                    break;
                }
            }
            yield break;
        }
    }
}
