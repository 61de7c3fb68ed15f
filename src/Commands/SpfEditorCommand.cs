/*
 * Runs the shared parameter file editor after the ProGate check. It reads the groups of the file
 * linked to the Revit application and opens a modal editor. The editor is given the application,
 * those groups and the file's path.
 */
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Proper.SharedParameters.Models;
using Proper.SharedParameters.ViewModels;
using Proper.SharedParameters.Views;

namespace Proper.SharedParameters.Commands;

[Transaction(TransactionMode.Manual)]
public class SpfEditorCommand : IExternalCommand
{
    public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements) =>
        CommandGuard.Run("SPF Editor", () =>
        {
            CommandGuard.Trace("SPF Editor started");
            return ProGate.IsOpen() ? Show(commandData) : Result.Cancelled;
        });

    // Kept apart from Execute so that the window's types load only once the gate is open.
    private static Result Show(ExternalCommandData commandData)
    {
        var app = commandData.Application.Application;
        // ReadSpf throws InvalidOperationException when no file is linked, as the editor tests
        // show; CommandGuard then turns that into Result.Failed.
        var groups = SpfEngine.ReadSpf(app);
        new SpfEditorWindow(new SpfEditorViewModel(app, groups, app.SharedParametersFilename)).ShowDialog();
        return Result.Succeeded;
    }
}
