/*
 * Prepares the check that runs before compliance fixes are applied. Each ComplianceRecord becomes
 * a row with a status label, a preview of the action to come and three flags for styling. The
 * dialog view model counts the statuses into a summary. Apply and Close both raise RequestClose
 * but set different flags, so once the window closes the caller reads Confirmed or Cancelled to
 * tell which one ended it.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Proper.SharedParameters.Models;

namespace Proper.SharedParameters.ViewModels
{
    public class Iso19650RowViewModel
    {
        public string ParameterName { get; }
        public string RequiredType { get; }
        public ComplianceStatus Status { get; }
        public string StatusText { get; }
        public string ActionPreview { get; }
        public bool IsPresent { get; }
        public bool IsError { get; }
        public bool IsWarning { get; }

        public Iso19650RowViewModel(ComplianceRecord record)
        {
            ParameterName = record.ParameterName;
            RequiredType = record.RequiredType;
            Status = record.Status;

            // Any status outside the three known values shows "?" in both the text and the
            // preview, and then none of IsPresent, IsError or IsWarning is true. For each known
            // status exactly one flag is set. A wrong binding's preview appends CurrentIssue in
            // parentheses.
            StatusText = record.Status switch
            {
                ComplianceStatus.Present => "✅ Present",
                ComplianceStatus.Missing => "❌ Missing",
                ComplianceStatus.WrongBinding => "⚠ Wrong binding",
                _ => "?"
            };

            ActionPreview = record.Status switch
            {
                ComplianceStatus.Present => "—",
                ComplianceStatus.Missing => "Will create + bind",
                ComplianceStatus.WrongBinding => "Will rebind (" + record.CurrentIssue + ")",
                _ => "?"
            };

            IsPresent = record.Status == ComplianceStatus.Present;
            IsError = record.Status == ComplianceStatus.Missing;
            IsWarning = record.Status == ComplianceStatus.WrongBinding;
        }
    }

    public class Iso19650ViewModel : ViewModelBase
    {
        public ObservableCollection<Iso19650RowViewModel> Rows { get; } = new ObservableCollection<Iso19650RowViewModel>();
        public string Summary { get; }
        public bool CanApply { get; }

        public RelayCommand ApplyCommand { get; }
        public RelayCommand CloseCommand { get; }

        public bool Confirmed { get; private set; }
        public bool Cancelled { get; private set; }

        public event Action RequestClose;

        public Iso19650ViewModel(IReadOnlyList<ComplianceRecord> records)
        {
            foreach (var r in records)
                Rows.Add(new Iso19650RowViewModel(r));

            var present = records.Count(r => r.Status == ComplianceStatus.Present);
            var missing = records.Count(r => r.Status == ComplianceStatus.Missing);
            var wrong = records.Count(r => r.Status == ComplianceStatus.WrongBinding);

            // For example, 10 records with 7 present, 2 missing and 1 wrong binding give "7 of 10
            // present · 2 missing · 1 wrong binding" and set CanApply to true. When every record
            // is present, Apply stays disabled: CanApply is fixed here, and the command's
            // predicate only reads it.
            Summary = $"{present} of {records.Count} present · {missing} missing · {wrong} wrong binding";
            CanApply = missing > 0 || wrong > 0;

            ApplyCommand = new RelayCommand(() =>
            {
                // Confirmed is set before RequestClose so a listener that closes the window
                // already sees it.
                Confirmed = true;
                RequestClose?.Invoke();
            }, () => CanApply);

            CloseCommand = new RelayCommand(() =>
            {
                Cancelled = true;
                RequestClose?.Invoke();
            });
        }
    }
}
