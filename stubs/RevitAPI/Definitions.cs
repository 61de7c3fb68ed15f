// Stand-in for the Revit API: the definitions of a shared parameter file, read from and written to disk
// in Revit's text format.
using System.Collections;
using System.IO;
using System.Text;

namespace Autodesk.Revit.DB;

public class Definition(string name, ForgeTypeId dataType)
{
    public string Name { get; } = name;
    public ForgeTypeId GetDataType() => dataType;

    /// <summary>Set when the definition is bound; null before.</summary>
    internal ForgeTypeId? GroupTypeId { get; set; }
    public ForgeTypeId? GetGroupTypeId() => GroupTypeId;
}

public class ExternalDefinition(string name, ForgeTypeId dataType, Guid guid) : Definition(name, dataType)
{
    public Guid GUID { get; } = guid;
}

public record ExternalDefinitionCreationOptions(string Name, ForgeTypeId Type);

public class DefinitionFile
{
    internal DefinitionFile(string path)
    {
        var file = new SharedParameterText(path);
        Groups = new DefinitionGroups(file);
        foreach (var row in file.Rows("GROUP"))
            Groups.Add(new DefinitionGroup(int.Parse(row["ID"]), row["NAME"], file));
        foreach (var row in file.Rows("PARAM"))
        {
            var spec = SpecTypeId.FileWords.FirstOrDefault(w => w.Word == row["DATATYPE"]).Spec
                       ?? new ForgeTypeId(row["DATATYPE"]);
            Groups.First(g => g.Id == int.Parse(row["GROUP"])).Definitions
                .Add(new ExternalDefinition(row["NAME"], spec, Guid.Parse(row["GUID"])));
        }
    }

    public DefinitionGroups Groups { get; }
}

public class DefinitionGroups : IEnumerable<DefinitionGroup>
{
    private readonly List<DefinitionGroup> _groups = new();
    private readonly SharedParameterText _file;

    internal DefinitionGroups(SharedParameterText file) => _file = file;

    internal void Add(DefinitionGroup group) => _groups.Add(group);

    /// <summary>Writes a GROUP line with the highest ID plus one.</summary>
    public DefinitionGroup Create(string name)
    {
        var group = new DefinitionGroup(_groups.Select(g => g.Id).DefaultIfEmpty(0).Max() + 1, name, _file);
        _file.Add("GROUP", new() { ["ID"] = group.Id.ToString(), ["NAME"] = name });
        _groups.Add(group);
        return group;
    }

    public IEnumerator<DefinitionGroup> GetEnumerator() => _groups.GetEnumerator();
    IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
}

public class DefinitionGroup
{
    internal DefinitionGroup(int id, string name, SharedParameterText file)
    {
        Id = id;
        Name = name;
        Definitions = new Definitions(this, file);
    }

    internal int Id { get; }
    public string Name { get; }
    public Definitions Definitions { get; }
}

public class Definitions : IEnumerable<Definition>
{
    private readonly List<Definition> _definitions = new();
    private readonly DefinitionGroup _group;
    private readonly SharedParameterText _file;

    internal Definitions(DefinitionGroup group, SharedParameterText file) => (_group, _file) = (group, file);

    internal void Add(Definition definition) => _definitions.Add(definition);

    /// <summary>Writes a PARAM line in this group, with a new GUID.</summary>
    public Definition Create(ExternalDefinitionCreationOptions options)
    {
        // This stub always makes a new GUID and writes VISIBLE, USERMODIFIABLE and HIDEWHENNOVALUE
        // as fixed values. Revit's ExternalDefinitionCreationOptions also carries GUID, Visible,
        // UserModifiable, HideWhenNoValue and Description settings, which this stub has no place
        // for.
        var definition = new ExternalDefinition(options.Name, options.Type, Guid.NewGuid());
        _file.Add("PARAM", new()
        {
            ["GUID"] = definition.GUID.ToString(), ["NAME"] = options.Name,
            ["DATATYPE"] = SpecTypeId.FileWords.FirstOrDefault(w => w.Spec == options.Type).Word ?? options.Type.TypeId,
            ["GROUP"] = _group.Id.ToString(), ["VISIBLE"] = "1", ["USERMODIFIABLE"] = "1", ["HIDEWHENNOVALUE"] = "0",
        });
        _definitions.Add(definition);
        return definition;
    }

    public IEnumerator<Definition> GetEnumerator() => _definitions.GetEnumerator();
    IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
}

/// <summary>
/// The file's lines. A "*KIND" line names the columns of the KIND lines; the encoding found by the byte
/// order mark and the line ending are kept when a line is added.
/// </summary>
internal sealed class SharedParameterText
{
    private static readonly Dictionary<string, string> DefaultHeaders = new()
    {
        ["GROUP"] = "*GROUP\tID\tNAME",
        ["PARAM"] = "*PARAM\tGUID\tNAME\tDATATYPE\tDATACATEGORY\tGROUP\tVISIBLE\tDESCRIPTION\tUSERMODIFIABLE\tHIDEWHENNOVALUE",
    };

    private readonly string _path;
    private readonly Encoding _encoding;
    private readonly string _newLine;
    private readonly List<string> _lines;

    internal SharedParameterText(string path)
    {
        _path = path;
        using var reader = new StreamReader(path, new UTF8Encoding(false), detectEncodingFromByteOrderMarks: true);
        var text = reader.ReadToEnd();
        _encoding = reader.CurrentEncoding;
        _newLine = text.Contains("\r\n") ? "\r\n" : "\n";
        _lines = text.Split(_newLine).ToList();
    }

    private string[]? Header(string kind) => _lines.LastOrDefault(l => l.StartsWith("*" + kind + "\t"))?.Split('\t');

    internal IEnumerable<Dictionary<string, string>> Rows(string kind)
    {
        var header = Header(kind);
        return _lines.Where(l => l.StartsWith(kind + "\t")).Select(l => l.Split('\t'))
            .Select(cells => header!.Zip(cells).ToDictionary(p => p.First, p => p.Second));
    }

    /// <summary>Writes a line after the last line of its kind, or a header and the line at the end.</summary>
    internal void Add(string kind, Dictionary<string, string> values)
    {
        var at = _lines.FindLastIndex(l => l.StartsWith(kind + "\t") || l.StartsWith("*" + kind + "\t")) + 1;
        if (at == 0)
        {
            at = _lines.Count > 0 && _lines[^1] == "" ? _lines.Count - 1 : _lines.Count;
            _lines.Insert(at++, DefaultHeaders[kind]);
        }
        var header = Header(kind)!;
        _lines.Insert(at, kind + "\t" + string.Join('\t', header.Skip(1).Select(c => values.GetValueOrDefault(c, ""))));
        File.WriteAllText(_path, string.Join(_newLine, _lines), _encoding);
    }
}
