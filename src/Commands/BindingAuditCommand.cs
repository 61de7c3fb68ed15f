/*
 * Runs the Binding Audit tool. CommandGuard logs the start and turns an unexpected exception into
 * Result.Failed. If ProGate is open, the command reads every parameter binding of the active
 * document and lists them in a modal audit window. If the gate is closed, it returns
 * Result.Cancelled before any window type is touched.
 */
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Proper.SharedParameters.Models;
using Proper.SharedParameters.ViewModels;
using Proper.SharedParameters.Views;

namespace Proper.SharedParameters.Commands;

[Transaction(TransactionMode.Manual)]
public class BindingAuditCommand : IExternalCommand
{
    public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements) =>
        CommandGuard.Run("Binding Audit", () =>
        {
            CommandGuard.Trace("Binding Audit started");
            return ProGate.IsOpen() ? Show(commandData) : Result.Cancelled;
        });

    // Kept apart from Execute so that the window's types load only once the gate is open.
    private static Result Show(ExternalCommandData commandData)
    {
        var records = BindingEngine.ReadAllBindings(commandData.Application.ActiveUIDocument.Document);
        // ShowDialog blocks until the window closes, and its outcome is not read, so the command
        // succeeds however the window is closed.
        new BindingAuditWindow(new BindingAuditViewModel(records)).ShowDialog();
        return Result.Succeeded;
    }
}
