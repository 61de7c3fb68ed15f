// A short example that does Revit's part, as Revit can't be had here: it links the shared parameter
// file, starts the add-in through App.OnStartup and prints the buttons it added; given a button name,
// it creates that button's command class from its assembly and class names, as Revit does, and runs it.
// It needs Windows, since App.OnStartup and the windows need WPF.
using System.Reflection;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Proper.SharedParameters;

namespace RevitHost;

public static class Program
{
    [STAThread]
    public static int Main(string[] args)
    {
        if (args.Length == 0)
        {
            Console.Error.WriteLine("usage: RevitHost <shared-parameter-file> [SpfEditor|BindingAudit|BulkBind|Iso19650|Activate]");
            return 2;
        }

        var app = new Autodesk.Revit.ApplicationServices.Application { SharedParametersFilename = Path.GetFullPath(args[0]) };
        var ui = new UIControlledApplication();
        new App().OnStartup(ui);

        var buttons = ui.GetRibbonPanels("Proper").SelectMany(p => p.Items).ToList();
        foreach (var button in buttons)
            Console.WriteLine($"{button.Name}\t{button.ClassName}");
        if (args.Length < 2) return 0;

        var chosen = buttons.First(b => b.Name == args[1]);
        var command = (IExternalCommand)Assembly.LoadFrom(chosen.AssemblyName).CreateInstance(chosen.ClassName)!;
        var message = string.Empty;
        var result = command.Execute(new ExternalCommandData(new UIApplication(app, new Document())), ref message, new ElementSet());
        Console.WriteLine($"{chosen.Name}: {result}");
        return 0;
    }
}
