using Autodesk.Revit.UI;
using Proper.SharedParameters.Models;

namespace Proper.SharedParameters.Commands;

/// <summary>
/// The licence gate of the four tool commands. The Activate command is never gated.
/// </summary>
internal static class ProGate
{
    /// <summary>True when this install is licensed; otherwise tells the user to activate first.</summary>
    public static bool IsOpen()
    {
        if (LicenseService.IsLicensed()) return true;

        new TaskDialog("Proper Params")
        {
            MainInstruction = "Proper Params Pro needs activating.",
            MainContent = "Click the Activate button on the Proper tab and enter your license key."
        }.Show();
        return false;
    }
}
