using Autodesk.Revit.DB;

namespace Proper.SharedParameters.Models;

/// <summary>A spec choice shown to the user: a display label mapped to its ForgeTypeId.</summary>
public sealed record ForgeOption(string Display, ForgeTypeId Id);
