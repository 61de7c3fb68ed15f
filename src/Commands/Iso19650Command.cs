/*
 * Runs the ISO 19650 tool after the ProGate check. It checks the active document against the UK
 * requirements and shows the outcome for confirmation. Only after confirmation does it create and
 * bind what the check found lacking, then show what was applied.
 */
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Proper.SharedParameters.Models;
using Proper.SharedParameters.ViewModels;
using Proper.SharedParameters.Views;

namespace Proper.SharedParameters.Commands;

[Transaction(TransactionMode.Manual)]
public class Iso19650Command : IExternalCommand
{
    public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements) =>
        CommandGuard.Run("ISO 19650", () =>
        {
            CommandGuard.Trace("ISO 19650 started");
            return ProGate.IsOpen() ? Show(commandData) : Result.Cancelled;
        });

    // Kept apart from Execute so that the windows' types load only once the gate is open.
    private static Result Show(ExternalCommandData commandData)
    {
        var app = commandData.Application.Application;
        var doc = commandData.Application.ActiveUIDocument.Document;
        // The same records feed both the window and ApplyIso19650Missing, so what is applied is
        // what the user was shown.
        var records = BindingEngine.CheckIso19650Compliance(doc);

        var vm = new Iso19650ViewModel(records);
        new Iso19650Window(vm).ShowDialog();
        // Closing without confirming returns before ApplyIso19650Missing is called.
        if (!vm.Confirmed) return Result.Cancelled;

        var results = BindingEngine.ApplyIso19650Missing(doc, app, records);
        new Iso19650ResultWindow(new Iso19650ResultViewModel(results)).ShowDialog();
        return Result.Succeeded;
    }
}
