namespace Proper.SharedParameters.Models;

/// <summary>How a required ISO 19650 parameter stands in the project.</summary>
public enum ComplianceStatus
{
    Present,
    Missing,
    WrongBinding
}
