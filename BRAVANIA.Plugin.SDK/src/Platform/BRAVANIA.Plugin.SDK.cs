namespace BRAVANIA.Plugin.SDK;

/// <summary>
/// 平台可绑定选项（见 <see cref="IPlatformBindingCatalog"/>）。
/// </summary>
public sealed class PlatformBindingOption
{
}
