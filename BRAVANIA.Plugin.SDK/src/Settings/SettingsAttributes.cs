using BRAVANIA.Equipment.Operation;

namespace BRAVANIA.Plugin.SDK.Settings;

/// <summary>
/// 설정 페이지 클래스에 이름 리소스 키, 정렬 순서, 전역 메뉴 상태를 선언한다.
/// </summary>
[AttributeUsage(AttributeTargets.Class)]
public sealed class SettingsPageAttribute(string nameKey) : Attribute
{
    public string NameKey { get; } = nameKey;
    public string Icon { get; init; } = "Settings";
    public int Order { get; init; } = 100;
    public bool Localize { get; init; } = true;
    public string? SectionId { get; init; }
    /// <summary>
    /// Defaults to Operator unless a page raises it.
    /// </summary>
    public OperationMode MinOperationMode { get; init; } = OperationMode.Operator;
}

/// <summary>
/// 설정 속성이 선택지형 편집기를 사용하도록 고정된 값 목록을 선언한다.
/// </summary>
[AttributeUsage(AttributeTargets.Property)]
public sealed class SettingsOptionsAttribute(params string[] values) : Attribute
{
    /// <summary>
    /// Blank or whitespace entries are dropped and duplicates removed by exact ordinal match,
    /// keeping first-seen order; passing no values yields an empty list.
    /// </summary>
    public IReadOnlyList<string> Values { get; } = [.. values.Where(value => !string.IsNullOrWhiteSpace(value)).Distinct(StringComparer.Ordinal)];
}
