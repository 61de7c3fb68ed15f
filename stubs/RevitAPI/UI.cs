// Stand-in for the Revit API (RevitAPIUI): what the host hands to an add-in, the ribbon and the task dialog.
using System.Windows.Media;
using Autodesk.Revit.DB;

namespace Autodesk.Revit.UI;

public enum Result { Failed = -1, Succeeded = 0, Cancelled = 1 }

public interface IExternalApplication
{
    Result OnStartup(UIControlledApplication application);
    Result OnShutdown(UIControlledApplication application);
}

public interface IExternalCommand
{
    Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements);
}

public class ExternalCommandData(UIApplication application)
{
    public UIApplication Application { get; } = application;
}

public class UIApplication(ApplicationServices.Application application, Document document)
{
    public ApplicationServices.Application Application { get; } = application;
    public UIDocument ActiveUIDocument { get; } = new(document);
}

public class UIDocument(Document document)
{
    public Document Document { get; } = document;
}

public class UIControlledApplication
{
    private readonly Dictionary<string, List<RibbonPanel>> _tabs = new();

    public void CreateRibbonTab(string tabName)
    {
        if (!_tabs.TryAdd(tabName, new List<RibbonPanel>()))
            throw new Exceptions.ArgumentException($"Tab '{tabName}' already exists.");
    }

    public RibbonPanel CreateRibbonPanel(string tabName, string panelName)
    {
        var panel = new RibbonPanel(panelName);
        _tabs[tabName].Add(panel);
        return panel;
    }

    public List<RibbonPanel> GetRibbonPanels(string tabName) => _tabs[tabName];
}

public class RibbonPanel(string name)
{
    public string Name { get; } = name;
    public List<PushButtonData> Items { get; } = new();

    public void AddItem(PushButtonData item) => Items.Add(item);
    /// <summary>
    /// Adds nothing in this stub, unlike Revit, which puts a separator between the panel's items.
    /// </summary>
    public void AddSeparator() { }
}

public class PushButtonData(string name, string text, string assemblyName, string className)
{
    public string Name { get; } = name;
    public string Text { get; } = text;
    public string AssemblyName { get; } = assemblyName;
    public string ClassName { get; } = className;
    public ImageSource? LargeImage { get; set; }
    public ImageSource? Image { get; set; }
    public string? ToolTip { get; set; }
}

/// <summary>With no screen, Show writes the dialog's title and texts to standard output.</summary>
public class TaskDialog(string title)
{
    public string? MainInstruction { get; set; }
    public string? MainContent { get; set; }
    public string? ExpandedContent { get; set; }

    /// <summary>
    /// Returns nothing in this stub, whereas Revit's Show returns the TaskDialogResult of the
    /// button pressed.
    /// </summary>
    public void Show() =>
        Console.WriteLine(string.Join(Environment.NewLine,
            new[] { title, MainInstruction, MainContent, ExpandedContent }.Where(t => !string.IsNullOrEmpty(t))));
}
