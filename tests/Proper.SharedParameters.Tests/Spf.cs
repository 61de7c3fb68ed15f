using System.Runtime.CompilerServices;
using System.Text;
using Autodesk.Revit.ApplicationServices;

namespace Proper.SharedParameters.Tests;

/// <summary>Shared parameter files that the tests write, and the profile folder they run in.</summary>
internal static class Spf
{
    public const string FireRatingGuid = "3f2a6c1e-0d4b-4c1a-9f57-2b8e1d6a7c90";
    public const string WidthGuid = "8c1d2e3f-4a5b-4c6d-8e7f-9a0b1c2d3e4f";

    public const string Sample =
        "# This is a Revit shared parameter file.\n" +
        "# Do not edit manually.\n" +
        "*META\tVERSION\tMINVERSION\n" +
        "META\t2\t1\n" +
        "*GROUP\tID\tNAME\n" +
        "GROUP\t1\tIdentity\n" +
        "GROUP\t2\tDimensions\n" +
        "*PARAM\tGUID\tNAME\tDATATYPE\tDATACATEGORY\tGROUP\tVISIBLE\tDESCRIPTION\tUSERMODIFIABLE\tHIDEWHENNOVALUE\n" +
        "PARAM\t" + FireRatingGuid + "\tFire Rating\tTEXT\t\t1\t1\t\t1\t0\n" +
        "PARAM\t" + WidthGuid + "\tWidth\tLENGTH\t\t2\t1\t\t1\t0\n";

    /// <summary>ApplicationData (and so error.log, trace.log and the licence files) lies in a new folder.</summary>
    [ModuleInitializer]
    internal static void UseTemporaryProfile() =>
        Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Directory.CreateTempSubdirectory("proper-profile").FullName);

    public static string Write(string text, Encoding? encoding = null)
    {
        var path = Path.Combine(Directory.CreateTempSubdirectory("proper-spf").FullName, "shared.txt");
        File.WriteAllText(path, text, encoding ?? new UTF8Encoding(false));
        return path;
    }

    /// <summary>The Revit application with a file linked, as the SPF editor and the engines find it.</summary>
    public static Application Linked(string text) => new() { SharedParametersFilename = Write(text) };
}
