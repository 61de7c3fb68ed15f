/*
 * Opens the activation window under CommandGuard, which logs the start and turns an exception into
 * Result.Failed. The command returns Succeeded however the window is closed.
 */
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Proper.SharedParameters.Models;
using Proper.SharedParameters.ViewModels;
using Proper.SharedParameters.Views;

namespace Proper.SharedParameters.Commands;

/// <summary>Opens the activation window. Never gated, so that a key can be entered.</summary>
[Transaction(TransactionMode.Manual)]
public class LicenseCommand : IExternalCommand
{
    public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements) =>
        CommandGuard.Run("Activate", () =>
        {
            CommandGuard.Trace("Activate started");
            new ActivationWindow(new ActivationViewModel()).ShowDialog();
            return Result.Succeeded;
        });
}
