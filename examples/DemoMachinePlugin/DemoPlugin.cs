using BRAVANIA.Core.Abstractions;
using BRAVANIA.Plugin.SDK;

namespace DemoMachinePlugin;

/// <summary>
/// 演示插件入口：ConfigureContainer 由 AutoRegistrationGenerator 生成，注册 [AutoRegister] 的 <see cref="DemoMachine"/>。
/// </summary>
public sealed partial class DemoPlugin : PluginEntryBase
{
    public override PluginMetadata Metadata { get; } = new();
}
