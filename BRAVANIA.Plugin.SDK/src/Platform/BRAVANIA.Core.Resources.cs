/*
 * Defines device resource kinds and a Kind:Guid reference that formats, and parses back only, its
 * canonical text.
 */
namespace BRAVANIA.Core.Resources;

/// <summary>
/// 设备资源类型。
/// </summary>
public enum ResourceKind
{
    DigitalInput,
    DigitalOutput,
    AnalogInput,
    AnalogOutput,
    Axis,
    TcpEndpoint,
}

/// <summary>
/// 设备资源引用，规范文本形态为 <c>Kind:Guid</c>（如 <c>Axis:6f9619ff-8b86-d011-b42d-00c04fc964ff</c>）。
/// </summary>
public readonly record struct ResourceRef(ResourceKind Kind, Guid Id)
{
    /// <summary>未指向任何资源（Id 为空）。</summary>
    public bool IsEmpty => Id == Guid.Empty;

    public override string ToString() => $"{Kind}:{Id:D}";

    /// <summary>只接受 <see cref="ToString"/> 的规范文本，其它文本返回 false。</summary>
    public static bool TryParse(string? text, out ResourceRef value)
    {
        value = default;
        var separator = text?.IndexOf(':') ?? -1;
        // The round-trip check rejects text that parses but is not canonical. "4:…" parses 4 as
        // Axis but formats back as "Axis:…", and upper-case or braced GUIDs also format back
        // differently, so both return false.
        if (separator < 0
            || !Enum.TryParse(text![..separator], out ResourceKind kind)
            || !Guid.TryParse(text[(separator + 1)..], out var id)
            || new ResourceRef(kind, id).ToString() != text)
        {
            return false;
        }

        value = new ResourceRef(kind, id);
        return true;
    }
}
