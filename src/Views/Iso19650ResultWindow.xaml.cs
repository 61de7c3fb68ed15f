/*
 * Binds the naming result window to its view model, closes it on the view model's RequestClose,
 * and lets the title bar drag it around.
 */
using System.Windows;
using System.Windows.Input;
using Proper.SharedParameters.ViewModels;

namespace Proper.SharedParameters.Views;

public partial class Iso19650ResultWindow : Window
{
    public Iso19650ResultWindow(Iso19650ResultViewModel vm)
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
