using BRAVANIA.Core.Config.Options;
using BRAVANIA.Core.Enums;

namespace BRAVANIA.Plugin.SDK.Hardware;

/// <summary>
/// A plugin's pluggable machine hardware definition.
///
/// <para>One hardware definition determines IO, axes, and TCP devices of a machine, identified
/// by <see cref="MachineId"/>. A new machine only requires implementing this type; the
/// definition then produces its motion configuration and its default configuration rows.</para>
/// </summary>
/// <remarks>
/// Defaults describe a simulated card with no declared channels, axes or devices, so a
/// definition only needs to declare what its machine actually carries.
/// </remarks>
public abstract class MachineHardwareDefinition
{
    /// <summary>Machine model identifier, e.g. <c>"M851"</c>.</summary>
    public abstract string MachineId { get; }

    /// <summary>Card vendor type, e.g. <c>"Simulate"</c>, <c>"RTEX"</c>.</summary>
    public virtual string CardType => "Simulate";

    /// <summary>Card name, e.g. <c>"RtexCard0"</c>.</summary>
    public virtual string CardName => $"{MachineId}Card0";

    /// <summary>Card ID (one configuration selects one board).</summary>
    public virtual int CardId => 0;

    /// <summary>Positive software limit in mm.</summary>
    public virtual double SoftLimitPositiveMm => 30000d;

    /// <summary>Negative software limit in mm.</summary>
    public virtual double SoftLimitNegativeMm => -30000d;

    /// <summary>Digital-input channels.</summary>
    public virtual IReadOnlyList<DiDef> Di => Array.Empty<DiDef>();

    /// <summary>Digital-output channels.</summary>
    public virtual IReadOnlyList<DoDef> Do => Array.Empty<DoDef>();

    /// <summary>Analog-input channels.</summary>
    public virtual IReadOnlyList<AiDef> Ai => Array.Empty<AiDef>();

    /// <summary>Analog-output channels.</summary>
    public virtual IReadOnlyList<AoDef> Ao => Array.Empty<AoDef>();

    /// <summary>
    /// Axis declarations; the card's axis count is derived from the highest declared index.
    /// </summary>
    public virtual IReadOnlyList<AxisDef> Axes => Array.Empty<AxisDef>();

    /// <summary>TCP devices.</summary>
    public virtual IReadOnlyList<TcpDef> Tcps => Array.Empty<TcpDef>();

    // -- key → signal resolution ------------------------------------------

    /// <summary>DI channel for a key. Plugin code asks for what it needs by name
    /// (<c>DiChannel("Cylinder_SolenoidUp")</c>) and never hardcodes the wire index, so a
    /// machine is free to put any signal on any channel — and a missing signal becomes an
    /// error instead of a silent read of the wrong bit.</summary>
    public int DiChannel(string key) => FindChannel(Di, d => d.Key, d => d.Channel, key, "DI");

    /// <summary>DO channel for a key.</summary>
    public int DoChannel(string key) => FindChannel(Do, d => d.Key, d => d.Channel, key, "DO");

    /// <summary>AI channel for a key.</summary>
    public int AiChannel(string key) => FindChannel(Ai, a => a.Key, a => a.Channel, key, "AI");

    /// <summary>AO channel for a key.</summary>
    public int AoChannel(string key) => FindChannel(Ao, a => a.Key, a => a.Channel, key, "AO");

    /// <summary>Axis index for a key.</summary>
    public int AxisIndex(string key) => FindChannel(Axes, a => a.Key, a => a.Index, key, "Axis");

    /// <summary>Address of a TCP device declared in <see cref="Tcps"/>.</summary>
    public string TcpAddress(string key)
    {
        // Keys match case-insensitively and the first declared device wins; an unknown key throws
        // with the list of declared keys.
        foreach (var d in Tcps)
            if (string.Equals(d.Key, key, StringComparison.OrdinalIgnoreCase)) return d.Address;
        throw new KeyNotFoundException(
            $"机型 {MachineId} 未定义 TCP 设备 \"{key}\"。已定义：{string.Join(", ", Tcps.Select(t => t.Key))}");
    }

    private int FindChannel<T>(IReadOnlyList<T> items, Func<T, string> keySelector,
                               Func<T, int> channelSelector, string key, string category)
    {
        // Linear scan with case-insensitive keys: if two entries differ only in case, the first in
        // declaration order is returned and the other can never be reached by key.
        foreach (var item in items)
        {
            if (string.Equals(keySelector(item), key, StringComparison.OrdinalIgnoreCase))
                return channelSelector(item);
        }

        throw new KeyNotFoundException(
            $"机型 {MachineId} 未定义 {category} \"{key}\"。已定义：{string.Join(", ", items.Select(keySelector))}");
    }

    // -- config construction ----------------------------------------------

    /// <summary>
    /// The single-card <see cref="MotionOptions"/> for this machine.
    /// </summary>
    public MotionOptions BuildMotionOptions()
    {
        var card = new MotionCardOptions { CardType = CardType, CardName = CardName, CardId = CardId };

        // The axis count covers every declared index; no axes means none.
        card.AxisCount = Axes.Count == 0 ? 0 : Axes.Max(a => a.Index) + 1;
        // Every index up to the count gets an entry so gaps stay addressable: axes at indices 0
        // and 3 give four entries, with 1 and 2 left as enabled "Axis1" and "Axis2".
        for (int i = 0; i < card.AxisCount; i++)
            card.Axis.Add(new MotionAxisOptions { Name = $"Axis{i}", IsEnabled = true });

        foreach (var axis in Axes)
        {
            // The loop above created every slot up to the highest declared index, so this lookup
            // only holds for indices of zero or more.
            var entry = card.Axis[axis.Index];
            entry.Name = axis.Name;
            entry.IsEnabled = true;
            entry.PulsePerMm = axis.PulsePerMm;
            // A negative home mode or direction leaves the card's existing value in place rather
            // than overwriting it.
            if (axis.HomeMode >= 0) entry.HomeMode = axis.HomeMode;
            if (axis.HomeDirection >= 0) entry.HomeDirection = axis.HomeDirection;
        }

        // Counts are the highest channel plus one, not the number declared: DI on channels 0 and 5
        // gives DiCount 6.
        card.DiCount = MaxChannelOf(Di.Select(d => d.Channel));
        FillDigital(card.Di, card.DiCount, Di.Select(d => (d.Channel, d.Key, d.Name, d.Polarity)), "DI");

        card.DoCount = MaxChannelOf(Do.Select(d => d.Channel));
        FillDigital(card.Do, card.DoCount, Do.Select(d => (d.Channel, d.Key, d.Name, d.Polarity)), "DO");

        card.AdCount = MaxChannelOf(Ai.Select(a => a.Channel));
        FillAnalog(card.Ai, card.AdCount, Ai.Select(a => (a.Channel, a.Key, a.Name)), "AI");

        card.DaCount = MaxChannelOf(Ao.Select(a => a.Channel));
        FillAnalog(card.Ao, card.DaCount, Ao.Select(a => (a.Channel, a.Key, a.Name)), "AO");

        return new MotionOptions { Cards = new List<MotionCardOptions> { card } };
    }

    /// <summary>
    /// Default configuration rows: one row per declared signal / axis setting / TCP device,
    /// so the configuration resolves by name instead of by magic number.
    /// </summary>
    public IReadOnlyDictionary<string, object?> BuildDefaultConfig()
    {
        // Keys compare case-insensitively, so two signals whose keys differ only in case share one
        // row and the later one wins, unlike the lookups above where the first wins.
        var cfg = new Dictionary<string, object?>(StringComparer.OrdinalIgnoreCase);
        foreach (var d in Di) cfg["IO:DI:" + d.Key] = d.Channel;
        foreach (var d in Do) cfg["IO:DO:" + d.Key] = d.Channel;
        foreach (var a in Ai) cfg["IO:AI:" + a.Key] = a.Channel;
        foreach (var a in Ao) cfg["IO:AO:" + a.Key] = a.Channel;
        foreach (var axis in Axes)
        {
            cfg["Axis:" + axis.Key + ":Index"] = axis.Index;
            cfg["Axis:" + axis.Key + ":Name"] = axis.Name;
            cfg["Axis:" + axis.Key + ":PulsePerMm"] = axis.PulsePerMm;
            // Optional settings get a row only when set: lead and micro-step when positive, home
            // mode and direction when zero or more.
            if (axis.LeadMm > 0) cfg["Axis:" + axis.Key + ":Lead"] = axis.LeadMm;
            if (axis.MicroStep > 0) cfg["Axis:" + axis.Key + ":MicroStep"] = axis.MicroStep;
            if (axis.HomeMode >= 0) cfg["Axis:" + axis.Key + ":HomeMode"] = axis.HomeMode;
            if (axis.HomeDirection >= 0) cfg["Axis:" + axis.Key + ":HomeDirection"] = axis.HomeDirection;
        }
        foreach (var t in Tcps) cfg["Comm:TCP:" + t.Key] = t.Address;
        return cfg;
    }

    // An empty list yields 0 here.
    private static int MaxChannelOf(IEnumerable<int> channels)
        => channels.DefaultIfEmpty(-1).Max() + 1;

    private static void FillDigital(IList<MotionIoChannelOptions> target, int count,
        IEnumerable<(int Channel, string Key, string Name, SignalPolarity Polarity)> items, string tag)
    {
        // Appends to target, so it is expected to start empty; placeholders named like "DI3" cover
        // the undeclared channels.
        for (int i = 0; i < count; i++)
            target.Add(new MotionIoChannelOptions { Name = $"{tag}{i}", Description = string.Empty });
        // Declared channels overwrite their placeholder; each channel is below count because count
        // is the highest channel plus one. A repeated channel keeps the last entry.
        foreach (var (channel, key, name, polarity) in items)
            target[channel] = new MotionIoChannelOptions
            {
                Name = name,
                Description = $"{key} ({tag}{channel})",
                Polarity = polarity
            };
    }

    private static void FillAnalog(IList<MotionAnalogChannelOptions> target, int count,
        IEnumerable<(int Channel, string Key, string Name)> items, string tag)
    {
        for (int i = 0; i < count; i++)
            target.Add(new MotionAnalogChannelOptions { Name = $"{tag}{i}", Description = string.Empty });
        foreach (var (channel, key, name) in items)
            target[channel] = new MotionAnalogChannelOptions { Name = name, Description = $"{key} ({tag}{channel})" };
    }
}
