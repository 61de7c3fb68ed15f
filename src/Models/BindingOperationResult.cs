namespace Proper.SharedParameters.Models;

/// <summary>
/// Records the outcome of binding one parameter to one category.
/// </summary>
public record BindingOperationResult(
    string ParameterName,
    string CategoryName,
    bool AlreadyExisted,
    bool Success,
    string? Error
);
