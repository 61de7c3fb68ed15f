/*
 * Registers the add-in's commands with Revit at startup. It hooks assembly resolution so DLLs
 * beside the add-in can load, makes sure a WPF Application object exists for the add-in's windows,
 * and then fills one ribbon panel with five push buttons. Each button points Revit at a command
 * class in this assembly and takes its icons from embedded resources. Shutdown does nothing.
 */
using System;
using System.IO;
using System.Reflection;
using System.Windows.Media.Imaging;
using Autodesk.Revit.UI;
using Proper.SharedParameters.Commands;
using Application = System.Windows.Application;
using ShutdownMode = System.Windows.ShutdownMode;

namespace Proper.SharedParameters;

public class App : IExternalApplication
{
    private static readonly string AddinDir = Path.GetDirectoryName(typeof(App).Assembly.Location)!;

    public Result OnStartup(UIControlledApplication application)
    {
        // Hooked first, so that any later failed load of a dependency placed next to this DLL
        // falls back to ResolveSiblingAssembly.
        AppDomain.CurrentDomain.AssemblyResolve += ResolveSiblingAssembly;

        // WPF allows one Application per domain, so one is created only when missing.
        // OnExplicitShutdown keeps it alive after the last add-in window closes; the default mode
        // would shut it down then.
        if (Application.Current == null)
            new Application { ShutdownMode = ShutdownMode.OnExplicitShutdown };

        try { application.CreateRibbonTab("Proper"); }
        catch (Autodesk.Revit.Exceptions.ArgumentException) { } // tab already exists — fine

        var p = application.CreateRibbonPanel("Proper", "Parameters");
        var assemblyPath = typeof(App).Assembly.Location;

        // Revit creates the class named by FullName, from the assembly at assemblyPath, when the
        // button is clicked. The "\n" splits the label over two lines.
        p.AddItem(new PushButtonData("SpfEditor", "SPF\nEditor",
            assemblyPath, typeof(SpfEditorCommand).FullName)
        {
            LargeImage = Icon("icon-spf-32.png"),
            Image      = Icon("icon-spf-16.png"),
            ToolTip    = "Edit shared parameter files"
        });
        p.AddSeparator();

        p.AddItem(new PushButtonData("BindingAudit", "Binding\nAudit",
            assemblyPath, typeof(BindingAuditCommand).FullName)
        {
            LargeImage = Icon("icon-audit-32.png"),
            Image      = Icon("icon-audit-16.png"),
            ToolTip    = "Audit parameter bindings in the project"
        });
        p.AddSeparator();

        p.AddItem(new PushButtonData("BulkBind", "Bulk\nBind",
            assemblyPath, typeof(BulkBindCommand).FullName)
        {
            LargeImage = Icon("icon-bind-32.png"),
            Image      = Icon("icon-bind-16.png"),
            ToolTip    = "Bind shared parameters to multiple categories"
        });
        p.AddSeparator();

        p.AddItem(new PushButtonData("Iso19650", "ISO\n19650",
            assemblyPath, typeof(Iso19650Command).FullName)
        {
            LargeImage = Icon("icon-iso-32.png"),
            Image      = Icon("icon-iso-16.png"),
            ToolTip    = "Apply ISO 19650 naming to shared parameters"
        });
        p.AddSeparator();

        p.AddItem(new PushButtonData("Activate", "Activate",
            assemblyPath, typeof(LicenseCommand).FullName)
        {
            LargeImage = Icon("icon-activate-32.png"),
            Image      = Icon("icon-activate-16.png"),
            ToolTip    = "Enter your license key to unlock Proper Params Pro"
        });

        return Result.Succeeded;
    }

    public Result OnShutdown(UIControlledApplication application) => Result.Succeeded;

    private static Assembly? ResolveSiblingAssembly(object sender, ResolveEventArgs args)
    {
        var name = new AssemblyName(args.Name).Name;
        var path = Path.Combine(AddinDir, name + ".dll");

        return File.Exists(path) ? Assembly.LoadFrom(path) : null;
    }

    private static BitmapImage Icon(string name)
    {
        var stream = typeof(App).Assembly.GetManifestResourceStream("Proper.SharedParameters.icons." + name);
        var bmp    = new BitmapImage();

        bmp.BeginInit();
        bmp.StreamSource = stream;
        // OnLoad decodes the whole stream inside EndInit, which is why the stream can be disposed
        // right after. Freeze makes the image read-only so it can be shared across threads.
        bmp.CacheOption  = BitmapCacheOption.OnLoad;
        bmp.EndInit();
        bmp.Freeze();
        stream?.Dispose();

        return bmp;
    }
}
