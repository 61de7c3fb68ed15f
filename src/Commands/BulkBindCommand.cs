/*
 * Runs the two-step Bulk Bind tool after the ProGate check. Step 1 picks shared parameter
 * definitions and categories. Step 2 picks instance or type binding and a parameter group.
 * BindingEngine then tries every picked definition on every picked category and reports each pair
 * in a result window. The Step 1 view model is built once, outside the loop, so going back reopens
 * it with the earlier picks.
 */
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Proper.SharedParameters.Models;
using Proper.SharedParameters.ViewModels;
using Proper.SharedParameters.Views;

namespace Proper.SharedParameters.Commands;

[Transaction(TransactionMode.Manual)]
public class BulkBindCommand : IExternalCommand
{
    public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements) =>
        CommandGuard.Run("Bulk Bind", () =>
        {
            CommandGuard.Trace("Bulk Bind started");
            return ProGate.IsOpen() ? Show(commandData) : Result.Cancelled;
        });

    // Kept apart from Execute so that the windows' types load only once the gate is open.
    private static Result Show(ExternalCommandData commandData)
    {
        var app = commandData.Application.Application;
        var doc = commandData.Application.ActiveUIDocument.Document;
        var step1 = new BulkBindStep1ViewModel(SpfEngine.ReadSpf(app), CategoryList.ReadAllDefs(app), CategoryList.Curated);

        // Back on Step 2 shows Step 1 again, with its picks kept.
        while (true)
        {
            new BulkBindStep1Window(step1).ShowDialog();
            // Both flags are checked, so any way of closing Step 1 other than confirming ends the
            // command as Cancelled.
            if (!step1.Confirmed || step1.Cancelled) return Result.Cancelled;

            var defs = step1.GetSelectedDefs();
            var categories = step1.GetSelectedCategories();
            var step2 = new BulkBindStep2ViewModel(defs.Count, categories.Count);
            new BulkBindStep2Window(step2).ShowDialog();
            // A new Step 2 view model is built on each pass, so its choices are not kept across a
            // return to Step 1.
            if (step2.WentBack) continue;
            if (!step2.Confirmed) return Result.Cancelled;

            // Every definition is paired with every category: 2 definitions and 3 categories give
            // 6 results, each reported on its own.
            var results = BindingEngine.BindParameters(doc, app, defs, categories, step2.IsInstance, step2.SelectedGroup.Id);
            new BulkBindResultWindow(new BulkBindResultViewModel(results)).ShowDialog();
            return Result.Succeeded;
        }
    }
}
