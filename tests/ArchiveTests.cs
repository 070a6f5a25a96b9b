/*
 * Builds real archives with a 7z on the path and lists them through SevenZip.TryLoadArchiveItems.
 * It then checks the item tree that ArchiveFile builds: names, folder-first order, summed folder
 * sizes, and the encryption and password flags. Other tests feed LoadItems hand-written listing
 * lines to cover case-insensitive merging, missing fields and a null listing.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using ArchivePreviewHandlerLib;
using Xunit;

/// <summary>Lists archives made here with Debian's 7z through SevenZip (SEVENZIP_PATH at stubs/7z).</summary>
public class ArchiveTests
{
    /// <summary>
    /// An archive of a.txt, Docs\b.md and Docs\deep\c.bin; a zip lists b.md ahead of the folder deep.
    /// </summary>
    internal static string MakeArchive(string name, params string[] switches)
    {
        // A GUID-named folder keeps concurrent tests and reruns from sharing files.
        var folder = Path.Combine(Path.GetTempPath(), "archive-tests-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(Path.Combine(folder, "Docs", "deep"));
        File.WriteAllText(Path.Combine(folder, "a.txt"), "hello\n");
        // Byte counts matter: b.md is 8 bytes and c.bin 2, so Docs should sum to 10 and deep to 2,
        // while a.txt's 6 stays outside Docs.
        File.WriteAllText(Path.Combine(folder, "Docs", "b.md"), "world12\n");
        File.WriteAllText(Path.Combine(folder, "Docs", "deep", "c.bin"), "x\n");
        var archive = Path.Combine(folder, name);
        // a.txt and Docs resolve against WorkingDirectory, so names inside the archive start
        // there; extra switches are joined unquoted, and -bd turns off the progress indicator.
        var start = new ProcessStartInfo("7z", $"a -bd {string.Join(" ", switches)} \"{archive}\" a.txt Docs")
        {
            WorkingDirectory = folder,
            UseShellExecute = false,
            RedirectStandardOutput = true,
        };
        using var process = Process.Start(start);
        // Output is drained before WaitForExit so a full redirected pipe cannot stall 7z.
        process.StandardOutput.ReadToEnd();
        process.WaitForExit();
        Assert.Equal(0, process.ExitCode);
        return archive;
    }

    private static string[] Names(IEnumerable<ArchiveItem> items) => items.Select(i => i.Name).ToArray();

    [Theory]
    [InlineData("nested.zip")]
    [InlineData("nested.7z")]
    public async Task ListsNestedFoldersAheadOfFilesWithSummedSizes(string name)
    {
        var archive = new ArchiveFile { FilePath = MakeArchive(name) };

        // The password callback throws, so any prompt fails the test; onError rethrows from inside
        // the catch, so a listing failure surfaces through the await instead of a plain false.
        Assert.True(await SevenZip.TryLoadArchiveItems(archive, () => throw new InvalidOperationException("no password needed"), ex => throw ex));

        // Folders come ahead of files at each level, even in the zip that stores b.md before deep.
        Assert.Equal(new[] { "Docs", "a.txt" }, Names(archive.ArchiveItems));
        var docs = archive.ArchiveItems[0];
        Assert.Equal(new[] { "deep", "b.md" }, Names(docs.SubArchiveItems));
        Assert.Equal(new[] { "c.bin" }, Names(docs.SubArchiveItems[0].SubArchiveItems));
        Assert.Equal((10L, 2L), (docs.Size, docs.SubArchiveItems[0].Size));
        Assert.Equal(3, archive.AllFileItems.Count);
        Assert.True(archive.ItemsLoaded);
        Assert.False(archive.Encrypted || archive.EncryptedName || archive.PasswordLoaded);
    }

    [Fact]
    public async Task EncryptedNamesAskForThePasswordUntilItOpens()
    {
        // -mhe=on encrypts the headers, so even listing needs the password.
        var path = MakeArchive("secret.7z", "-psecret", "-mhe=on");
        // Trace: the first listing has no password and asks for one, the callback gives wrong and
        // 7z rejects it, then secret opens it; the empty queue shows the callback ran exactly
        // twice.
        var answers = new Queue<string>(new[] { "wrong", "secret" });
        var archive = new ArchiveFile { FilePath = path };

        Assert.True(await SevenZip.TryLoadArchiveItems(archive, answers.Dequeue, ex => throw ex));

        Assert.Empty(answers);
        Assert.Equal(new[] { "Docs", "a.txt" }, Names(archive.ArchiveItems));
        Assert.True(archive.EncryptedName && archive.Encrypted && archive.PasswordLoaded);
        Assert.Equal("secret", archive.Password);

        var cancelled = new ArchiveFile { FilePath = path };
        // An empty answer ends the loop with false before anything is loaded.
        Assert.False(await SevenZip.TryLoadArchiveItems(cancelled, () => "", ex => throw ex));
        Assert.False(cancelled.ItemsLoaded);
    }

    [Fact]
    public async Task AFileThatIsNoArchiveReachesOnError()
    {
        var path = Path.GetTempFileName();
        File.WriteAllText(path, "not an archive");
        Exception error = null;

        // The test expects text that is no archive to fail the listing with neither password
        // message, so the exception reaches onError and the call returns false.
        Assert.False(await SevenZip.TryLoadArchiveItems(new ArchiveFile { FilePath = path }, () => "", ex => error = ex));
        Assert.NotNull(error);
    }

    [Fact]
    public void LoadItemsMergesFoldersCaseInsensitivelyAndKeepsTheLatestTime()
    {
        var archive = new ArchiveFile();
        // Docs, docs and DOCS merge into one folder of size 3+4+5 = 12, whose time is the later of
        // the two given; the entry with no Modified line does not count.
        archive.LoadItems(new List<string>
        {
            "Path = test.zip", "----------",
            @"Path = Docs\one.txt", "Size = 3", "Modified = 2020-01-01 10:00:00",
            @"Path = docs\two.txt", "Size = 4", "Modified = 2021-05-05 08:30:00",
            @"Path = DOCS\three.txt", "Size = 5",
        });

        var docs = Assert.Single(archive.ArchiveItems);
        Assert.Equal(new[] { "one.txt", "two.txt", "three.txt" }, Names(docs.SubArchiveItems));
        Assert.Equal(12, docs.Size);
        Assert.Equal("2021-05-05 08:30:00", docs.ModifiedTime);
    }

    [Fact]
    public void LoadItemsReadsAListingWithoutSeparatorAndSizesThatDoNotParse()
    {
        var archive = new ArchiveFile();
        // The test expects the leading backslash to be dropped from the name, an empty Size to
        // read as 0, Encrypted = + to set the flag, and no separator line to be needed.
        archive.LoadItems(new List<string> { @"Path = \top.bin", "Size = ", "Packed Size = 7", "Encrypted = +" });

        var item = Assert.Single(archive.ArchiveItems);
        Assert.Equal(("top.bin", 0L, 7L, true), (item.Name, item.Size, item.PackedSize, item.Encrypted));

        var empty = new ArchiveFile();
        // A null listing is expected to leave an empty tree rather than throw.
        empty.LoadItems(null);
        Assert.Empty(empty.ArchiveItems);
    }
}
