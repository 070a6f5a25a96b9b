/*
 * Tests Common's helpers: property copying, version comparison, a dictionary lookup over several
 * keys, an async reset event, countdown and simulated-progress timers, killing processes by name,
 * and per-object attached values. It also covers plugin loading by reflection and into a separate
 * domain, embedded resources, registry access and preview-handler registration. Greeter, declared
 * here, is the plugin the loaders find, and PluginPath points them at this test assembly. Recorder
 * and ReportInto collect reports as they arrive, so each test can assert the exact sequence.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using Common.Extensions;
using Common.Structures;
using Common.Utils;
using Microsoft.Win32;
using Xunit;

/// <summary>
/// The contract the plugin loaders are asked for; Greeter implements it here.
/// </summary>
public interface IGreeter
{
    string Greet();
}

/// <summary>The plug-in type that the loaders find in this assembly.</summary>
public class Greeter : MarshalByRefObject, IGreeter
{
    /// <summary>
    /// Set only through Initialize, so the second part of Greet's answer shows whether a loader
    /// called it.
    /// </summary>
    private bool _initialized;

    public void Initialize() => this._initialized = true;

    /// <summary>
    /// The domain's friendly name shows where the instance lives, which lets the isolated-plugin
    /// test check that it left the test's domain.
    /// </summary>
    public string Greet() => $"{AppDomain.CurrentDomain.FriendlyName}:{this._initialized}";
}

public class CommonTests
{
    /// <summary>
    /// The test assembly's own file, so every loader test loads the assembly that holds Greeter.
    /// </summary>
    private static readonly string PluginPath = typeof(Greeter).Assembly.Location;

    /// <summary>Records every report at once, unlike Progress, which posts them.</summary>
    private sealed class Recorder<T> : IProgress<T>
    {
        public readonly List<T> Values = [];

        public void Report(T value)
        {
            // Locked since a report may come from a thread other than the test's.
            lock (this.Values) this.Values.Add(value);
        }
    }

    /// <summary>
    /// Adapts a list to the Func&lt;int, Task&gt; that SimulationProgressAsync takes; the returned
    /// task is already complete, so each report is recorded before the call returns.
    /// </summary>
    private static Func<int, Task> ReportInto(List<int> reported) => p =>
    {
        lock (reported) reported.Add(p);
        return Task.CompletedTask;
    };

    /// <summary>
    /// Source and Target share Id and Name with the same types, but Size is long here and int
    /// there; the CopyFrom test relies on that difference.
    /// </summary>
    private class Source
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public long Size { get; set; }
    }

    private class Target
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public int Size { get; set; }
    }

    [Fact]
    public void CopyFromTakesSameNamedPropertiesOfTheSameType()
    {
        var receiver = new Source { Size = 7 };
        // Trace: Id 3 and Name a come over, but Size keeps 7 because int and long differ; a null
        // source throws ArgumentNullException.
        receiver.CopyFrom(new Target { Id = 3, Name = "a", Size = 9 });

        Assert.Equal((3, "a", 7L), (receiver.Id, receiver.Name, receiver.Size));
        Assert.Throws<ArgumentNullException>(() => receiver.CopyFrom<Source, Target>(null));
    }

    [Theory]
    [InlineData("1.2.3", "1.2.10", true)]
    [InlineData("1.2.3", "1.2.3.0", false)]
    [InlineData("2.0", "1.9.9", false)]
    [InlineData("1.0.3-beta", "1.0.1", true)]
    [InlineData("", "1.0", false)]
    public void IsNeedUpdateComparesFourNumericParts(string version, string newVersion, bool expected)
    {
        Assert.Equal(expected, version.IsNeedUpdate(newVersion));
    }

    [Fact]
    public void TryGetValueReturnsTheFirstKeyWithAValue()
    {
        // a maps to null and is passed over like a missing key, so x, a, b, c yields B; when no
        // key has a value the result is null.
        var dic = new Dictionary<string, string> { ["a"] = null, ["b"] = "B", ["c"] = "C" };

        Assert.Equal("B", dic.TryGetValue("x", "a", "b", "c"));
        Assert.Null(dic.TryGetValue("x", "a"));
    }

    [Fact]
    public async Task ResetEventWaitsUntilSetAndCancels()
    {
        var gate = new AsyncManualResetEvent(false);
        var waiting = gate.WaitAsync();
        Assert.False(waiting.IsCompleted);

        gate.Set();
        await waiting;
        Assert.True(gate.IsSet);

        gate.Reset();
        Assert.False(gate.IsSet);
        // The token fires after 50 ms: only that wait throws, while the other waiter on the same
        // reset event stays pending until the next Set.
        using var cts = new CancellationTokenSource(50);
        var other = gate.WaitAsync();
        await Assert.ThrowsAnyAsync<OperationCanceledException>(() => gate.WaitAsync(cts.Token));
        Assert.False(other.IsCompleted);

        gate.Set();
        await other;
        Assert.True(gate.IsSet);
    }

    [Fact]
    public async Task CountdownReportsEachTickDownToZero()
    {
        var progress = new Recorder<TimeSpan>();
        // 100 ms in 25 ms steps gives five reports, 100, 75, 50, 25 and 0, start and end included.
        await CouponUtil.CountdownAsync(TimeSpan.FromMilliseconds(100), progress, interval: 25);

        Assert.Equal(new[] { 100, 75, 50, 25, 0 }, progress.Values.ConvertAll(p => (int)p.TotalMilliseconds));
    }

    [Fact]
    public async Task CountdownWithRepeatRunsUntilCancelledWithoutAFinalReport()
    {
        var progress = new Recorder<TimeSpan>();
        using var cts = new CancellationTokenSource(300);
        // With isRepeat, the 50 ms countdown restarts until the 300 ms token fires; more than four
        // ticks shows it went round again, and no zero report is expected.
        await CouponUtil.CountdownAsync(TimeSpan.FromMilliseconds(50), progress, cts.Token, 25, isRepeat: true);

        Assert.True(progress.Values.Count > 4);
        Assert.DoesNotContain(TimeSpan.Zero, progress.Values);
    }

    [Fact]
    public async Task CountdownToEndTimeEndsWithZeroAndCompletes()
    {
        var progress = new Recorder<TimeSpan>();
        var completed = 0;
        // 330 ms away in 100 ms steps: timing slack allows 3 to 5 reports (330 / 100 + 2), the
        // last one zero, and completed runs once.
        await CouponUtil.CountdownToEndTimeAsync(DateTime.Now.AddMilliseconds(330), progress, interval: 100, completed: () => completed++);

        Assert.Equal(TimeSpan.Zero, progress.Values[progress.Values.Count - 1]);
        Assert.InRange(progress.Values.Count, 3, 330 / 100 + 2);
        Assert.Equal(1, completed);
    }

    [Fact]
    public async Task SimulatedProgressClimbsThenEndsAtHundred()
    {
        var reported = new List<int>();
        var report = ReportInto(reported);
        using var cts = new CancellationTokenSource();
        // The process callback takes 700 ms, long enough for progress to climb from 2; the extra
        // delay gives any pending reports time to land before the list is checked.
        await ProcessUtil.SimulationProgressAsync(report, ct => Task.Delay(700, ct), cts);
        await Task.Delay(700);

        Assert.Equal(2, reported[0]);
        Assert.Equal(100, reported[reported.Count - 1]);
        Assert.True(reported.Count > 2);
    }

    [Fact]
    public async Task SimulatedProgressWithoutProcessSkipsTheClimbAndPassesOnAFailure()
    {
        var reported = new List<int>();
        var report = ReportInto(reported);
        using var cts = new CancellationTokenSource();
        // With no process callback only the final 100 is reported; a throwing callback passes its
        // IOException on, and 100 is never reported.
        await ProcessUtil.SimulationProgressAsync(report, null, cts);
        Assert.Equal(new[] { 100 }, reported);

        reported.Clear();
        await Assert.ThrowsAsync<IOException>(() => ProcessUtil.SimulationProgressAsync(report, _ => throw new IOException(), cts));
        Assert.DoesNotContain(100, reported);
    }

    [Fact]
    public void SafeKillEndsTheNamedProcesses()
    {
        // A copy of sleep under a random name gives a process that only this test owns, so killing
        // by that name can reach nothing else.
        var name = "kill_me_" + Guid.NewGuid().ToString("N").Substring(0, 6);
        var exe = Path.Combine(Path.GetTempPath(), name);
        File.Copy("/bin/sleep", exe, true);
        using var process = Process.Start(exe, "30");
        // Gives the process time to start before it is looked up by name.
        Thread.Sleep(300);

        ProcessUtil.SafeKillProgressByName(name);

        // True within 2 s only if the kill ended the process, since sleep alone would run for 30
        // s.
        Assert.True(process.WaitForExit(2000));
        File.Delete(exe);
    }

    [Fact]
    public void AttachedPropertyKeepsValuesPerTarget()
    {
        // Values are kept per target: setting twice on first leaves 2, the unset second reads the
        // default 0 and TryGet false, a null target reads as absent, and setting on null throws.
        object first = new(), second = new();
        AttachedProperty<string, int>.Set(first, "size", 1);
        AttachedProperty<string, int>.Set(first, "size", 2);

        Assert.Equal(2, AttachedProperty<string, int>.Get(first, "size"));
        Assert.Equal(0, AttachedProperty<string, int>.Get(second, "size"));
        Assert.False(AttachedProperty<string, int>.TryGet(second, "size", out _));
        Assert.False(AttachedProperty<string, int>.TryGet(null, "size", out _));
        Assert.Throws<ArgumentNullException>(() => AttachedProperty<string, int>.Set(null, "size", 1));
    }

    [Fact]
    public void LoadAssemblyPicksTheSelectedImplementation()
    {
        // The selector picks by type name; a selector that rejects everything, or an interface
        // with no implementing type found, throws InvalidOperationException, and a missing file
        // throws FileNotFoundException.
        Assert.Equal(typeof(Greeter), AssemblyUtil.LoadAssembly<IGreeter>(PluginPath, t => t.Name == "Greeter").GetType());

        Assert.Throws<InvalidOperationException>(() => AssemblyUtil.LoadAssembly<IGreeter>(PluginPath, _ => false));
        Assert.Throws<InvalidOperationException>(() => AssemblyUtil.LoadAssembly<IDisposable>(PluginPath, _ => true));
        Assert.Throws<FileNotFoundException>(() => AssemblyUtil.LoadAssembly<IGreeter>(PluginPath + ".missing", _ => true));
    }

    [Fact]
    public void CreateInstanceFindsThePluginByNameOrByType()
    {
        // Found by name, or by type when the name is null; an unknown name or a type that is not
        // an IGreeter throws, while an interface with no implementation gives null.
        Assert.IsType<Greeter>(AssemblyManager.Instance.CreateInstance<IGreeter>(PluginPath, "Greeter"));
        Assert.IsType<Greeter>(AssemblyManager.Instance.CreateInstance<IGreeter>(PluginPath, null));

        Assert.Throws<InvalidOperationException>(() => AssemblyManager.Instance.CreateInstance<IGreeter>(PluginPath, "Nothing"));
        Assert.Throws<InvalidOperationException>(() => AssemblyManager.Instance.CreateInstance<IGreeter>(PluginPath, "CommonTests"));
        Assert.Null(AssemblyManager.Instance.CreateInstance<IAsyncResult>(PluginPath, null));
    }

    [Fact]
    public void IsolatedPluginRunsInitializedInItsOwnDomain()
    {
        // The plugin is expected to run in a domain whose name starts with PluginDomain_ and to
        // have had Initialize called, which Greet reports as True.
        var plugin = AssemblyManager.Instance.LoadIsolatedPlugin<IGreeter>(PluginPath, "Greeter");

        Assert.Matches("^PluginDomain_.*:True$", plugin.Greet());
        Assert.ThrowsAny<InvalidOperationException>(() => AssemblyManager.Instance.LoadIsolatedPlugin<IGreeter>(PluginPath, "Nothing"));
    }

    [Fact]
    public async Task GetFileJsonReadsAnEmbeddedResource()
    {
        // A resource name that is not present gives null rather than an exception.
        Assert.Contains("\"sample\"", await EmbeddedUtil.GetFileJson("Tests", "Tests.data.sample.json"));
        Assert.Null(await EmbeddedUtil.GetFileJson("Tests", "Tests.data.none.json"));
    }

    [Fact]
    public void RegistryUtilWritesReadsAndDeletes()
    {
        // A GUID-named key under the current user keeps runs apart; the test deletes it at the
        // end.
        var path = @"Software\CommonTests\" + Guid.NewGuid().ToString("N");
        RegistryUtil.SetValue(Registry.CurrentUser, path, "Count", 5);

        Assert.True(RegistryUtil.IsSubKeyExist(Registry.CurrentUser, path));
        Assert.Equal(5, RegistryUtil.GetValue<int>(Registry.CurrentUser, path, "Count"));
        // A missing value, or one that is not a number, falls back to the default -1 given;
        // GetValue<int> without a default reads 0 once the value is deleted.
        Assert.Equal(-1, RegistryUtil.GetValue(Registry.CurrentUser, path, "Other", -1));

        RegistryUtil.SetValue(Registry.CurrentUser, path, "Text", "not a number");
        Assert.Equal(-1, RegistryUtil.GetValue(Registry.CurrentUser, path, "Text", -1));

        RegistryUtil.DeleteValue(Registry.CurrentUser, path, "Count");
        Assert.Equal(0, RegistryUtil.GetValue<int>(Registry.CurrentUser, path, "Count"));

        RegistryUtil.DeleteSubKey(Registry.CurrentUser, path);
        Assert.False(RegistryUtil.IsSubKeyExist(Registry.CurrentUser, path));
    }

    [Fact]
    public void PreviewHandlerIsRegisteredForEachFormatAndUninstalled()
    {
        // The key under each extension that the test reads the handler's class id from;
        // ModifyRegistry is expected to write the same id for all five extensions.
        const string ShellEx = @"\shellex\{8895b1c6-b41f-4c1c-a562-0d564250836f}";
        PreviewUtil.ModifyRegistry();
        foreach (var ext in new[] { ".zip", ".7z", ".rar", ".gz", ".tar" })
        {
            Assert.Equal("{3A18E7A4-2A1E-4D6C-A1B4-8F1E07F0B6C3}", RegistryUtil.GetValue<string>(Registry.ClassesRoot, ext + ShellEx, ""));
        }

        PreviewUtil.UninstallPreviewHandler();
        // Reads as the "" fallback after uninstalling, whether the key or only its value is gone.
        Assert.Equal("", RegistryUtil.GetValue<string>(Registry.ClassesRoot, ".zip" + ShellEx, ""));
    }
}
