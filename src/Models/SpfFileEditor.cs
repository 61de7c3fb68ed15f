using System.IO;
using System.Text;

namespace Proper.SharedParameters.Models;

/// <summary>
/// Renames, moves and deletes by editing the shared parameter file itself, which the Revit API cannot
/// do. Every other line, the GUIDs, the line endings and the file's encoding stay as they were.
/// </summary>
public static class SpfFileEditor
{
    public static void RenameGroup(string path, string oldName, string newName) =>
        Edit(path, lines => Set(lines, FindGroup(lines, oldName), "NAME", newName));

    public static void RenameParameter(string path, string groupName, string oldName, string newName) =>
        Edit(path, lines => Set(lines, FindParam(lines, groupName, oldName), "NAME", newName));

    public static void MoveParameter(string path, string paramName, string fromGroup, string toGroup) =>
        Edit(path, lines => Set(lines, FindParam(lines, fromGroup, paramName), "GROUP",
            Get(lines, FindGroup(lines, toGroup), "ID")));

    /// <summary>Deletes the group and every parameter in it.</summary>
    public static void DeleteGroup(string path, string name) =>
        Edit(path, lines =>
        {
            var group = FindGroup(lines, name);
            var id = Get(lines, group, "ID");
            var doomed = Rows(lines, "PARAM").Where(i => Get(lines, i, "GROUP") == id).Append(group);
            foreach (var i in doomed.OrderDescending().ToList())
                lines.RemoveAt(i);
        });

    public static void DeleteParameter(string path, string groupName, string name) =>
        Edit(path, lines => lines.RemoveAt(FindParam(lines, groupName, name)));

    // ---------- helpers ----------

    /// <summary>
    /// Reads the file with byte order mark detection, applies the change and writes it back in the
    /// same encoding. A change that throws leaves the file untouched.
    /// </summary>
    private static void Edit(string path, Action<List<string>> change)
    {
        string text;
        Encoding encoding;
        using (var reader = new StreamReader(path, new UTF8Encoding(false), detectEncodingFromByteOrderMarks: true))
        {
            text = reader.ReadToEnd();
            encoding = reader.CurrentEncoding;
        }
        var newLine = text.Contains("\r\n") ? "\r\n" : "\n";
        var lines = text.Split(newLine).ToList();
        change(lines);
        File.WriteAllText(path, string.Join(newLine, lines), encoding);
    }

    private static int FindGroup(List<string> lines, string name) =>
        Find(Rows(lines, "GROUP"), i => Get(lines, i, "NAME") == name, $"Group '{name}'");

    private static int FindParam(List<string> lines, string groupName, string name)
    {
        var groupId = Get(lines, FindGroup(lines, groupName), "ID");
        return Find(Rows(lines, "PARAM"),
            i => Get(lines, i, "NAME") == name && Get(lines, i, "GROUP") == groupId,
            $"Parameter '{name}' in group '{groupName}'");
    }

    private static int Find(IEnumerable<int> rows, Func<int, bool> match, string what)
    {
        foreach (var i in rows)
            if (match(i)) return i;
        throw new ArgumentException($"{what} not found in SPF.");
    }

    private static IEnumerable<int> Rows(List<string> lines, string kind) =>
        Enumerable.Range(0, lines.Count).Where(i => lines[i].StartsWith(kind + "\t"));

    /// <summary>The column's place in a line, from the "*KIND" line that names the columns of its kind.</summary>
    private static int Column(List<string> lines, int line, string column)
    {
        var kind = lines[line].Split('\t')[0];
        return Array.IndexOf(lines.First(l => l.StartsWith("*" + kind + "\t")).Split('\t'), column);
    }

    private static string Get(List<string> lines, int line, string column) =>
        lines[line].Split('\t')[Column(lines, line, column)];

    private static void Set(List<string> lines, int line, string column, string value)
    {
        var cells = lines[line].Split('\t');
        cells[Column(lines, line, column)] = value;
        lines[line] = string.Join('\t', cells);
    }
}
