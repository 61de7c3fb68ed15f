using Autodesk.Revit.DB;

namespace Proper.SharedParameters.Models;

/// <summary>One shared parameter of the ISO 19650 metadata parameter set.</summary>
public record Iso19650Requirement(string ParameterName, ForgeTypeId SpecTypeId);
