/*
 * Read-only display wrapper for one parameter record, plus a bindable IsSelected flag. GroupName
 * is kept so the editor knows the parameter's group when renaming, moving or deleting it.
 */
using Proper.SharedParameters.Models;

namespace Proper.SharedParameters.ViewModels
{
    public class SpfParamViewModel : ViewModelBase
    {
        public string Name { get; }
        public string GuidText { get; }
        public string DataType { get; }
        public string GroupName { get; }

        private bool _isSelected;
        public bool IsSelected { get => _isSelected; set => Set(ref _isSelected, value); }

        public SpfParamViewModel(SpfParamRecord record)
        {
            Name = record.Name;
            GuidText = record.Guid.ToString();
            DataType = record.DataTypeName;
            GroupName = record.GroupName;
        }
    }
}
