/*
 * Builds the report shown after compliance fixes are applied: one row per BindingOperationResult
 * and a tally line. Everything is computed once in the constructor, and the close command raises
 * RequestClose for whoever hosts the view.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Proper.SharedParameters.Models;

namespace Proper.SharedParameters.ViewModels
{
    public class Iso19650ResultViewModel : ViewModelBase
    {
        public ObservableCollection<Iso19650ResultRowViewModel> Rows { get; } = new ObservableCollection<Iso19650ResultRowViewModel>();
        public string Summary { get; }
        public RelayCommand CloseCommand { get; }

        public event System.Action RequestClose;

        public Iso19650ResultViewModel(IReadOnlyList<BindingOperationResult> results)
        {
            foreach (var r in results)
                Rows.Add(new Iso19650ResultRowViewModel(r));

            // existed also requires Success, so each result falls into exactly one of the three
            // counts and they add up to results.Count. For example, 5 results with 3 new, 1
            // existing and 1 failed give "3 applied · 1 already existed · 1 failed".
            var created = results.Count(r => r.Success && !r.AlreadyExisted);
            var existed = results.Count(r => r.Success && r.AlreadyExisted);
            var failed = results.Count(r => !r.Success);

            Summary = $"{created} applied · {existed} already existed · {failed} failed";

            CloseCommand = new RelayCommand(() => RequestClose?.Invoke());
        }
    }

    public class Iso19650ResultRowViewModel
    {
        public string ParameterName { get; }
        public string ActionTaken { get; }
        public string Status { get; }
        public string Detail { get; }
        public bool IsError { get; }

        public Iso19650ResultRowViewModel(BindingOperationResult result)
        {
            ParameterName = result.ParameterName;
            ActionTaken = result.AlreadyExisted ? "Already existed" : "Created + bound";
            Status = result.Success ? "✅" : "❌";
            // A null Error becomes an empty Detail so the column binds to text.
            Detail = result.Error ?? string.Empty;
            IsError = !result.Success;
        }
    }
}
