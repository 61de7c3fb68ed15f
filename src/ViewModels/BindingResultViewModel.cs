/*
 * Turns a list of bulk binding results into one display row per result plus a one-line tally. Rows
 * and Summary are filled once in the constructor and never change afterwards. The close command
 * only raises RequestClose and leaves closing the window to whoever listens.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Proper.SharedParameters.Models;

namespace Proper.SharedParameters.ViewModels
{
    public class BulkBindResultViewModel : ViewModelBase
    {
        public ObservableCollection<BulkBindResultRowViewModel> Rows { get; } = new ObservableCollection<BulkBindResultRowViewModel>();
        public string Summary { get; }
        public RelayCommand CloseCommand { get; }

        public event System.Action RequestClose;

        public BulkBindResultViewModel(IReadOnlyList<BindingOperationResult> results)
        {
            foreach (var r in results)
                Rows.Add(new BulkBindResultRowViewModel(r));

            // ok counts successes that were newly bound, exist counts every result flagged
            // AlreadyExisted whatever its Success, and fail counts every failure. For example, the
            // results (ok, new), (ok, existed) and (failed) give "1 bound · 1 already existed · 1
            // failed".
            var ok = results.Count(r => r.Success && !r.AlreadyExisted);
            var exist = results.Count(r => r.AlreadyExisted);
            var fail = results.Count(r => !r.Success);

            Summary = $"{ok} bound · {exist} already existed · {fail} failed";

            CloseCommand = new RelayCommand(() => RequestClose?.Invoke());
        }
    }

    public class BulkBindResultRowViewModel
    {
        public string ParamName { get; }
        public string Category { get; }
        public string Status { get; }
        public string Detail { get; }
        public bool IsError { get; }

        public BulkBindResultRowViewModel(BindingOperationResult result)
        {
            ParamName = result.ParameterName;
            Category = result.CategoryName;
            Status = result.Success
                ? (result.AlreadyExisted ? "Already existed" : "✅ Bound")
                : "❌ Failed";
            // A null Error becomes an empty Detail, so the view never binds to null.
            Detail = result.Error ?? string.Empty;
            IsError = !result.Success;
        }
    }
}
