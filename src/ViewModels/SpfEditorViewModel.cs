/*
 * Backs the shared parameter file editor, which shows groups and their parameters as a tree with a
 * single selection that is either a group or a parameter. Adding goes through SpfEngine with the
 * Revit Application and appends the new row in place. Rename, move and delete edit the file at
 * SpfPath through SpfFileEditor and then rebuild the whole tree from SpfEngine.ReadSpf. Each
 * handler catches exceptions and writes them to StatusText instead of throwing, and both deletes
 * ask for confirmation first.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.DB;
using Proper.SharedParameters.Models;
using Application = Autodesk.Revit.ApplicationServices.Application;

namespace Proper.SharedParameters.ViewModels
{
    public class SpfEditorViewModel : ViewModelBase
    {
        private readonly Application _app;

        public ObservableCollection<SpfGroupViewModel> Groups { get; } = new ObservableCollection<SpfGroupViewModel>();
        /// <summary>
        /// Choices for a new parameter's data type, each pairing a display label with a Revit spec
        /// ForgeTypeId. The first entry, Text, is the default picked in the constructor.
        /// </summary>
        public IReadOnlyList<ForgeOption> DataTypeOptions { get; } = new ForgeOption[]
        {
            new ForgeOption("Text", SpecTypeId.String.Text),
            new ForgeOption("Integer", SpecTypeId.Int.Integer),
            new ForgeOption("Number", SpecTypeId.Number),
            new ForgeOption("Yes/No", SpecTypeId.Boolean.YesNo),
            new ForgeOption("Length", SpecTypeId.Length),
            new ForgeOption("Area", SpecTypeId.Area),
            new ForgeOption("Volume", SpecTypeId.Volume),
        };

        // ---- Selection ------------------------------------------------
        private object _selectedItem;
        /// <summary>
        /// Holds either an SpfGroupViewModel or an SpfParamViewModel, and the typed properties
        /// below are derived from it.
        /// </summary>
        public object SelectedItem
        {
            get => _selectedItem;
            set
            {
                // Set runs first so the derived properties already see the new value when their
                // change is raised. The lines after it run even when Set found the value
                // unchanged.
                Set(ref _selectedItem, value);
                OnPropertyChanged(nameof(SelectedGroup));
                OnPropertyChanged(nameof(SelectedParam));
                OnPropertyChanged(nameof(IsGroupSelected));
                OnPropertyChanged(nameof(IsParamSelected));
                OnPropertyChanged(nameof(GroupNamesForMove));
                // Prefills the rename box with the chosen item's name, or clears it when nothing
                // is selected. This keeps both rename commands disabled until the text is edited.
                var name = (value as SpfGroupViewModel)?.Name ?? (value as SpfParamViewModel)?.Name ?? string.Empty;
                EditName = name;
                // Picks the first group other than the parameter's own as the move target. With a
                // group selected, nothing selected, or only one group, the target is empty and
                // MoveParamCommand stays disabled.
                MoveTargetGroup = GroupNamesForMove.FirstOrDefault() ?? string.Empty;
            }
        }

        public SpfGroupViewModel SelectedGroup => _selectedItem as SpfGroupViewModel;
        public SpfParamViewModel SelectedParam => _selectedItem as SpfParamViewModel;
        public bool IsGroupSelected => _selectedItem is SpfGroupViewModel;
        public bool IsParamSelected => _selectedItem is SpfParamViewModel;

        /// <summary>Rename text box — shared for group and parameter names.</summary>
        private string _editName = string.Empty;
        public string EditName { get => _editName; set => Set(ref _editName, value); }

        // ---- Move: group list excludes the selected item's own group --
        public IEnumerable<string> GroupNamesForMove
        {
            get
            {
                var param = SelectedParam;
                if (param == null) return Array.Empty<string>();
                // Returns a lazy query over Groups, so each enumeration reflects the current
                // groups. Names are compared exactly and case-sensitively.
                return Groups.Select(g => g.Name).Where(n => n != param.GroupName);
            }
        }

        private string _moveTargetGroup = string.Empty;
        public string MoveTargetGroup { get => _moveTargetGroup; set => Set(ref _moveTargetGroup, value); }

        // ---- Add group / add param inputs -----------------------------
        private string _newGroupName = string.Empty;
        public string NewGroupName { get => _newGroupName; set => Set(ref _newGroupName, value); }

        private string _newParamName = string.Empty;
        public string NewParamName { get => _newParamName; set => Set(ref _newParamName, value); }

        public string SpfPath { get; }
        public string StatusText { get; private set; } = string.Empty;

        private ForgeOption _selectedDataType;
        public ForgeOption SelectedDataType { get => _selectedDataType; set => Set(ref _selectedDataType, value); }

        // ---- Commands -------------------------------------------------
        public RelayCommand AddGroupCommand { get; }
        public RelayCommand AddParamCommand { get; }
        public RelayCommand RenameGroupCommand { get; }
        public RelayCommand RenameParamCommand { get; }
        public RelayCommand DeleteGroupCommand { get; }
        public RelayCommand DeleteParamCommand { get; }
        public RelayCommand MoveParamCommand { get; }
        public RelayCommand CloseCommand { get; }

        public event Action RequestClose;

        /// <summary>
        /// Wraps each record in a view model, selects the first data type, sets up the commands and
        /// fills the count status. Each command's predicate reads current state, so buttons enable
        /// and disable whenever WPF requeries.
        /// </summary>
        public SpfEditorViewModel(Application app,
            IReadOnlyList<SpfGroupRecord> groups, string spfPath)
        {
            _app = app;
            SpfPath = spfPath;

            foreach (var g in groups)
                Groups.Add(new SpfGroupViewModel(g));

            _selectedDataType = DataTypeOptions[0];

            AddGroupCommand = new RelayCommand(AddGroup,
                () => !string.IsNullOrWhiteSpace(NewGroupName));
            AddParamCommand = new RelayCommand(AddParam,
                () => SelectedGroup != null && !string.IsNullOrWhiteSpace(NewParamName));
            // Renames are enabled only when the box text is non-blank and differs from the current
            // name; the handler trims the text before use.
            RenameGroupCommand = new RelayCommand(RenameGroup,
                () => SelectedGroup != null
                      && !string.IsNullOrWhiteSpace(EditName)
                      && EditName != SelectedGroup?.Name);
            RenameParamCommand = new RelayCommand(RenameParam,
                () => SelectedParam != null
                      && !string.IsNullOrWhiteSpace(EditName)
                      && EditName != SelectedParam?.Name);
            DeleteGroupCommand = new RelayCommand(DeleteGroup,
                () => SelectedGroup != null);
            DeleteParamCommand = new RelayCommand(DeleteParam,
                () => SelectedParam != null);
            MoveParamCommand = new RelayCommand(MoveParam,
                () => SelectedParam != null && !string.IsNullOrWhiteSpace(MoveTargetGroup));

            CloseCommand = new RelayCommand(() => RequestClose?.Invoke());

            UpdateStatus();
        }

        // ---- Action handlers ------------------------------------------

        private void AddGroup()
        {
            var name = NewGroupName.Trim();
            try
            {
                // SpfEngine works through the Revit Application and returns the new record. It is
                // appended here without rereading the file, so the new group lands at the end of
                // the tree.
                var record = SpfEngine.AddGroup(_app, name);
                Groups.Add(new SpfGroupViewModel(record));
                NewGroupName = string.Empty;
                // UpdateStatus refreshes the counts, then SetStatus replaces that text with the
                // confirmation, so the counts show again only on the next UpdateStatus.
                UpdateStatus();
                SetStatus($"Group '{name}' created.");
            }
            catch (Exception ex) { SetStatus("Error: " + ex.Message); }
        }

        private void AddParam()
        {
            // Guarded again because RelayCommand.Execute calls the handler without checking
            // CanExecute.
            if (SelectedGroup == null) return;
            var name = NewParamName.Trim();
            // The new row goes straight into SelectedGroup's own Parameters collection, so no
            // reload is needed.
            var groupName = SelectedGroup.Name;
            try
            {
                var record = SpfEngine.AddParameter(_app, groupName, name,
                    SelectedDataType.Id);
                SelectedGroup.Parameters.Add(new SpfParamViewModel(record));
                NewParamName = string.Empty;
                UpdateStatus();
                SetStatus($"Parameter '{name}' added to '{groupName}'.");
            }
            catch (Exception ex) { SetStatus("Error: " + ex.Message); }
        }

        private void RenameGroup()
        {
            if (SelectedGroup == null) return;
            // Both names are read before the file edit because Reload clears the selection.
            var oldName = SelectedGroup.Name;
            var newName = EditName.Trim();
            try
            {
                // The file is edited by path, then Reload rereads it through SpfEngine so the tree
                // matches the file. Clearing the selection there also empties EditName.
                SpfFileEditor.RenameGroup(SpfPath, oldName, newName);
                Reload();
                SetStatus($"Group renamed '{oldName}' → '{newName}'.");
            }
            catch (Exception ex) { SetStatus("Error: " + ex.Message); }
        }

        private void RenameParam()
        {
            if (SelectedParam == null) return;
            var groupName = SelectedParam.GroupName;
            var oldName = SelectedParam.Name;
            var newName = EditName.Trim();
            try
            {
                SpfFileEditor.RenameParameter(SpfPath, groupName, oldName, newName);
                Reload();
                SetStatus($"Parameter renamed '{oldName}' → '{newName}'.");
            }
            catch (Exception ex) { SetStatus("Error: " + ex.Message); }
        }

        private void MoveParam()
        {
            if (SelectedParam == null || string.IsNullOrWhiteSpace(MoveTargetGroup)) return;
            var paramName = SelectedParam.Name;
            // The source group comes from the parameter itself. The target was chosen from
            // GroupNamesForMove, which never lists the source group.
            var fromGroup = SelectedParam.GroupName;
            var toGroup = MoveTargetGroup;
            try
            {
                SpfFileEditor.MoveParameter(SpfPath, paramName, fromGroup, toGroup);
                Reload();
                SetStatus($"'{paramName}' moved to group '{toGroup}'.");
            }
            catch (Exception ex) { SetStatus("Error: " + ex.Message); }
        }

        private void DeleteGroup()
        {
            if (SelectedGroup == null) return;
            var name = SelectedGroup.Name;
            // The count only changes the wording of the warning. Any answer other than OK returns
            // with nothing changed.
            var count = SelectedGroup.Parameters.Count;
            var result = MessageBox.Show(
                count > 0
                    ? $"Delete group '{name}' and its {count} parameter(s)?\n\nThis cannot be undone."
                    : $"Delete group '{name}'?\n\nThis cannot be undone.",
                "Delete Group", MessageBoxButton.OKCancel, MessageBoxImage.Warning);
            if (result != MessageBoxResult.OK) return;

            try
            {
                SpfFileEditor.DeleteGroup(SpfPath, name);
                Reload();
                SetStatus($"Group '{name}' deleted.");
            }
            catch (Exception ex) { SetStatus("Error: " + ex.Message); }
        }

        private void DeleteParam()
        {
            if (SelectedParam == null) return;
            var name = SelectedParam.Name;
            var group = SelectedParam.GroupName;
            var result = MessageBox.Show($"Delete parameter '{name}'?\n\nThis cannot be undone.",
                "Delete Parameter", MessageBoxButton.OKCancel, MessageBoxImage.Warning);
            if (result != MessageBoxResult.OK) return;

            try
            {
                SpfFileEditor.DeleteParameter(SpfPath, group, name);
                Reload();
                SetStatus($"Parameter '{name}' deleted.");
            }
            catch (Exception ex) { SetStatus("Error: " + ex.Message); }
        }

        // ---- Helpers --------------------------------------------------

        private void Reload()
        {
            // Builds new view models for every group and parameter from a fresh read, so expansion
            // and selection state on the old ones is lost. Setting SelectedItem to null then
            // resets the rename box and the move target.
            var updated = SpfEngine.ReadSpf(_app);
            Groups.Clear();
            foreach (var g in updated)
                Groups.Add(new SpfGroupViewModel(g));
            SelectedItem = null;
            UpdateStatus();
            OnPropertyChanged(nameof(GroupNamesForMove));
        }

        private void UpdateStatus()
        {
            // Counts parameters across all groups; for example, groups holding 3 and 5 parameters
            // give "2 groups · 8 parameters".
            var totalParams = Groups.Sum(g => g.Parameters.Count);
            StatusText = $"{Groups.Count} groups · {totalParams} parameters";
            OnPropertyChanged(nameof(StatusText));
        }

        /// <summary>
        /// StatusText has no Set-backed setter, so the change is raised by hand here and in
        /// UpdateStatus.
        /// </summary>
        private void SetStatus(string msg)
        {
            StatusText = msg;
            OnPropertyChanged(nameof(StatusText));
        }
    }
}
