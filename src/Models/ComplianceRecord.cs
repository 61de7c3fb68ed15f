namespace Proper.SharedParameters.Models;

/// <summary>
/// Immutable record representing the compliance status of a single parameter
/// against the ISO 19650 UK standard.
/// </summary>
public record ComplianceRecord(
    string ParameterName,
    string RequiredType,
    ComplianceStatus Status,
    string? CurrentIssue
);
