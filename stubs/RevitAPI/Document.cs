// Stand-in for the Revit API: a document with its categories, its parameter bindings and transactions.
using System.Collections;
using System.Text.RegularExpressions;

namespace Autodesk.Revit.DB;

public enum BuiltInCategory
{
    OST_Sheets, OST_Walls, OST_Floors, OST_Ceilings, OST_Roofs, OST_Doors, OST_Windows, OST_Rooms,
    OST_MEPSpaces, OST_GenericModel, OST_StructuralColumns, OST_StructuralFraming, OST_Views, OST_PlumbingFixtures,
}

public record ElementId(long Value);

public class Category
{
    internal Category(BuiltInCategory bic)
    {
        BuiltInCategory = bic;
        Id = new ElementId(-2000000 - (long)bic);
        // "OST_StructuralColumns" is named "Structural Columns".
        Name = Regex.Replace(bic.ToString()[4..], "(?<=[a-z])(?=[A-Z])", " ");
    }

    public string Name { get; }
    public ElementId Id { get; }
    public BuiltInCategory BuiltInCategory { get; }

    /// <summary>The document's category, or null when the document lacks it.</summary>
    public static Category? GetCategory(Document doc, BuiltInCategory bic) => doc.Categories.GetValueOrDefault(bic);
}

/// <summary>A document that its host makes with the categories it has: all of them unless told otherwise.</summary>
public class Document(params BuiltInCategory[] categories)
{
    internal Dictionary<BuiltInCategory, Category> Categories { get; } =
        (categories.Length > 0 ? categories : Enum.GetValues<BuiltInCategory>()).ToDictionary(b => b, b => new Category(b));

    public BindingMap ParameterBindings { get; } = new();
}

public class ElementSet { }

public class CategorySet : IEnumerable<Category>
{
    private readonly List<Category> _items = new();

    public bool Insert(Category category)
    {
        if (_items.Any(c => c.Id == category.Id)) return false;
        _items.Add(category);
        return true;
    }

    public IEnumerator<Category> GetEnumerator() => _items.GetEnumerator();
    IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
}

public abstract class ElementBinding(CategorySet categories)
{
    public CategorySet Categories { get; set; } = categories;
}

public class InstanceBinding(CategorySet categories) : ElementBinding(categories);

public class TypeBinding(CategorySet categories) : ElementBinding(categories);

/// <summary>Each definition's binding, keyed by the definition's name, with the group it is shown in.</summary>
public class BindingMap
{
    private readonly List<(Definition Key, ElementBinding Binding)> _entries = new();

    public DefinitionBindingMapIterator ForwardIterator() => new(_entries.ToList());

    public bool Insert(Definition key, ElementBinding binding, ForgeTypeId groupTypeId) =>
        _entries.All(e => e.Key.Name != key.Name) && ReInsert(key, binding, groupTypeId);

    public bool ReInsert(Definition key, ElementBinding binding, ForgeTypeId groupTypeId)
    {
        key.GroupTypeId = groupTypeId;
        var index = _entries.FindIndex(e => e.Key.Name == key.Name);
        if (index < 0) _entries.Add((key, binding));
        else _entries[index] = (key, binding);
        return true;
    }
}

public class DefinitionBindingMapIterator
{
    private readonly IEnumerator<(Definition Key, ElementBinding Binding)> _entries;

    internal DefinitionBindingMapIterator(List<(Definition, ElementBinding)> entries) => _entries = entries.GetEnumerator();

    public bool MoveNext() => _entries.MoveNext();
    public Definition Key => _entries.Current.Key;
    public object Current => _entries.Current.Binding;
}

/// <summary>The stand-in keeps no undo history, so a transaction only marks where Revit's would run.</summary>
public class Transaction : IDisposable
{
    public Transaction(Document doc, string name) { }
    public void Start() { }
    public void Commit() { }
    public void RollBack() { }
    public void Dispose() { }
}

public class TransactionGroup : IDisposable
{
    public TransactionGroup(Document doc, string name) { }
    public void Start() { }
    public void Assimilate() { }
    public void Dispose() { }
}
