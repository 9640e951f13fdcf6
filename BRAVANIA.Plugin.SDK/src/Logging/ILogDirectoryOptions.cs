namespace BRAVANIA.Plugin.SDK.Logging;

/// <summary>
/// Persisted log-directory settings contract.
/// </summary>
public interface ILogDirectoryOptions
{
    /// <summary>Root log directory.</summary>
    string LogRootDirectory { get; set; }

    /// <summary>System-log directory.</summary>
    string SystemDirectory { get; set; }

    /// <summary>Operation-log directory.</summary>
    string OperationDirectory { get; set; }

    /// <summary>Process-curve directory.</summary>
    string ProcessCurveDirectory { get; set; }

    /// <summary>Persists this options instance.</summary>
    void Save();
}
