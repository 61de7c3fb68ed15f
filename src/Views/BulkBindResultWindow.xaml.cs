/*
 * Binds the bulk-bind result window to its view model, closes it when the view model raises
 * RequestClose, and lets a left-button press on the title bar drag it.
 */
using System.Windows;
using System.Windows.Input;
using Proper.SharedParameters.ViewModels;

namespace Proper.SharedParameters.Views;

public partial class BulkBindResultWindow : Window
{
    public BulkBindResultWindow(BulkBindResultViewModel vm)
    {
        InitializeComponent();
        DataContext = vm;
        vm.RequestClose += Close;
    }

    private void TitleBar_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
    {
        DragMove();
    }
}
