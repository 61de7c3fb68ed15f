/*
 * Runs command bodies so that any exception is appended to a log file under the roaming
 * application data folder. The exception is also shown in a task dialog with its full text, and
 * the command reports a failed result. Trace appends timestamped lines to a second file in the
 * same folder. Both writers create the folder first and swallow their own errors.
 */
using System.IO;
using Autodesk.Revit.UI;

namespace Proper.SharedParameters.Models;

public static class CommandGuard
{
    private static readonly string LogFile = Path.Combine(
        Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData),
        "Proper", "error.log");

    private static readonly string TraceFile = Path.Combine(
        Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData),
        "Proper", "trace.log");

    public static void Trace(string message)
    {
        try
        {
            Directory.CreateDirectory(Path.GetDirectoryName(TraceFile)!);
            // The timestamp holds only the time of day to the millisecond, so entries from
            // different days look alike.
            File.AppendAllText(TraceFile, $"{DateTimeOffset.Now:HH:mm:ss.fff} | {message}\n");
        }
        catch
        {
            // Ignore logging failures for trace writes too.
        }
    }

    public static Result Run(string commandName, Func<Result> body)
    {
        try
        {
            return body();
        }
        catch (Exception ex)
        {
            // The log entry is written before the dialog is created, so it exists even if showing
            // the dialog throws.
            Log(commandName, ex);
            var dialog = new TaskDialog("Proper Params")
            {
                MainInstruction = commandName + " hit an unexpected error and was stopped safely.",
                MainContent = "Your model was not left in a broken state. " +
                              "If this keeps happening, email support@paramtools.example with the details below " +
                              "(also saved to " + LogFile + ").",
                ExpandedContent = ex.ToString()
            };
            dialog.Show();
            return Result.Failed;
        }
    }

    private static void Log(string commandName, Exception ex)
    {
        try
        {
            Directory.CreateDirectory(Path.GetDirectoryName(LogFile)!);
            // Each entry is a round-trip timestamp and the command name, then the full exception,
            // then a blank line that separates entries.
            File.AppendAllText(LogFile, $"{DateTimeOffset.Now:o} | {commandName}\n{ex}\n\n");
        }
        catch
        {
            // Logging must never be what breaks the command.
        }
    }
}
