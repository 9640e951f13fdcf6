namespace BRAVANIA.Plugin.SDK;

/// <summary>Online state of the equipment operation.</summary>
public enum OperationOnlineState
{
    /// <summary>
    /// Offline is ordinal 0, so a default-initialized state reads Offline.
    /// </summary>
    Offline,
    OnlineLocal,
    OnlineRemote,
}
