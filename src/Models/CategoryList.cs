/*
 * Keeps a fixed list of display labels paired with Revit built-in categories. It also flattens
 * every definition in the shared parameter file currently linked to the application into a list of
 * name and definition pairs. The two members share no state.
 */
using Autodesk.Revit.DB;

namespace Proper.SharedParameters.Models;

public static class CategoryList
{
    /// <summary>
    /// Labels are free text and need not match Revit's own names; for example "Spaces" maps to
    /// OST_MEPSpaces.
    /// </summary>
    public static IReadOnlyList<(string Label, BuiltInCategory Category)> Curated { get; } =
    [
        ("Sheets",            BuiltInCategory.OST_Sheets),
        ("Walls",             BuiltInCategory.OST_Walls),
        ("Floors",            BuiltInCategory.OST_Floors),
        ("Ceilings",          BuiltInCategory.OST_Ceilings),
        ("Roofs",             BuiltInCategory.OST_Roofs),
        ("Doors",             BuiltInCategory.OST_Doors),
        ("Windows",           BuiltInCategory.OST_Windows),
        ("Rooms",             BuiltInCategory.OST_Rooms),
        ("Spaces",            BuiltInCategory.OST_MEPSpaces),
        ("Generic Models",    BuiltInCategory.OST_GenericModel),
        ("Structural Columns", BuiltInCategory.OST_StructuralColumns),
        ("Structural Framing", BuiltInCategory.OST_StructuralFraming),
        ("Views",             BuiltInCategory.OST_Views),
        ("Plumbing Fixtures", BuiltInCategory.OST_PlumbingFixtures),
    ];

    public static IReadOnlyList<(string Name, ExternalDefinition Def)> ReadAllDefs(Autodesk.Revit.ApplicationServices.Application app)
    {
        DefinitionFile file = app.OpenSharedParameterFile();
        // A missing file gives an empty list rather than an exception, so no file reads like a
        // file with no parameters.
        if (file is null) return Array.Empty<(string, ExternalDefinition)>();

        var list = new List<(string, ExternalDefinition)>();
        // Group boundaries are dropped, so a name used in two groups appears twice.
        foreach (DefinitionGroup g in file.Groups)
            foreach (ExternalDefinition def in g.Definitions)
                list.Add((def.Name, def));
        return list;
    }
}
