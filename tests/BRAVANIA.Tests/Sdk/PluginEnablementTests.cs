/*
 * Covers the helper that turns plugin DLLs on disk into machine plugin ids and enables only the
 * selected machine. The helper then writes the result either to a Plugins.json beside the machine
 * config or into a config service. Each test works in its own temporary directory, which Dispose
 * deletes. Plugins() fills that directory with two copies of one machine plugin that differ in
 * case, a second machine plugin in a subfolder and a non-machine plugin.
 */
using System.Text.Json;
using BRAVANIA.Core.Config;
using BRAVANIA.Core.Config.Options;
using BRAVANIA.Plugin.SDK.Plugins;

namespace BRAVANIA.Tests.Sdk;

public sealed class PluginEnablementTests : IDisposable
{
    /// <summary>
    /// Created per test instance, so no two tests share files.
    /// </summary>
    private readonly string _root = Directory.CreateTempSubdirectory("bravania-").FullName;

    public void Dispose() => Directory.Delete(_root, recursive: true);

    private string Plugins()
    {
        var plugins = Path.Combine(_root, "plugins");
        // A1 appears twice with different casing, once in a subfolder, to test de-duplication, and
        // the Vision entry is not a machine plugin; empty contents are enough for the scan.
        foreach (var file in new[] { "Plugin.Machine.A1.dll", "sub/plugin.machine.a1.dll", "sub/Plugin.Machine.B2.dll", "Plugin.Vision.Camera.dll" })
        {
            Directory.CreateDirectory(Path.GetDirectoryName(Path.Combine(plugins, file))!);
            File.WriteAllText(Path.Combine(plugins, file), "");
        }
        return plugins;
    }

    private sealed class FakeConfigService(PluginEnablementOptions? stored) : IMachineConfigService
    {
        public object? Updated;
        /// <summary>
        /// Returns the stored options, or null to stand for an absent config section.
        /// </summary>
        public T? Bind<T>() where T : class => stored as T;
        /// <summary>
        /// Keeps the object passed to Update, so a test can check which instance was saved.
        /// </summary>
        public void Update<T>(T options) where T : class => Updated = options;
    }

    [Fact]
    public void Scan_FindsMachinePluginsRecursivelyOnce_AndMissingDirectoryIsEmpty()
    {
        var ids = MachinePluginEnablementHelper.ScanMachinePluginIds(Plugins());
        // Four files yield two ids: the two A1 files collapse into one and the Vision camera is
        // left out.
        Assert.Equal(2, ids.Count);
        Assert.Contains("Plugin.Machine.B2", ids);
        Assert.Single(ids, id => id.Equals("Plugin.Machine.A1", StringComparison.OrdinalIgnoreCase));
        // A directory that does not exist yields an empty result instead of an exception.
        Assert.Empty(MachinePluginEnablementHelper.ScanMachinePluginIds(Path.Combine(_root, "none")));
    }

    [Fact]
    public void MutualExclusion_EnablesOnlyTheSelectedMachine_LeavingOtherPluginsAlone()
    {
        var options = new PluginEnablementOptions { EnabledById = new() { ["Plugin.Vision.Camera"] = false } };
        // "b2" selects "Plugin.Machine.B2" regardless of case and without its prefix;
        // "Plugin.Flow" gets no entry, and the existing camera entry is kept.
        MachinePluginEnablementHelper.ApplyMutualExclusion(options, ["Plugin.Machine.A1", "Plugin.Machine.B2", "Plugin.Flow"], "b2");
        Assert.Equal(new Dictionary<string, bool>
        {
            ["Plugin.Vision.Camera"] = false, ["Plugin.Machine.A1"] = false, ["Plugin.Machine.B2"] = true,
        }, options.EnabledById);

        // A blank selection disables every listed machine plugin.
        MachinePluginEnablementHelper.ApplyMutualExclusion(options, ["Plugin.Machine.B2"], " ");
        Assert.False(options.EnabledById["Plugin.Machine.B2"]);
        Assert.Equal("MPDx003SE60L", MachinePluginEnablementHelper.TryGetMachineTypeId("Plugin.Machine.MPDx003SE60L"));
        // An id with nothing after the prefix yields no machine type.
        Assert.Null(MachinePluginEnablementHelper.TryGetMachineTypeId("Plugin.Machine."));
    }

    [Fact]
    public void ApplyAndPersist_RewritesPluginsJsonBesideMachineConfig_KeepingAMalformedOne()
    {
        var machineConfig = Path.Combine(_root, "machine", "Machine.json");
        var pluginsJson = Path.Combine(_root, "machine", "Plugins.json");
        var plugins = Plugins();

        // With no selection nothing is written, so no Plugins.json is created.
        MachinePluginEnablementHelper.ApplyAndPersist(machineConfig, plugins, null);
        Assert.False(File.Exists(pluginsJson));

        MachinePluginEnablementHelper.ApplyAndPersist(machineConfig, plugins, "A1");
        var written = JsonSerializer.Deserialize<PluginEnablementOptions>(File.ReadAllText(pluginsJson))!;
        Assert.True(written.EnabledById!["Plugin.Machine.A1"]);
        Assert.False(written.EnabledById["Plugin.Machine.B2"]);

        File.WriteAllText(pluginsJson, "{ not json");
        // When the existing Plugins.json cannot be parsed, ApplyAndPersist throws and leaves the
        // file as it was.
        Assert.Throws<InvalidOperationException>(() => MachinePluginEnablementHelper.ApplyAndPersist(machineConfig, plugins, "B2"));
        Assert.Equal("{ not json", File.ReadAllText(pluginsJson));
    }

    [Fact]
    public void ApplyToConfigService_UpdatesBoundOptions_OrFreshOnesWhenSectionIsAbsent()
    {
        var absent = new FakeConfigService(null);
        // With no stored section, a new options object is filled and passed to Update.
        MachinePluginEnablementHelper.ApplyToConfigService(absent, ["Plugin.Machine.A1"], "A1");
        Assert.True(((PluginEnablementOptions)absent.Updated!).EnabledById!["Plugin.Machine.A1"]);

        var stored = new PluginEnablementOptions();
        var present = new FakeConfigService(stored);
        MachinePluginEnablementHelper.ApplyToConfigService(present, ["Plugin.Machine.A1"], "B2");
        // When options are bound, that same instance is changed and saved.
        Assert.Same(stored, present.Updated);
        Assert.False(stored.EnabledById!["Plugin.Machine.A1"]);
    }
}
