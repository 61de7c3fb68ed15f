/*
 * Connects the audit window to its view model. The view model closes the window through
 * RequestClose, the close button closes it directly, and a press on the title bar drags it.
 */
using System.Windows;
using System.Windows.Input;
using Proper.SharedParameters.ViewModels;

namespace Proper.SharedParameters.Views;

public partial class BindingAuditWindow : Window
{
    public BindingAuditWindow(BindingAuditViewModel vm)
    {
        InitializeComponent();
        DataContext = vm;
        vm.RequestClose += Close;
    }

    private void TitleBar_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
    {
        DragMove();
    }

    private void Close_Click(object sender, RoutedEventArgs e)
    {
        Close();
    }
}
