using BRAVANIA.Equipment.Operation;
using BRAVANIA.Plugin.SDK.ConfigCenter;

namespace BRAVANIA.Plugin.SDK;

/// <summary>
/// Manages the engineering password.
/// </summary>
public interface IEngineeringPasswordService
{
    /// <summary>
    /// Lets callers tell whether a password exists yet, so they can choose between SetPassword and
    /// TryChangePassword.
    /// </summary>
    bool IsConfigured { get; }
    bool Verify(string password);
    void SetPassword(string newPassword);
    /// <summary>
    /// Returns false instead of throwing, so callers must check the result before treating the
    /// change as done.
    /// </summary>
    bool TryChangePassword(string oldPassword, string newPassword);
}

/// <summary>
/// Reads and switches the current equipment operation mode.
/// </summary>
public interface IOperationModeService
{
    OperationMode CurrentMode { get; }

    /// <summary>
    /// Returns a decision object rather than the new mode, so the switch can be refused. Callers
    /// should check the outcome before relying on CurrentMode.
    /// </summary>
    Task<OperationDecision> SwitchModeAsync(OperationMode targetMode, CancellationToken cancellationToken = default);
}

/// <summary>
/// Production business state for the loaded work order/lot: stage, yield
/// statistics, material presence, carrier barcode scanning, and recipe dispatch.
/// </summary>
public interface IWorkOrderService
{
    WorkOrder CurrentWorkOrder { get; }

    ProductionLot CurrentLot { get; }

    /// <summary>The current state of the recipe-dispatch confirmation checklist.</summary>
    RecipeDispatchChecklist Checklist { get; }

    /// <summary>The current state of the carrier barcode scan-station model.</summary>
    ScanStationSnapshot ScanStation { get; }

    /// <summary>
    /// The work order and its lot are loaded together, which keeps CurrentWorkOrder and CurrentLot
    /// paired.
    /// </summary>
    Task StartWorkOrderAsync(WorkOrder workOrder, ProductionLot lot, CancellationToken cancellationToken = default);

    Task CompleteWorkOrderAsync(CancellationToken cancellationToken = default);

    void AdvanceStage(ProductionStage stage);

    /// <summary>
    /// A piece counts as good by default, so pass false to record a reject in the yield statistics.
    /// </summary>
    void RecordPieceCompleted(bool isGood = true);

    void SetMaterialLoaded(bool loaded);

    /// <summary>
    /// Records a carrier scan result.
    /// </summary>
    void RecordScan(string trackId, string serialNumber, bool success);

    /// <summary>
    /// Submits a recipe dispatch.
    /// </summary>
    void DispatchRecipe(string recipeName, string dispatchedBy);

    /// <summary>Updates one checklist step's state (e.g. operator confirmation).</summary>
    void UpdateChecklistStep(RecipeDispatchStepKind step, RecipeDispatchStepState state, string? detail = null);
}

/// <summary>
/// Numeric values follow the production order from loading to unloading. Keep them stable if they
/// are persisted or compared.
/// </summary>
public enum ProductionStage
{
    /// <summary>Work order load/handoff.</summary>
    Loading = 0,

    /// <summary>Chamber transfer and processing.</summary>
    Processing = 1,

    /// <summary>Post-process/vision inspection.</summary>
    Inspection = 2,

    /// <summary>Completion and unload.</summary>
    Unloading = 3
}

/// <summary>
/// Each kind is one checklist entry that UpdateChecklistStep addresses.
/// </summary>
public enum RecipeDispatchStepKind
{
    Dispatch = 0,
    ParameterValidation = 1,
    VersionConsistency = 2,
    MaterialBinding = 3
}

/// <summary>
/// Pending is zero, so a default-initialised step state reads as not yet checked.
/// </summary>
public enum RecipeDispatchStepState
{
    Pending = 0,
    Passed = 1,
    Warning = 2,
    Failed = 3
}
