/*
 * Wraps one group record for the tree view, copying its name and turning each parameter record
 * into a child SpfParamViewModel. IsExpanded starts true so groups open expanded. IsExpanded and
 * IsSelected raise change notifications for two-way binding, while Name is fixed, so a renamed
 * group needs a new instance.
 */
using System.Collections.ObjectModel;
using Proper.SharedParameters.Models;

namespace Proper.SharedParameters.ViewModels
{
    public class SpfGroupViewModel : ViewModelBase
    {
        public string Name { get; }
        public ObservableCollection<SpfParamViewModel> Parameters { get; } = new ObservableCollection<SpfParamViewModel>();

        private bool _isExpanded = true;
        public bool IsExpanded { get => _isExpanded; set => Set(ref _isExpanded, value); }

        private bool _isSelected;
        public bool IsSelected { get => _isSelected; set => Set(ref _isSelected, value); }

        public SpfGroupViewModel(SpfGroupRecord record)
        {
            Name = record.Name;
            foreach (var p in record.Parameters)
                Parameters.Add(new SpfParamViewModel(p));
        }
    }
}
