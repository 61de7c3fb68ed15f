/*
 * Turns binding records into display rows for the audit window. A text filter is applied through a
 * CollectionViewSource, and a copy command exports what the view currently shows.
 * BindingRowViewModel flattens each record into strings once, at construction.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Text;
using System.Windows;
using System.Windows.Data;
using Proper.SharedParameters.Models;

namespace Proper.SharedParameters.ViewModels;

public class BindingAuditViewModel : ViewModelBase
{
    private string _filter = string.Empty;

    public ObservableCollection<BindingRowViewModel> Rows { get; } = new();
    public CollectionViewSource RowsView { get; } = new();

    public string Filter
    {
        get => _filter;
        // Refresh re-runs OnFilter for every row; without it the grid would keep the previous
        // filter result.
        set { if (Set(ref _filter, value)) RowsView.View?.Refresh(); }
    }

    /// <summary>
    /// Counts all rows, including those the filter hides.
    /// </summary>
    public string Summary => $"{Rows.Count} shared parameters bound in this project";

    public RelayCommand CopyCommand { get; }

    public event System.Action? RequestClose;

    public BindingAuditViewModel(IReadOnlyList<BindingRecord> records)
    {
        foreach (var r in records)
            Rows.Add(new BindingRowViewModel(r));

        RowsView.Source = Rows;
        RowsView.Filter += OnFilter;

        CopyCommand = new RelayCommand(CopyToClipboard);
    }

    private void OnFilter(object sender, FilterEventArgs e)
    {
        // A blank filter accepts every row. Otherwise the row is kept on a case-insensitive
        // substring match on Name, so "fire" matches "FireRating".
        if (e.Item is BindingRowViewModel vm)
            e.Accepted = string.IsNullOrWhiteSpace(_filter) ||
                         vm.Name.Contains(_filter, System.StringComparison.OrdinalIgnoreCase);
    }

    private void CopyToClipboard()
    {
        var sb = new StringBuilder();
        sb.AppendLine("Name\tGUID\tData Type\tBinding\tRevit Group\tCategories");
        // Iterates the view rather than Rows, so only rows passing the filter are copied, in view
        // order. The output is tab-separated lines after the header, which paste into spreadsheet
        // columns.
        foreach (BindingRowViewModel row in RowsView.View)
            sb.AppendLine($"{row.Name}\t{row.GuidShort}\t{row.DataType}\t{row.BindingType}\t{row.RevitGroup}\t{row.Categories}");

        System.Windows.Clipboard.SetText(sb.ToString());
    }

    public void Close() => RequestClose?.Invoke();
}

public class BindingRowViewModel
{
    public BindingRowViewModel(BindingRecord record)
    {
        Name        = record.Name;
        // The default GUID text begins with eight hex digits, so only that first group is kept,
        // plus an ellipsis. A missing GUID shows a dash.
        GuidShort   = record.Guid.HasValue ? record.Guid.Value.ToString()[..8] + "…" : "—";
        DataType    = record.DataType;
        BindingType = record.BindingType;
        RevitGroup  = record.RevitGroup;
        // Categories become one comma-separated cell for the grid and the clipboard, while the
        // tooltip lists them one per line.
        Categories  = string.Join(", ", record.Categories);
        CategoriesTooltip = string.Join("\n", record.Categories);
    }

    public string Name        { get; }
    public string GuidShort   { get; }
    public string DataType    { get; }
    public string BindingType { get; }
    public string RevitGroup  { get; }
    public string Categories  { get; }
    public string CategoriesTooltip { get; }
}
