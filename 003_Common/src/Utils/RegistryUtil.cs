/*
 * Wraps common registry reads and writes under a caller-given root key, opening and disposing the
 * subkey on every call. Failures in reading, writing and deleting are written to the console and
 * turned into a default value or a silent return, while IsSubKeyExist lets exceptions through.
 */
using Microsoft.Win32;
using System;

namespace Common.Utils
{
    /// <summary>
    /// 注册表工具类
    /// </summary>
    public class RegistryUtil
    {
        /// <summary>
        /// 获取注册表值（无则返回泛型默认值）
        /// </summary>
        /// <typeparam name="T">返回值类型</typeparam>
        /// <param name="root">注册表根键</param>
        /// <param name="subKeyPath">子键路径</param>
        /// <param name="keyName">键名</param>
        /// <param name="defaultValue">默认值</param>
        /// <returns></returns>
        public static T GetValue<T>(RegistryKey root, string subKeyPath, string keyName, T defaultValue = default)
        {
            try
            {
                // The subkey is opened read-only; a missing subkey and a missing value both give
                // defaultValue.
                using (RegistryKey key = root.OpenSubKey(subKeyPath, false))
                {
                    if (key == null) return defaultValue;
                    object value = key.GetValue(keyName);
                    if (value == null) return defaultValue;
                    // Convert.ChangeType converts the stored object: a DWORD 1 read as string
                    // gives "1", and a string "5" read as int gives 5. A value that cannot
                    // convert, such as "abc" as int, throws and is caught, giving defaultValue.
                    return (T)Convert.ChangeType(value, typeof(T));
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine("读取注册表失败: " + ex.Message);
                return defaultValue;
            }
        }

        /// <summary>
        /// 设置注册表值
        /// </summary>
        /// <param name="root">注册表根键</param>
        /// <param name="subKeyPath">子键路径</param>
        /// <param name="keyName">键名</param>
        /// <param name="value">值</param>
        public static void SetValue(RegistryKey root, string subKeyPath, string keyName, object value)
        {
            try
            {
                // CreateSubKey opens the key writable, creating every missing level of the path.
                using (RegistryKey key = root.CreateSubKey(subKeyPath)) // 如果不存在则创建
                {
                    if (key != null)
                    {
                        // The registry value kind follows the .NET type of value; for example, an
                        // int is stored as a DWORD and a string as a string value.
                        key.SetValue(keyName, value);
                    }
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine("写入注册表失败: " + ex.Message);
            }
        }

        /// <summary>
        /// 删除注册表值
        /// </summary>
        /// <param name="root">注册表根键</param>
        /// <param name="subKeyPath">子键路径</param>
        /// <param name="keyName">键名</param>
        public static void DeleteValue(RegistryKey root, string subKeyPath, string keyName)
        {
            try
            {
                // The key is opened with write access because deleting a value needs it; a missing
                // subkey is silently ignored.
                using (RegistryKey key = root.OpenSubKey(subKeyPath, true))
                {
                    if (key != null)
                    {
                        key.DeleteValue(keyName, false); // false = 如果不存在不会抛异常
                    }
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine("删除注册表值失败: " + ex.Message);
            }
        }

        /// <summary>
        /// 删除注册表子项
        /// </summary>
        /// <param name="root">注册表根键</param>
        /// <param name="subKeyPath">子键路径</param>
        public static void DeleteSubKey(RegistryKey root, string subKeyPath)
        {
            try
            {
                // Removes the subkey together with all of its children; false means a missing
                // subkey is not an error.
                root.DeleteSubKeyTree(subKeyPath, false);
            }
            catch (Exception ex)
            {
                Console.WriteLine("删除注册表子键失败: " + ex.Message);
            }
        }

        /// <summary>
        /// 检查注册表键是否存在
        /// </summary>
        /// <param name="root">注册表根键</param>
        /// <param name="subKeyPath">子键路径</param>
        /// <returns>true = 存在，false = 不存在</returns>
        public static bool IsSubKeyExist(RegistryKey root, string subKeyPath)
        {
            // Not wrapped in try, so access errors such as a denied read reach the caller instead
            // of being logged.
            using (RegistryKey key = root.OpenSubKey(subKeyPath, false))
            {
                return key != null;
            }
        }
    }
}
