/*
 * Tests the common command wrapper. Each gated tool command returns Cancelled when no key is
 * stored and still leaves its start line in trace.log. CommandGuard.Run turns a thrown exception
 * into Result.Failed and writes the command name and the exception to error.log. Both logs are
 * read from a folder under the user's application data.
 */
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Proper.SharedParameters.Commands;
using Proper.SharedParameters.Models;

namespace Proper.SharedParameters.Tests;

public class CommandTests
{
    private static readonly string Profile = Path.Combine(
        Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "Proper");

    /// <summary>
    /// With no key stored the gate stops each tool command before its window, which can't open here
    /// and so would end in Result.Failed.
    /// </summary>
    [Theory]
    [InlineData(typeof(SpfEditorCommand), "SPF Editor")]
    [InlineData(typeof(BindingAuditCommand), "Binding Audit")]
    [InlineData(typeof(BulkBindCommand), "Bulk Bind")]
    [InlineData(typeof(Iso19650Command), "ISO 19650")]
    public void ToolCommand_WithNoKeyStored_IsCancelled(Type commandType, string name)
    {
        var command = (IExternalCommand)Activator.CreateInstance(commandType)!;
        var data = new ExternalCommandData(new UIApplication(Spf.Linked(Spf.Sample), new Document()));
        var message = string.Empty;

        Assert.Equal(Result.Cancelled, command.Execute(data, ref message, new ElementSet()));
        // Checking for "| " before the name ignores whatever the log writes earlier on the line.
        Assert.Contains($"| {name} started", File.ReadAllText(Path.Combine(Profile, "trace.log")));
    }

    [Fact]
    public void CommandGuard_LogsAnUnexpectedException_AndFails()
    {
        var result = CommandGuard.Run("Test command", () => throw new InvalidOperationException("boom 42"));

        Assert.Equal(Result.Failed, result);
        var log = File.ReadAllText(Path.Combine(Profile, "error.log"));
        // The command name is followed by a line break, then the exception's type and message.
        Assert.Contains("| Test command\nSystem.InvalidOperationException: boom 42", log);
    }
}
