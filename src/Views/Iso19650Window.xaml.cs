/*
 * Binds the naming window to its view model, closes it on the view model's RequestClose, and lets
 * the title bar drag it.
 */
using System.Windows;
using System.Windows.Input;
using Proper.SharedParameters.ViewModels;

namespace Proper.SharedParameters.Views;

public partial class Iso19650Window : Window
{
    public Iso19650Window(Iso19650ViewModel vm)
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
