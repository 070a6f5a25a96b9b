/*
 * Reads hardware values through WMI queries (processor id, baseboard serial, BIOS version and disk
 * serial) and hashes their concatenation with MD5 into a device identifier. Each value and the
 * final hash are computed lazily, once per process, and then reused. Query failures produce empty
 * strings rather than exceptions, so DeviceId is still produced from whatever values could be
 * read.
 */
using System;
using System.Linq;
using System.Management;
using System.Security.Cryptography;
using System.Text;

namespace Common.Utils
{
    public static class DeviceIdentifierUtil
    {
        /// <summary>
        /// Each Lazy runs its query on the first read of the matching property and caches the
        /// result, including an empty string from a failure.
        /// </summary>
        private static readonly Lazy<string> LazyCpuId =
            new Lazy<string>(() => GetManageValue("SELECT * FROM Win32_Processor", "ProcessorId"));

        private static readonly Lazy<string> LazyBoardId =
            new Lazy<string>(() => GetManageValue(new SelectQuery("Win32_BaseBoard"), "SerialNumber"));

        private static readonly Lazy<string> LazyBiosVersion =
            new Lazy<string>(() => GetManageValue("SELECT Version FROM Win32_BIOS", "Version"));

        private static readonly Lazy<string> LazyDiskSerialNumber =
            new Lazy<string>(() => GetManageValue("SELECT * FROM Win32_DiskDrive", "SerialNumber"));

        private static readonly Lazy<string> LazyDeviceId = new Lazy<string>(() =>
        {
            // The four values are joined without separators in a fixed order. Reading them here
            // triggers any queries that have not run yet.
            var raw = string.Concat(
                CpuId,
                BoardId,
                BiosVersion,
                DiskSerialNumber);

            using (var md5 = MD5.Create())
            {
                var hash = md5.ComputeHash(Encoding.UTF8.GetBytes(raw));
                // Each of the 16 hash bytes becomes two lowercase hex digits, giving a
                // 32-character string.
                return string.Concat(Array.ConvertAll(hash, b => b.ToString("x2").ToLower()));
            }
        });

        public static string CpuId => LazyCpuId.Value;
        public static string BoardId => LazyBoardId.Value;
        public static string BiosVersion => LazyBiosVersion.Value;
        public static string DiskSerialNumber => LazyDiskSerialNumber.Value;

        /// <summary>
        /// Only the first object the query returns is used, so on machines with several disks or
        /// processors the value comes from whichever one the query lists first.
        /// </summary>
        public static string GetManageValue(string search, string key)
        {
            try
            {
                using (var searcher = new ManagementObjectSearcher(search))
                {
                    using (var collection = searcher.Get())
                    {
                        var first = collection.Cast<ManagementObject>().FirstOrDefault();
                        // If no object comes back, the result is empty. A missing or null
                        // property, or any query error, raises an exception that the catch turns
                        // into an empty string.
                        return first?[key].ToString() ?? string.Empty;
                    }
                }
            }
            catch (Exception)
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// 设备 ID (MD5)
        /// </summary>
        public static string DeviceId => LazyDeviceId.Value;

        /// <summary>
        /// Same as the string overload but takes a prebuilt SelectQuery; for Win32_BaseBoard it
        /// selects every property of that class.
        /// </summary>
        public static string GetManageValue(SelectQuery query, string key)
        {
            try
            {
                using (var searcher = new ManagementObjectSearcher(query))
                {
                    using (var collection = searcher.Get())
                    {
                        var first = collection.Cast<ManagementObject>().FirstOrDefault();
                        return first?[key].ToString() ?? string.Empty;
                    }
                }
            }
            catch (Exception)
            {
                return string.Empty;
            }
        }
    }
}
