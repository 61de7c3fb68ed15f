/*
 * Binds the second bulk-bind step window to its view model, closes it on the view model's
 * RequestClose, and drags it from the title bar.
 */
using System.Windows;
using System.Windows.Input;
using Proper.SharedParameters.ViewModels;

namespace Proper.SharedParameters.Views;

public partial class BulkBindStep2Window : Window
{
    public BulkBindStep2Window(BulkBindStep2ViewModel vm)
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
