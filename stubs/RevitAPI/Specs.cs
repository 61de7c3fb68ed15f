// Stand-in for the Revit API: the type ids of specs and parameter groups that the add-in names.
namespace Autodesk.Revit.DB;

public record ForgeTypeId(string TypeId);

public static class SpecTypeId
{
    public static class String { public static ForgeTypeId Text { get; } = new("autodesk.spec:spec.string-2.0.0"); }
    public static class Int { public static ForgeTypeId Integer { get; } = new("autodesk.spec:spec.int64-2.0.0"); }
    public static class Boolean { public static ForgeTypeId YesNo { get; } = new("autodesk.spec:spec.bool-1.0.0"); }
    public static ForgeTypeId Number { get; } = new("autodesk.spec.aec:number-2.0.0");
    public static ForgeTypeId Length { get; } = new("autodesk.spec.aec:length-2.0.0");
    public static ForgeTypeId Area { get; } = new("autodesk.spec.aec:area-2.0.0");
    public static ForgeTypeId Volume { get; } = new("autodesk.spec.aec:volume-2.0.0");

    /// <summary>The DATATYPE word that the shared parameter file holds for each spec.</summary>
    internal static readonly (string Word, ForgeTypeId Spec)[] FileWords =
    [
        ("TEXT", String.Text), ("INTEGER", Int.Integer), ("NUMBER", Number), ("YESNO", Boolean.YesNo),
        ("LENGTH", Length), ("AREA", Area), ("VOLUME", Volume),
    ];
}

public static class GroupTypeId
{
    public static ForgeTypeId IdentityData { get; } = new("autodesk.parameter.group:identityData-1.0.0");
    public static ForgeTypeId Data { get; } = new("autodesk.parameter.group:data-1.0.0");
    public static ForgeTypeId Text { get; } = new("autodesk.parameter.group:text-1.0.0");
}
