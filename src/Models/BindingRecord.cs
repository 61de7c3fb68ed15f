namespace Proper.SharedParameters.Models;

/// <summary>
/// Immutable record representing an inspected shared parameter binding within a
/// Revit project.
/// </summary>
public record BindingRecord(
    string Name,
    Guid? Guid,
    string DataType,
    string BindingType,
    string RevitGroup,
    IReadOnlyList<string> Categories
);
