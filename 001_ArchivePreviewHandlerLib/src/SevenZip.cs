using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;

namespace ArchivePreviewHandlerLib
{
    /// <summary>
    /// Lists an archive with the 7-Zip console program ("7z l -slt") and hands the listing to
    /// ArchiveFile.LoadItems.
    /// </summary>
    public static class SevenZip
    {
        /// <summary>
        /// 7z.exe beside this assembly, unless the environment variable SEVENZIP_PATH names another.
        /// </summary>
        private static string ExePath =>
            Environment.GetEnvironmentVariable("SEVENZIP_PATH") is { Length: > 0 } path
                ? path
                : Path.Combine(Path.GetDirectoryName(typeof(SevenZip).Assembly.Location)!, "7z.exe");

        /// <summary>
        /// 7-Zip runs off the caller's thread, and the awaits come back to it, so getPassword is
        /// called there. Names that are encrypted make it ask for a password until one opens the
        /// archive; an empty answer gives up. Failures go to onError and return false.
        /// </summary>
        public static async Task<bool> TryLoadArchiveItems(ArchiveFile archive, Func<string> getPassword, Action<Exception>? onError)
        {
            try
            {
                var password = archive.Password;
                while (true)
                {
                    var (exitCode, lines, errors) = await Task.Run(() => List(archive.FilePath, password));
                    if (exitCode == 0)
                    {
                        archive.LoadItems(lines);
                        archive.ItemsLoaded = true;
                        archive.Password = password;
                        archive.PasswordLoaded = !string.IsNullOrEmpty(password);
                        archive.Encrypted = archive.EncryptedName || archive.AllFileItems.Any(item => item.Encrypted);
                        return true;
                    }

                    // Without a password 7-Zip prompts for one and, its input being closed, stops;
                    // with a wrong one it says so.
                    if (!lines.Any(line => line.Contains("Enter password")) && !errors.Contains("Wrong password"))
                        throw new InvalidOperationException($"7-Zip exit code {exitCode}: {errors.Trim()}");

                    archive.EncryptedName = true;
                    password = getPassword();
                    if (string.IsNullOrEmpty(password)) return false;
                }
            }
            catch (Exception ex)
            {
                onError?.Invoke(ex);
                return false;
            }
        }

        private static (int ExitCode, List<string> Lines, string Errors) List(string filePath, string? password)
        {
            var arguments = "l -slt -sccUTF-8 " + (string.IsNullOrEmpty(password) ? "" : Quote("-p" + password) + " ") + Quote(filePath);
            var startInfo = new ProcessStartInfo(ExePath, arguments)
            {
                UseShellExecute = false,
                CreateNoWindow = true,
                RedirectStandardInput = true,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
                StandardOutputEncoding = Encoding.UTF8,
                StandardErrorEncoding = Encoding.UTF8,
            };
            using var process = Process.Start(startInfo)!;
            process.StandardInput.Close();
            var errors = process.StandardError.ReadToEndAsync();
            var lines = new List<string>();
            string? line;
            while ((line = process.StandardOutput.ReadLine()) != null)
            {
                lines.Add(line);
            }

            process.WaitForExit();
            return (process.ExitCode, lines, errors.Result);
        }

        /// <summary>
        /// One argument as the Windows command line reads it: in quotes, with quotes and the
        /// backslashes ahead of them escaped.
        /// </summary>
        private static string Quote(string argument)
        {
            var builder = new StringBuilder("\"");
            var backslashes = 0;
            foreach (var c in argument)
            {
                if (c == '\\')
                {
                    backslashes++;
                    continue;
                }

                builder.Append('\\', c == '"' ? backslashes * 2 + 1 : backslashes).Append(c);
                backslashes = 0;
            }

            return builder.Append('\\', backslashes * 2).Append('"').ToString();
        }
    }
}
