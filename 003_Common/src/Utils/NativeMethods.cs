/*
 * Declares the shell pieces a folder picker needs. These are a call that turns a path into a shell
 * item, the file-open dialog's COM class, and the dialog and shell-item interfaces. A ComImport
 * class is created with new and then used only through an interface cast. Shell items passed to
 * SetFolder or SetDefaultFolder, or returned by GetResult, go through IShellItem.
 */
using System;
using System.Runtime.InteropServices;

namespace Common.Utils
{
    /// <summary>
    /// Shell declarations for SelectFolderDialog. Interface methods stand in the shell's vtable
    /// order, so every slot up to the last one used is declared.
    /// </summary>
    internal static class NativeMethods
    {
        /// <summary>
        /// PreserveSig leaves the HRESULT as the return value, so a path that does not parse gives
        /// a failure code rather than an exception, and ppv is meaningful only on success.
        /// </summary>
        [DllImport("shell32.dll", CharSet = CharSet.Unicode, PreserveSig = true)]
        internal static extern int SHCreateItemFromParsingName(
            [MarshalAs(UnmanagedType.LPWStr)] string pszPath,
            IntPtr pbc,
            ref Guid riid,
            [MarshalAs(UnmanagedType.Interface)] out IShellItem ppv);

        /// <summary>
        /// Has no members on purpose: creating it makes the COM object for that class id, which is
        /// then cast to IFileDialog.
        /// </summary>
        [ComImport]
        [Guid("DC1C5A9C-E88A-4DDE-A5A1-60F82A20AEF7")]
        internal class FileOpenDialogRCW
        {
        }

        /// <summary>
        /// Calls bind by slot position, not by name, so renaming a method is harmless but
        /// reordering or dropping one calls the wrong slot.
        /// </summary>
        [ComImport]
        [Guid("42F85136-DB7E-439C-85F1-E4075D135FC8")]
        [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
        internal interface IFileDialog
        {
            // IModalWindow
            [PreserveSig]
            int Show(IntPtr hwndOwner);

            // IFileDialog
            void SetFileTypes(uint cFileTypes, IntPtr rgFilterSpec);

            void SetFileTypeIndex(uint iFileType);

            void GetFileTypeIndex(out uint piFileType);

            void Advise(IntPtr pfde, out uint pdwCookie);

            void Unadvise(uint dwCookie);

            /// <summary>
            /// Takes the whole option set, not a change to it; GetOptions gives the current set to
            /// combine new flags with.
            /// </summary>
            void SetOptions(uint fos);

            void GetOptions(out uint pfos);

            void SetDefaultFolder(IShellItem psi);

            void SetFolder(IShellItem psi);

            void GetFolder(out IShellItem ppsi);

            void GetCurrentSelection(out IShellItem ppsi);

            void SetFileName([MarshalAs(UnmanagedType.LPWStr)] string pszName);

            void GetFileName(out IntPtr pszName);

            void SetTitle([MarshalAs(UnmanagedType.LPWStr)] string pszTitle);

            void SetOkButtonLabel([MarshalAs(UnmanagedType.LPWStr)] string pszText);

            void SetFileNameLabel([MarshalAs(UnmanagedType.LPWStr)] string pszLabel);

            /// <summary>
            /// Keeps its HRESULT like Show, so a dialog with no result can be told apart without an
            /// exception; the other methods throw on a failing HRESULT.
            /// </summary>
            [PreserveSig]
            int GetResult(out IShellItem ppsi);
        }

        [ComImport]
        [Guid("43826D1E-E718-42EE-BC55-A1E261C37BFE")]
        [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
        internal interface IShellItem
        {
            void BindToHandler(IntPtr pbc, ref Guid bhid, ref Guid riid, out IntPtr ppv);

            void GetParent(out IShellItem ppsi);

            /// <summary>
            /// On success ppszName points to a COM-allocated string, which has to be read and then
            /// freed with CoTaskMemFree.
            /// </summary>
            [PreserveSig]
            int GetDisplayName(uint sigdnName, out IntPtr ppszName);
        }
    }
}
