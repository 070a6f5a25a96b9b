using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using ArchivePreviewHandlerLib;
using SharpShell.Interop;

/// <summary>
/// Does the host's (Explorer's) part for ArchivePreviewHandler: hands it the archive path given as
/// the argument and a window, and runs that window.
/// </summary>
internal static class Program
{
    [STAThread]
    private static void Main(string[] args)
    {
        var window = new Form { Text = Path.GetFileName(args[0]), ClientSize = new Size(400, 565) };
        var handler = new ArchivePreviewHandler();
        ((IInitializeWithFile)handler).Initialize(Path.GetFullPath(args[0]), 0);
        ((IPreviewHandler)handler).SetWindow(window.Handle, window.ClientRectangle);
        ((IPreviewHandler)handler).DoPreview();
        Application.Run(window);
    }
}
