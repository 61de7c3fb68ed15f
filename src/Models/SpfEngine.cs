/*
 * Reads and extends the shared parameter file linked to the Revit application, turning Revit
 * definitions into SpfGroupRecord and SpfParamRecord values. Every public method first opens the
 * file through the application and throws InvalidOperationException when none is linked. The
 * rename and move methods always throw NotSupportedException. The helpers look up names exactly
 * and turn spec ids into short labels.
 */
using Autodesk.Revit.DB;

namespace Proper.SharedParameters.Models;

public static class SpfEngine
{
    /// <summary>
    /// Read all groups and parameters from the linked SPF.
    /// </summary>
    public static IReadOnlyList<SpfGroupRecord> ReadSpf(Autodesk.Revit.ApplicationServices.Application app)
    {
        // Unlike CategoryList.ReadAllDefs, a missing file is an error here rather than an empty
        // result.
        DefinitionFile spf = app.OpenSharedParameterFile()
                          ?? throw new InvalidOperationException("No Shared Parameter File linked.");

        var groups = new List<SpfGroupRecord>();
        foreach (DefinitionGroup g in spf.Groups)
        {
            var parms = new List<SpfParamRecord>();
            foreach (ExternalDefinition def in g.Definitions)
            {
                // Each record also carries its group name, so a flattened parameter list still
                // shows where each parameter came from.
                parms.Add(new SpfParamRecord(
                    def.Name,
                    def.GUID,
                    SpecTypeDisplayName(def.GetDataType()),
                    g.Name));
            }
            groups.Add(new SpfGroupRecord(g.Name, parms));
        }
        return groups;
    }

    /// <summary>
    /// Create a new SPF group.
    /// </summary>
    public static SpfGroupRecord AddGroup(Autodesk.Revit.ApplicationServices.Application app, string name)
    {
        var spf = app.OpenSharedParameterFile()
                  ?? throw new InvalidOperationException("No Shared Parameter File linked.");
        // The returned record lists no parameters, since the group was only just created.
        var g = spf.Groups.Create(name);
        return new SpfGroupRecord(g.Name, Array.Empty<SpfParamRecord>());
    }

    /// <summary>
    /// Add a parameter to an existing SPF group.
    /// </summary>
    public static SpfParamRecord AddParameter(
        Autodesk.Revit.ApplicationServices.Application app,
        string groupName,
        string paramName,
        ForgeTypeId specTypeId)
    {
        var spf = app.OpenSharedParameterFile()
                  ?? throw new InvalidOperationException("No Shared Parameter File linked.");
        // The lookup is exact and case-sensitive, so a name that differs only in case throws
        // ArgumentException.
        var g = FindGroup(spf, groupName)
               ?? throw new ArgumentException($"Group '{groupName}' not found in SPF.");

        var cd = new ExternalDefinitionCreationOptions(paramName, specTypeId);
        var def = (ExternalDefinition)g.Definitions.Create(cd);

        // The label comes from the requested spec id, not from the created definition. The group
        // name is the caller's argument, which FindGroup matched exactly.
        return new SpfParamRecord(def.Name, def.GUID, SpecTypeDisplayName(specTypeId), groupName);
    }

    /// <summary>
    /// Rename a parameter. Not supported here; requires direct SPF file editing.
    /// </summary>
    public static void RenameParameter(
        Autodesk.Revit.ApplicationServices.Application app,
        string groupName,
        string oldName,
        string newName)
    {
        throw new NotSupportedException(
            "Rename requires direct SPF file editing. Use SpfFileEditor.RenameParameter instead.");
    }

    /// <summary>
    /// Rename a group. Again, requires file editing.
    /// </summary>
    public static void RenameGroup(
        Autodesk.Revit.ApplicationServices.Application app,
        string oldName,
        string newName)
    {
        throw new NotSupportedException(
            "Rename requires direct SPF file editing. Use SpfFileEditor.RenameGroup instead.");
    }

    /// <summary>
    /// Move a parameter between groups. Also requires file editing.
    /// </summary>
    public static void MoveParameter(
        Autodesk.Revit.ApplicationServices.Application app,
        string sourceGroup,
        string targetGroup,
        string paramName)
    {
        throw new NotSupportedException(
            "Move requires direct SPF file editing. Use SpfFileEditor.MoveParameter instead.");
    }

    // ---------- helpers ----------

    internal static DefinitionGroup FindGroup(DefinitionFile spf, string name)
    {
        // This is a linear scan using ordinal equality. It returns the first match, or null when
        // none matches.
        foreach (DefinitionGroup g in spf.Groups)
            if (g.Name == name) return g;
        return null;
    }

    internal static ExternalDefinition FindDef(DefinitionGroup group, string name)
    {
        // This is the same first-match, case-sensitive scan, limited to one group's definitions.
        foreach (ExternalDefinition def in group.Definitions)
            if (def.Name == name) return def;
        return null;
    }

    internal static string SpecTypeDisplayName(ForgeTypeId id)
    {
        // Known specs get short labels; for example SpecTypeId.Length yields "Length". Any other
        // spec falls through to its raw TypeId string.
        if (id == SpecTypeId.String.Text)     return "Text";
        if (id == SpecTypeId.Int.Integer)      return "Integer";
        if (id == SpecTypeId.Boolean.YesNo)    return "Yes/No";
        if (id == SpecTypeId.Number)           return "Number";
        if (id == SpecTypeId.Length)           return "Length";
        if (id == SpecTypeId.Area)             return "Area";
        if (id == SpecTypeId.Volume)           return "Volume";
        return id.TypeId;
    }
}
