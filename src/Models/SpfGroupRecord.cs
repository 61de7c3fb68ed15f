namespace Proper.SharedParameters.Models;

/// <summary>One group of the shared parameter file with its parameters.</summary>
public record SpfGroupRecord(
    string Name,
    IReadOnlyList<SpfParamRecord> Parameters
);
