/*
 * Registers and unregisters a shell preview handler for archive extensions by writing registry
 * values and running external tools. ModifyRegistry writes the handler id for each listed
 * extension. UninstallPreviewHandler removes a scheduled task, unregisters the handler library
 * with RegAsm and then blanks those registry values. RunExecute runs each external command hidden
 * and waits for it.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using Microsoft.Win32;

namespace Common.Utils
{
    /// <summary>
    /// 资源管理器预览工具
    /// </summary>
    public class PreviewUtil
    {
        /// <summary>
        /// 支持预览的格式
        /// </summary>
        private static readonly string[] SupportPreviewFormat = new[] { ".zip", ".7z", ".rar", ".gz", ".tar" };
        /// <summary>
        /// Chooses the 64-bit or 32-bit .NET Framework 4 RegAsm folder by the operating system's
        /// bitness, not the process's.
        /// </summary>
        private static readonly string RegAsmPath = @"C:\Windows\Microsoft.NET\Framework" + (Environment.Is64BitOperatingSystem ? "64" : "") + @"\v4.0.30319\RegAsm.exe";

        /// <summary>
        /// 添加关联预览处理器
        /// </summary>
        /// <param name="value"></param>
        public static void ModifyRegistry(string value = "{3A18E7A4-2A1E-4D6C-A1B4-8F1E07F0B6C3}")
        {
            // Each extension key is created if missing and its default value is set. Passing an
            // empty string writes an empty default value instead of removing the key, which is how
            // uninstall clears it.
            foreach (var ext in SupportPreviewFormat)
            {
                // 对应 .zip, .rar 等后缀的类名
                var progId = ext;
                // 创建 ShellExId 路径
                using var regKey = Registry.ClassesRoot.CreateSubKey($"{progId}\\shellex\\{{8895b1c6-b41f-4c1c-a562-0d564250836f}}");
                // 设置 ShellExId（必须和组件里 [Guid(...)] 相同）
                regKey?.SetValue("", value);
            }
        }

        /// <summary>
        /// 卸载预览处理器
        /// </summary>
        public static void UninstallPreviewHandler()
        {
            // The task is removed first, then the library next to the executing assembly is
            // unregistered, then the registry is cleared. Each command step runs even if an
            // earlier one failed, since RunExecute swallows its errors.
            RunExecute("schtasks", "/delete /tn PreviewTask /f");

            //卸载预览控件
            RunExecute(RegAsmPath, $"/u /codebase /s \"{Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), "ArchivePreviewHandlerLib.dll")}\"");
            //清除注册表
            ModifyRegistry(@"");
        }

        /// <summary>
        /// 执行文件
        /// </summary>
        /// <param name="exePath"></param>
        /// <param name="arguments"></param>
        public static void RunExecute(string exePath, string arguments)
        {
            try
            {
                var psi = new ProcessStartInfo
                {
                    FileName = exePath,                // 安全权限可执行文件
                    Arguments = arguments,             // 参数
                    CreateNoWindow = true,             // 不显示 CMD 窗口
                    UseShellExecute = false,      // 阻止 Shell 解释（更安全）
                    WindowStyle = ProcessWindowStyle.Hidden
                };
                // With UseShellExecute false, FileName is started directly, so a bare name such as
                // schtasks is resolved through the search path.
                using (var proc = Process.Start(psi))
                {
                    // Blocks the calling thread until the process exits. The exit code is not
                    // checked, and a start failure is swallowed by the empty catch, so callers
                    // cannot tell whether the command succeeded.
                    proc?.WaitForExit(); // 等待处理完成
                }
            }
            catch (Exception)
            {
            }
        }
    }
}
