/*
 * Opens ArchivePreviewHandler in a real form the way a shell host does: Initialize with the file,
 * then SetWindow with the form's handle and bounds, then DoPreview. The tree fills in while the
 * message loop runs, so the test pumps messages until the expected nodes appear. Clicking the
 * button should post the archive path to a local HTTP listener.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Windows.Forms;
using ArchivePreviewHandlerLib;
using SharpShell.Interop;
using Xunit;

/// <summary>ArchivePreviewHandler in a shown window (under Xvfb), driven by the host's calls.</summary>
public class PreviewTests
{
    /// <summary>
    /// Polls for up to 30 seconds; the final Assert fails the test if the condition never became
    /// true.
    /// </summary>
    private static void PumpUntil(Func<bool> done)
    {
        var watch = Stopwatch.StartNew();
        while (!done() && watch.Elapsed < TimeSpan.FromSeconds(30))
        {
            Application.DoEvents();
        }

        Assert.True(done());
    }

    /// <summary>
    /// Checks direct children first, then searches each child's subtree in order; returns null if
    /// nothing matches.
    /// </summary>
    private static T Find<T>(Control parent) where T : Control =>
        parent.Controls.OfType<T>().FirstOrDefault() ?? parent.Controls.Cast<Control>().Select(Find<T>).FirstOrDefault(c => c != null);

    private static Form ShowPreview(string path)
    {
        var window = new Form { ClientSize = new System.Drawing.Size(400, 565) };
        window.Show();
        var handler = new ArchivePreviewHandler();
        ((IInitializeWithFile)handler).Initialize(path, 0);
        ((IPreviewHandler)handler).SetWindow(window.Handle, window.ClientRectangle);
        ((IPreviewHandler)handler).DoPreview();
        return window;
    }

    [Fact]
    public void ShowsTheArchiveAsATreeAndPostsItsPathOnExtract()
    {
        var path = ArchiveTests.MakeArchive("shown.zip");
        using var window = ShowPreview(path);
        var tree = Find<AntdUI.Tree>(window);

        // Waits until there is exactly one root node and it has children.
        PumpUntil(() => tree.Nodes.Count == 1 && tree.Nodes[0].Nodes.Count > 0);
        var root = tree.Nodes[0];
        Assert.Equal("shown.zip", root.Text);
        // Docs is listed before a.txt, and c.bin sits three levels below the root, under Docs and
        // deep.
        Assert.Equal(new[] { "Docs", "a.txt" }, root.Nodes.Cast<TreeNode>().Select(n => n.Text));
        Assert.Equal(new[] { "deep", "b.md" }, root.Nodes[0].Nodes.Cast<TreeNode>().Select(n => n.Text));
        Assert.Equal("c.bin", root.Nodes[0].Nodes[0].Nodes[0].Text);

        // The listener starts before the click so that the request is not missed.
        using var listener = new HttpListener();
        listener.Prefixes.Add("http://127.0.0.1:54321/");
        listener.Start();
        var request = listener.GetContextAsync();
        Find<AntdUI.Button>(window).PerformClick();
        PumpUntil(() => request.IsCompleted);

        using var reader = new StreamReader(request.Result.Request.InputStream);
        Assert.Equal(path, reader.ReadToEnd());
        // Closing the response lets the handler's request finish.
        request.Result.Response.Close();
    }
}
