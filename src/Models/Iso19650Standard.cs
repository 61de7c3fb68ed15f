/*
 * Defines the twelve UK ISO 19650 metadata parameters, all typed as text, and the name of the
 * shared parameter group they belong to.
 */
using Autodesk.Revit.DB;

namespace Proper.SharedParameters.Models;

/// <summary>
/// The UK ISO 19650 metadata parameter set and the shared-parameter group it is stored in.
/// </summary>
public static class Iso19650Standard
{
    public const string SpfGroupName = "ISO 19650 - UK";

    /// <summary>
    /// Names are kept exactly as written, including spaces and slashes as in "Volume / System".
    /// Entries enumerate in this order.
    /// </summary>
    public static IReadOnlyList<Iso19650Requirement> UkRequirements { get; } =
    [
        new("Originator",       SpecTypeId.String.Text),
        new("Volume / System",  SpecTypeId.String.Text),
        new("Level / Location", SpecTypeId.String.Text),
        new("Type",             SpecTypeId.String.Text),
        new("Role",             SpecTypeId.String.Text),
        new("Classification",   SpecTypeId.String.Text),
        new("Status",           SpecTypeId.String.Text),
        new("Revision",         SpecTypeId.String.Text),
        new("Project Number",   SpecTypeId.String.Text),
        new("Description",      SpecTypeId.String.Text),
        new("Scale",            SpecTypeId.String.Text),
        new("Suitability",      SpecTypeId.String.Text),
    ];
}
