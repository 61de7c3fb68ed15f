namespace Proper.SharedParameters.Models;

/// <summary>One parameter of the shared parameter file, with the name of the group that holds it.</summary>
public record SpfParamRecord(
    string Name,
    Guid Guid,
    string DataTypeName,
    string GroupName
);
