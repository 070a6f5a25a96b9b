/*
 * Tests the shared LocalStore.Instance by calling GetOrCreate and Set and by reading and editing
 * its JSON file directly. Each test builds its key from a prefix plus a fresh GUID, so runs never
 * meet each other's entries in the one shared file. Factories that throw show that a value was
 * read back from the store rather than created again.
 */
using System;
using System.IO;
using Common.Models;
using Common.Stores;
using Newtonsoft.Json.Linq;
using Xunit;

/// <summary>LocalStore as FileAssociationViewModel uses it.</summary>
public class LocalStoreTests
{
    /// <summary>
    /// The test expects this to be the file the store writes, and expects edits made to it to show
    /// up on the next read.
    /// </summary>
    private static readonly string StoreFile = Path.Combine(
        Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "CommonControls", "LocalStore.json");

    [Fact]
    public void GetOrCreateStoresTheSettingAndReadsItBackFromTheFile()
    {
        var key = "Setting-" + Guid.NewGuid().ToString("N");
        Assert.True(LocalStore.Instance.GetOrCreate(key, () => new AppSettingInfo(), p => p.IsAssociated = true).IsAssociated);

        var json = JObject.Parse(File.ReadAllText(StoreFile));
        Assert.True((bool)json[key]["Value"]["IsAssociated"]);
        // The flag is changed only in the file, so read.IsRecommended can be true only if
        // GetOrCreate loads the entry from disk.
        json[key]["Value"]["IsRecommended"] = true;
        File.WriteAllText(StoreFile, json.ToString());

        var read = LocalStore.Instance.GetOrCreate<AppSettingInfo>(key, () => throw new InvalidOperationException("created again"), _ => { });
        Assert.True(read.IsAssociated && read.IsRecommended);
    }

    [Fact]
    public void AnEntryWhoseExpiryHasPassedIsCreatedAnew()
    {
        var key = "Setting-" + Guid.NewGuid().ToString("N");
        // A negative lifetime of -1 second gives an expiry that has already passed.
        LocalStore.Instance.Set(key, new AppSettingInfo { IsRecommended = true }, TimeSpan.FromSeconds(-1));

        Assert.False(LocalStore.Instance.GetOrCreate(key, () => new AppSettingInfo(), _ => { }).IsRecommended);
        // The first call stored the new value, so this call finds it and never runs the throwing
        // factory.
        Assert.False(LocalStore.Instance.GetOrCreate<AppSettingInfo>(key, () => throw new InvalidOperationException("created again"), _ => { }).IsRecommended);
    }

    [Fact]
    public void AStringThatLooksLikeADateComesBackUnchanged()
    {
        var key = "Text-" + Guid.NewGuid().ToString("N");
        const string text = "2024-01-02T03:04:05Z";
        LocalStore.Instance.Set(key, text, TimeSpan.FromDays(1));

        // Reading twice checks that the text stays a string and is not turned into a date on
        // either load.
        Assert.Equal(text, LocalStore.Instance.GetOrCreate<string>(key, () => throw new InvalidOperationException("created again"), _ => { }));
        Assert.Equal(text, LocalStore.Instance.GetOrCreate<string>(key, () => throw new InvalidOperationException("created again"), _ => { }));
    }
}
