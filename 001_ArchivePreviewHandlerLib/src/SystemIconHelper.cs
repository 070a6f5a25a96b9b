using System;
using System.Drawing;
using System.Runtime.InteropServices;

namespace ArchivePreviewHandlerLib
{
    /// <summary>
    /// The shell's icon for a file type or a folder.
    /// </summary>
    public static class SystemIconHelper
    {
        private const uint SHGFI_ICON = 0x100;
        private const uint SHGFI_USEFILEATTRIBUTES = 0x10;
        private const uint FILE_ATTRIBUTE_DIRECTORY = 0x10;
        private const uint FILE_ATTRIBUTE_NORMAL = 0x80;

        /// <summary>Values are the SHGetFileInfo flags of each size.</summary>
        public enum IconSize : uint
        {
            Small = 0x1,
        }

        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        private struct SHFILEINFO
        {
            public IntPtr hIcon;
            public int iIcon;
            public uint dwAttributes;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 260)]
            public string szDisplayName;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 80)]
            public string szTypeName;
        }

        [DllImport("shell32.dll", CharSet = CharSet.Unicode)]
        private static extern IntPtr SHGetFileInfo(string pszPath, uint dwFileAttributes, ref SHFILEINFO psfi, uint cbFileInfo, uint uFlags);

        [DllImport("user32.dll")]
        private static extern bool DestroyIcon(IntPtr hIcon);

        /// <summary>
        /// The file need not exist: only the extension and the folder flag are asked about. Where
        /// the shell cannot answer, as where shell32 cannot be loaded, a stock system icon.
        /// </summary>
        public static Icon GetIcon(string extension, IconSize size, bool isFolder)
        {
            try
            {
                var info = new SHFILEINFO();
                SHGetFileInfo(isFolder ? "folder" : "file" + extension,
                              isFolder ? FILE_ATTRIBUTE_DIRECTORY : FILE_ATTRIBUTE_NORMAL,
                              ref info,
                              (uint)Marshal.SizeOf(info),
                              SHGFI_ICON | SHGFI_USEFILEATTRIBUTES | (uint)size);
                if (info.hIcon == IntPtr.Zero) return SystemIcons.Application;

                // The copy owns its own handle, so the shell's one is released here.
                var icon = (Icon)Icon.FromHandle(info.hIcon).Clone();
                DestroyIcon(info.hIcon);
                return icon;
            }
            catch (Exception ex) when (ex is DllNotFoundException or EntryPointNotFoundException)
            {
                return SystemIcons.Application;
            }
        }
    }
}
