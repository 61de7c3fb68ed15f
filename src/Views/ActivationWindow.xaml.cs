/*
 * Code-behind for the activation window. It binds the view model, closes when the view model
 * raises RequestClose, drags the window from its title bar and opens hyperlinks outside the
 * add-in.
 */
using System.Diagnostics;
using System.Windows;
using System.Windows.Input;
using System.Windows.Navigation;
using Proper.SharedParameters.ViewModels;

namespace Proper.SharedParameters.Views;

public partial class ActivationWindow : Window
{
    public ActivationWindow(ActivationViewModel vm)
    {
        InitializeComponent();
        DataContext = vm;
        vm.RequestClose += Close;
    }

    private void TitleBar_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
    {
        DragMove();
    }

    private void Hyperlink_RequestNavigate(object sender, RequestNavigateEventArgs e)
    {
        // UseShellExecute lets the shell open the URL with its default handler instead of starting
        // it as a program. Handled stops further navigation handling.
        Process.Start(new ProcessStartInfo(e.Uri.AbsoluteUri) { UseShellExecute = true });
        e.Handled = true;
    }
}
