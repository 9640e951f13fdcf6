namespace BRAVANIA.Plugin.SDK;

/// <summary>硬件设置面板页面节 <see cref="IHardwareSettingViewProvider.Category"/> 的分类常量（v3.3 统一设置布局）。保留现有硬件类别。</summary>
public static class HardwareSettingCategories
{
    /// <summary>运动 —— 运动卡、I/O 监控、轴参数。</summary>
    public const string Motion = "Motion";

    /// <summary>采集 —— 数据采集。</summary>
    public const string Communication = "Communication";

    /// <summary>外置 —— 相机、外设单元。</summary>
    public const string Camera = "Camera";

    /// <summary>外设单元 —— 按主机贡献真空计、质量流量计、阀等硬件设备。</summary>
    public const string Peripheral = "Peripheral";

    /// <summary>机台 —— 按主机贡献的设备配置（光学为设备 + 台面；EQC 为 IO + 运动 + 采集）。</summary>
    public const string Equipment = "Equipment";
}
