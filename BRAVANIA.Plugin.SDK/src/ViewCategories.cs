namespace BRAVANIA.Plugin.SDK
{
    /// <summary>
    /// 插件视图分类键常量
    /// 用于 WPF 视图分类和硬件配置树节点分组
    /// 侧边栏按钮显示时通过本地化系统翻译为当前语言的显示名称
    /// </summary>
    public static class ViewCategories
    {
        /// <summary>
        /// 运动控制 - 轴初始化、多轴运动、回零、手动操作、速度参数
        /// </summary>
        public const string Motion = "ViewCategory.Motion";

        /// <summary>
        /// IO监控 - 数字/模拟量输入输出状态查看与强制控制
        /// </summary>
        public const string IO = "ViewCategory.IO";

        /// <summary>
        /// 数据管理 - 参数配方设置、校准、轴参数配置
        /// </summary>
        public const string Data = "ViewCategory.Data";

        /// <summary>
        /// 流程控制 - PLC流程编辑与监控、状态查看
        /// </summary>
        public const string Flow = "ViewCategory.Flow";

        /// <summary>
        /// 系统设置 - 系统参数、用户管理、系统诊断
        /// </summary>
        public const string System = "ViewCategory.System";

        /// <summary>
        /// 其他自动化控制 - 高级自动化功能（追踪、场景等）
        /// </summary>
        public const string Automation = "ViewCategory.Automation";

        /// <summary>
        /// 通用/其他 - 未分类的杂项功能
        /// </summary>
        public const string General = "ViewCategory.General";

        /// <summary>
        /// 工艺手册 - 绑定 ProcessManual 的工艺手册编排功能
        /// </summary>
        public const string ProcessManual = "ViewCategory.ProcessManual";

        /// <summary>
        /// 分类键到本地化显示名称的默认映射（中文语言环境下的默认值）
        /// 实际显示时通过 LocalizationSystem.Translate 转换为当前语言
        /// </summary>
        public static string ResolveDisplayName(string category)
        {
            // Null, empty or whitespace keys yield an empty string instead of echoing the input.
            if (string.IsNullOrWhiteSpace(category))
                return string.Empty;

            // Any key without a case, including ProcessManual, is returned unchanged as the
            // display text.
            return category switch
            {
                Motion => "运动控制",
                IO => "IO监控",
                Data => "数据管理",
                Flow => "流程控制",
                System => "系统设置",
                Automation => "自动化控制",
                General => "通用",
                _ => category
            };
        }

        /// <summary>
        /// Same texts as ResolveDisplayName. Change both together or the two will disagree.
        /// </summary>
        public static class Defaults
        {
            public const string Motion = "运动控制";
            public const string IO = "IO监控";
            public const string Data = "数据管理";
            public const string Flow = "流程控制";
            public const string System = "系统设置";
            public const string Automation = "自动化控制";
            public const string General = "通用";
        }
    }
}
