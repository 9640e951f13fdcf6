/*
 * Writes plugin-enablement flags so that only the machine plugin whose type id matches the
 * selected machine type is enabled. ScanMachinePluginIds derives ids from DLL file names.
 * ApplyMutualExclusion sets each given machine id to true or false and leaves other plugins'
 * entries untouched. ApplyAndPersist chains scan, read, exclusion and write against the
 * Plugins.json beside a machine config file. ApplyToConfigService does the same through a loaded
 * config service's Bind and Update.
 */
using System.Text.Json;
using BRAVANIA.Core.Config;
using BRAVANIA.Core.Config.Options;

namespace BRAVANIA.Plugin.SDK.Plugins;

/// <summary>
/// 机型插件互斥：同一时刻只允许一个 Plugin.Machine.*。
/// </summary>
public static class MachinePluginEnablementHelper
{
    public const string MachinePluginPrefix = "Plugin.Machine.";

    /// <summary>
    /// A null naming policy keeps the C# property names as they are in the JSON.
    /// </summary>
    private static readonly JsonSerializerOptions JsonOptions = new()
    {
        WriteIndented = true,
        PropertyNamingPolicy = null
    };

    public static IReadOnlyList<string> ScanMachinePluginIds(string pluginsDirectory)
    {
        if (string.IsNullOrWhiteSpace(pluginsDirectory) || !Directory.Exists(pluginsDirectory))
            return Array.Empty<string>();

        var ids = new List<string>();
        // Subfolders are searched too, and each file name without its extension becomes the plugin
        // id.
        var files = Directory.GetFiles(pluginsDirectory, "Plugin.Machine.*.dll", SearchOption.AllDirectories);
        foreach (var file in files)
        {
            var pluginId = Path.GetFileNameWithoutExtension(file);
            if (string.IsNullOrWhiteSpace(pluginId)) continue;
            // Duplicates are compared ignoring case, and the first one seen is kept. The same DLL
            // in two subfolders yields one id.
            if (!ids.Any(id => string.Equals(id, pluginId, StringComparison.OrdinalIgnoreCase)))
                ids.Add(pluginId);
        }
        return ids;
    }

    public static void ApplyMutualExclusion(
        PluginEnablementOptions options,
        IEnumerable<string> machinePluginIds,
        string? selectedMachineTypeId)
    {
        ArgumentNullException.ThrowIfNull(options);

        // A missing dictionary is created first so the indexer assignments below cannot hit null.
        options.EnabledById ??= new Dictionary<string, bool>();

        foreach (var pluginId in machinePluginIds ?? Array.Empty<string>())
        {
            if (string.IsNullOrWhiteSpace(pluginId)) continue;
            if (!pluginId.StartsWith(MachinePluginPrefix, StringComparison.OrdinalIgnoreCase)) continue;
            // With ids Plugin.Machine.A and Plugin.Machine.B and selection "a", A becomes true and
            // B false. A blank selection sets every machine id false.
            var enabled = !string.IsNullOrWhiteSpace(selectedMachineTypeId)
                          && IsSelectedMachinePlugin(pluginId, selectedMachineTypeId);
            options.EnabledById[pluginId] = enabled;
        }
    }

    /// <summary>
    /// 扫描 plugins 目录并直接改写机型目录下的 Plugins.json（无需启动插件宿主）。
    /// </summary>
    public static void ApplyAndPersist(
        string machineConfigFile,
        string pluginsDirectory,
        string? selectedMachineTypeId)
    {
        // Unlike ApplyMutualExclusion, a blank selection here returns early and the file is not
        // touched.
        if (string.IsNullOrWhiteSpace(machineConfigFile) || string.IsNullOrWhiteSpace(selectedMachineTypeId))
            return;

        var machineIds = ScanMachinePluginIds(pluginsDirectory);
        // If no machine DLLs are found, Plugins.json is neither read nor written.
        if (machineIds.Count == 0) return;

        var options = ReadOrCreate(machineConfigFile);
        ApplyMutualExclusion(options, machineIds, selectedMachineTypeId);
        Write(machineConfigFile, options);
    }

    /// <summary>
    /// 已加载到配置服务时，更新 PluginEnablementOptions（与运行时态一致）。
    /// </summary>
    public static void ApplyToConfigService(
        IMachineConfigService machineConfig,
        IEnumerable<string> machinePluginIds,
        string? selectedMachineTypeId)
    {
        ArgumentNullException.ThrowIfNull(machineConfig);

        var options = machineConfig.Bind<PluginEnablementOptions>() ?? new PluginEnablementOptions();
        ApplyMutualExclusion(options, machinePluginIds, selectedMachineTypeId);
        machineConfig.Update(options);
    }

    /// <summary>
    /// Plugin.Machine.MPDx003SE60L -> MPDx003SE60L
    /// </summary>
    public static string? TryGetMachineTypeId(string pluginId)
    {
        if (string.IsNullOrWhiteSpace(pluginId) ||
            !pluginId.StartsWith(MachinePluginPrefix, StringComparison.OrdinalIgnoreCase))
            return null;

        // "Plugin.Machine." alone leaves an empty suffix, so null is returned.
        var id = pluginId[MachinePluginPrefix.Length..];
        return string.IsNullOrWhiteSpace(id) ? null : id;
    }

    private static bool IsSelectedMachinePlugin(string pluginId, string selectedMachineTypeId)
    {
        var machineTypeId = TryGetMachineTypeId(pluginId);
        return machineTypeId is not null &&
               string.Equals(machineTypeId, selectedMachineTypeId, StringComparison.OrdinalIgnoreCase);
    }

    /// <summary>
    /// A missing Plugins.json yields empty options, and Write later creates the file.
    /// </summary>
    private static PluginEnablementOptions ReadOrCreate(string machineConfigFile)
    {
        var modulePath = ResolvePluginsModuleFile(machineConfigFile);
        if (!File.Exists(modulePath))
            return new PluginEnablementOptions();

        // An unreadable or malformed file raises an error and is not rewritten, so its entries
        // are kept.
        try
        {
            return JsonSerializer.Deserialize<PluginEnablementOptions>(File.ReadAllText(modulePath), JsonOptions)
                   ?? new PluginEnablementOptions();
        }
        catch (Exception ex)
        {
            throw new InvalidOperationException($"无法读取插件启用配置 '{modulePath}'，未改写。", ex);
        }
    }

    private static void Write(string machineConfigFile, PluginEnablementOptions options)
    {
        var modulePath = ResolvePluginsModuleFile(machineConfigFile);
        var directory = Path.GetDirectoryName(modulePath);
        // The folder is created first so the write does not fail when it is missing.
        if (!string.IsNullOrWhiteSpace(directory))
            Directory.CreateDirectory(directory);
        options.EnabledById ??= new Dictionary<string, bool>();
        var json = JsonSerializer.Serialize(options, JsonOptions);
        File.WriteAllText(modulePath, json);
    }

    /// <summary>
    /// Plugins.json sits in the same directory as the machine config file. Only a null directory
    /// throws.
    /// </summary>
    private static string ResolvePluginsModuleFile(string machineConfigFile)
        => Path.Combine(Path.GetDirectoryName(machineConfigFile) ?? throw new ArgumentException("机型配置路径无效。", nameof(machineConfigFile)), "Plugins.json");
}
