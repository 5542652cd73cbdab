using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;

namespace SolteDor.Core
{
    /// <summary>
    /// File reads and writes stepped as enumerators. A write's last yielded value is its Result,
    /// which GetWriteResult reads back.
    /// </summary>
    public static class VCLocalFileAccess
    {
        public enum Result
        {
            Success,
            ErrorStorageNoSpace,
            ErrorUnknown,
        }

        // errno ENOSPC on Unix, ERROR_DISK_FULL / ERROR_HANDLE_DISK_FULL on Windows.
        private const int ENOSPC = 28;
        private const int HRESULT_DISK_FULL = unchecked((int)0x80070070);
        private const int HRESULT_HANDLE_DISK_FULL = unchecked((int)0x80070027);

        /// <summary>
        /// Yields the file's bytes once; yields nothing when the file does not exist.
        /// </summary>
        public static IEnumerator<byte[]> ReadAsync(string path)
        {
            if (!File.Exists(path))
            {
                yield break;
            }
            yield return File.ReadAllBytes(path);
        }

        /// <summary>
        /// Writes the bytes, creating the folders on the way.
        /// </summary>
        public static IEnumerator WriteAsync(string path, byte[] data)
        {
            Result result = Result.Success;
            try
            {
                string dir = Path.GetDirectoryName(path);
                if (!string.IsNullOrEmpty(dir))
                {
                    Directory.CreateDirectory(dir);
                }
                File.WriteAllBytes(path, data ?? new byte[0]);
            }
            catch (IOException e)
            {
                result = (e.HResult == ENOSPC || e.HResult == HRESULT_DISK_FULL || e.HResult == HRESULT_HANDLE_DISK_FULL)
                    ? Result.ErrorStorageNoSpace
                    : Result.ErrorUnknown;
            }
            catch (Exception)
            {
                result = Result.ErrorUnknown;
            }
            yield return result;
        }

        /// <summary>
        /// The Result of a finished WriteAsync enumerator.
        /// </summary>
        public static Result GetWriteResult(IEnumerator write)
        {
            if (write.Current is Result)
            {
                return (Result)write.Current;
            }
            return Result.ErrorUnknown;
        }

        public static void Delete(string path)
        {
            if (File.Exists(path))
            {
                File.Delete(path);
            }
        }
    }
}
