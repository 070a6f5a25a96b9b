/*
 * Decides whether a dotted version string is newer than the current one by comparing up to four
 * numeric parts from left to right.
 */
using System;

namespace Common.Extensions;

public static class VersionExtension
{
    public static bool IsNeedUpdate(
        this string version,
        string newVersion)
    {
        // 空值校验
        if (string.IsNullOrEmpty(version) || string.IsNullOrEmpty(newVersion)) return false;

        // 分割合并版本号并转换为整数数组
        var oldParts = version.Split(new[] { "." }, StringSplitOptions.RemoveEmptyEntries);
        var newParts = newVersion.Split(new[] { "." }, StringSplitOptions.RemoveEmptyEntries);

        // 比较四段版本号
        for (var i = 0; i < 4; i++)
        {
            var oldNum = GetVersionPart(oldParts, i);
            var newNum = GetVersionPart(newParts, i);

            // 新版本对应位更大
            if (newNum > oldNum) return true;

            // 新版本对应位更小
            if (newNum < oldNum) return false;

            // 对应位相等，继续比较下一位
        }

        // 四段版本号完全一致
        return false;
    }

    /// <summary>
    /// A part that is not a plain integer also counts as 0, so "1.beta" compares like "1.0".
    /// </summary>
    public static int GetVersionPart(string[] parts, int index)
    {
        // 索引越界补0（注释解释目的：避免1.0.0与1.0.0.0因段数不同导致判断错误）
        if (index >= parts.Length)
            return 0;

        // 转换为整数（注释解释目的：避免字符串比较导致的版本号判断错误）
        return int.TryParse(parts[index], out var num) ? num : 0;
    }
}
