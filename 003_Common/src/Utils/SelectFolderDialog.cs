/*
 * Shows the shell's folder picker through COM and stores the chosen path. RunDialog sets the
 * dialog up for folder picking, applies the optional initial and default folders, shows it modal
 * to the given owner and, on success, copies the selected path into Folder. The two ShowDialog
 * overloads differ only in how they get the owner handle.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Interop;
using Application = System.Windows.Application;

namespace Common.Utils
{
    /// <summary>
    /// 文件夹选择对话框
    /// </summary>
    public class SelectFolderDialog
    {
        /// <summary>
        /// Both folders are optional, and null leaves the choice to the dialog. A path that cannot
        /// be parsed into a shell item is ignored without error.
        /// </summary>
        public string InitialFolder { get; set; } //初始化地址
        public string DefaultFolder { get; set; } //默认地址

        /// <summary>
        /// Set only when the dialog returns a path; a cancelled dialog leaves the previous value in
        /// place.
        /// </summary>
        public string Folder { get; set; }        //用户选择的地址


        /// <summary>
        /// 执行显示文件夹选择窗口
        /// </summary>
        /// <param name="hwndOwner"></param>
        /// <returns></returns>
        protected bool RunDialog(IntPtr hwndOwner)
        {
            var dialog = (NativeMethods.IFileDialog)new NativeMethods.FileOpenDialogRCW();
            // The existing options are read first and the new flags are ORed in, so the dialog's
            // default options are kept.
            dialog.GetOptions(out uint options);
            // FOS_PICKFOLDERS | FOS_FORCEFILESYSTEM | FOS_NOVALIDATE | FOS_NOTESTFILECREATE | FOS_DONTADDTORECENT
            options |= 0x02010160u;
            dialog.SetOptions(options);
            // InitialFolder goes to SetFolder and DefaultFolder to SetDefaultFolder; each is
            // applied only when SHCreateItemFromParsingName returns 0.
            if (InitialFolder != null)
            {
                var iidShellItem = new Guid("43826D1E-E718-42EE-BC55-A1E261C37BFE");
                if (NativeMethods.SHCreateItemFromParsingName(InitialFolder, IntPtr.Zero, ref iidShellItem, out var initialFolder) ==
                    0)
                    dialog.SetFolder(initialFolder);
            }

            if (DefaultFolder != null)
            {
                var iidShellItem = new Guid("43826D1E-E718-42EE-BC55-A1E261C37BFE");
                if (NativeMethods.SHCreateItemFromParsingName(DefaultFolder, IntPtr.Zero, ref iidShellItem, out var defaultFolder) ==
                    0)
                    dialog.SetDefaultFolder(defaultFolder);
            }

            // Each step must return 0 to continue. Cancelling the dialog makes Show return
            // non-zero, and the method returns false.
            if (dialog.Show(hwndOwner) == 0)
                if (dialog.GetResult(out var result) == 0)
                    if (result.GetDisplayName(0x80058000, out var folderNamePtr) == 0)
                        if (folderNamePtr != IntPtr.Zero)
                            try
                            {
                                // PtrToStringAuto copies the native string that GetDisplayName
                                // allocated.
                                Folder = Marshal.PtrToStringAuto(folderNamePtr);
                                return true;
                            }
                            finally
                            {
                                // The finally frees the shell-allocated string even though the try
                                // returns, so the memory is released on success too.
                                Marshal.FreeCoTaskMem(folderNamePtr);
                            }

            return false;
        }

        /// <summary>
        /// 窗口显示
        /// </summary>
        /// <param name="owner"></param>
        /// <returns></returns>
        public bool ShowDialog(IWin32Window owner)
        {
            // A null owner gives IntPtr.Zero, so the dialog is shown without an owner window.
            var hwndOwner = owner?.Handle ?? IntPtr.Zero;
            return RunDialog(hwndOwner);
        }

        public bool ShowDialog()
        {
            // Requires Application.Current and its MainWindow to be non-null. A main window whose
            // native handle is not created yet gives IntPtr.Zero.
            var elementHost = new WindowInteropHelper(Application.Current.MainWindow);
            var hwndOwner = elementHost.Handle;

            return RunDialog(hwndOwner);
        }

        /// <summary>
        /// 释放对象
        /// </summary>
        public void Dispose()
        {
        }
    }
}
