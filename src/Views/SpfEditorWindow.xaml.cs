/*
 * Binds the shared parameter file editor to its view model and copies the tree's selection into
 * it, because a TreeView's SelectedItem is read-only and cannot be bound two-way. Closing and
 * title-bar dragging work as in the other windows.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Proper.SharedParameters.ViewModels;

namespace Proper.SharedParameters.Views;

public partial class SpfEditorWindow : Window
{
    private readonly SpfEditorViewModel _vm;

    public SpfEditorWindow(SpfEditorViewModel vm)
    {
        InitializeComponent();
        _vm = vm;
        DataContext = vm;
        vm.RequestClose += Close;
    }

    private void TitleBar_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
    {
        DragMove();
    }

    private void SpfTree_SelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
    {
        _vm.SelectedItem = e.NewValue;
    }
}
