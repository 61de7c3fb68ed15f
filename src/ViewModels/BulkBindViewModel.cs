/*
 * Holds the state for a two-step bulk binding dialog. Step 1 matches parameter records to loaded
 * definitions by GUID and wraps them, along with the categories, in checkable items. After the
 * window closes, the caller reads Confirmed or Cancelled and then takes the checked definitions
 * and categories. Step 2 collects instance-or-type and the Revit group, and reports Confirmed,
 * WentBack, or neither when cancelled.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Autodesk.Revit.DB;
using Proper.SharedParameters.Models;

namespace Proper.SharedParameters.ViewModels;

// ── Checkable item wrappers ───────────────────────────────────────────────────

public class CheckableParam : ViewModelBase
{
    private bool _isChecked;

    public string Name { get; }
    public string GroupName { get; }
    public ExternalDefinition Definition { get; }

    public bool IsChecked
    {
        get => _isChecked;
        set => Set(ref _isChecked, value);
    }

    /// <summary>
    /// Keeps the definition next to the display fields, so GetSelectedDefs can return it without
    /// another lookup.
    /// </summary>
    public CheckableParam(SpfParamRecord record, ExternalDefinition def)
    {
        Name = record.Name;
        GroupName = record.GroupName;
        Definition = def;
    }
}

public class CheckableCategory : ViewModelBase
{
    private bool _isChecked;

    public string Name { get; }
    public BuiltInCategory Category { get; }

    public bool IsChecked
    {
        get => _isChecked;
        set => Set(ref _isChecked, value);
    }

    public CheckableCategory(string name, BuiltInCategory cat) { Name = name; Category = cat; }
}

// ── Step 1 — Select params & categories ──────────────────────────────────────

public class BulkBindStep1ViewModel : ViewModelBase
{
    public ObservableCollection<CheckableParam> Params { get; } = new();
    public ObservableCollection<CheckableCategory> Categories { get; } = new();

    public bool Confirmed { get; private set; }
    public bool Cancelled { get; private set; }

    public string Summary =>
        $"{Params.Count(p => p.IsChecked)} params · {Categories.Count(c => c.IsChecked)} categories";

    public RelayCommand NextCommand { get; }
    public RelayCommand CancelCommand { get; }

    public event System.Action? RequestClose;

    public BulkBindStep1ViewModel(
        IReadOnlyList<SpfGroupRecord> groups,
        IReadOnlyList<(string Name, ExternalDefinition Definition)> defs,
        IReadOnlyList<(string Name, BuiltInCategory Category)> categories)
    {
        foreach (var g in groups)
        foreach (var p in g.Parameters)
        {
            // On a tuple list, FirstOrDefault returns a default tuple with a null Definition when
            // no GUID matches, so records without a loaded definition are left out. With duplicate
            // GUIDs the first definition wins.
            var def = defs.FirstOrDefault(d => d.Definition.GUID == p.Guid);
            if (def.Definition != null)
                Params.Add(new CheckableParam(p, def.Definition));
        }

        foreach (var (name, cat) in categories)
            Categories.Add(new CheckableCategory(name, cat));

        // The second lambda makes Next available only when at least one parameter and at least one
        // category are checked.
        NextCommand = new RelayCommand(() =>
        {
            Confirmed = true;
            RequestClose?.Invoke();
        },
        () => Params.Any(p => p.IsChecked) && Categories.Any(c => c.IsChecked));

        // Setting Cancelled separates a deliberate cancel from closing the window by other means,
        // which leaves both flags false.
        CancelCommand = new RelayCommand(() => { Cancelled = true; RequestClose?.Invoke(); });

        // Refresh summary when selections change
        foreach (var p in Params)
            p.PropertyChanged += (_, _) => OnPropertyChanged(nameof(Summary));
        // Only items present at this point are subscribed, so these loops must stay after the ones
        // that fill both collections.
        foreach (var c in Categories)
            c.PropertyChanged += (_, _) => OnPropertyChanged(nameof(Summary));
    }

    /// <summary>
    /// ToList takes a snapshot of the check states at the time of the call.
    /// </summary>
    public IReadOnlyList<ExternalDefinition> GetSelectedDefs() =>
        Params.Where(p => p.IsChecked).Select(p => p.Definition).ToList();

    public IReadOnlyList<BuiltInCategory> GetSelectedCategories() =>
        Categories.Where(c => c.IsChecked).Select(c => c.Category).ToList();
}

// ── Step 2 — Binding config ───────────────────────────────────────────────────

public class BulkBindStep2ViewModel : ViewModelBase
{
    /// <summary>
    /// Binding defaults to instance rather than type.
    /// </summary>
    private bool _isInstance = true;
    private ForgeOption _selectedGroup;

    public int ParamCount { get; }
    public int CategoryCount { get; }
    /// <summary>
    /// The number of parameter–category pairs; for example, 3 parameters on 4 categories gives 12.
    /// </summary>
    public int OperationCount => ParamCount * CategoryCount;

    public bool Confirmed { get; private set; }
    public bool WentBack { get; private set; }

    public RelayCommand ApplyCommand { get; }
    public RelayCommand BackCommand { get; }
    public RelayCommand CancelCommand { get; }

    public event System.Action? RequestClose;

    /// <summary>
    /// Only these three groups are offered. Index 0, Identity Data, is the initial choice set in
    /// the constructor.
    /// </summary>
    public IReadOnlyList<ForgeOption> RevitGroups { get; } = new[]
    {
        new ForgeOption("Identity Data", GroupTypeId.IdentityData),
        new ForgeOption("Data",          GroupTypeId.Data),
        new ForgeOption("Text",          GroupTypeId.Text),
    };

    public bool IsInstance
    {
        get => _isInstance;
        set => Set(ref _isInstance, value);
    }

    public ForgeOption SelectedGroup
    {
        get => _selectedGroup;
        set => Set(ref _selectedGroup, value);
    }

    public BulkBindStep2ViewModel(int paramCount, int categoryCount)
    {
        ParamCount = paramCount;
        CategoryCount = categoryCount;
        _selectedGroup = RevitGroups[0];

        ApplyCommand  = new RelayCommand(() => { Confirmed = true; RequestClose?.Invoke(); });
        BackCommand   = new RelayCommand(() => { WentBack  = true; RequestClose?.Invoke(); });
        // Cancel sets neither flag, so the caller sees both Confirmed and WentBack as false.
        CancelCommand = new RelayCommand(() => RequestClose?.Invoke());
    }
}
