/*
 * Tests the shared parameter file editor end to end. The view model's add, rename and move
 * commands, and SpfFileEditor's delete calls, each change the file on disk, and SpfEngine.ReadSpf
 * reads the change back. The checks also fix how new lines are placed and that GUIDs, line endings
 * and encoding are kept. They also check that a name not found gives an error and leaves the file
 * unchanged.
 */
using System.Text;
using Autodesk.Revit.ApplicationServices;
using Proper.SharedParameters.Models;
using Proper.SharedParameters.ViewModels;

namespace Proper.SharedParameters.Tests;

public class SpfEditorTests
{
    /// <summary>
    /// Opens the editor as SpfEditorCommand does, on the groups just read from the linked file.
    /// </summary>
    private static SpfEditorViewModel Open(Application app) =>
        new(app, SpfEngine.ReadSpf(app), app.SharedParametersFilename);

    [Fact]
    public void AddGroupAndParameter_AreWrittenToTheFile()
    {
        var app = Spf.Linked(Spf.Sample);
        var vm = Open(app);
        // The sample has two groups, Identity and Dimensions, with one parameter each.
        Assert.Equal("2 groups · 2 parameters", vm.StatusText);

        vm.NewGroupName = "Phasing";
        vm.AddGroupCommand.Execute(null);
        // The selected group is where Add Parameter puts the new parameter.
        vm.SelectedItem = vm.Groups.Single(g => g.Name == "Phasing");
        vm.NewParamName = "Stage";
        vm.SelectedDataType = vm.DataTypeOptions.Single(o => o.Display == "Integer");
        Assert.True(vm.AddParamCommand.CanExecute(null));
        vm.AddParamCommand.Execute(null);

        Assert.Equal("Parameter 'Stage' added to 'Phasing'.", vm.StatusText);
        var stage = Assert.Single(SpfEngine.ReadSpf(app).Single(g => g.Name == "Phasing").Parameters);
        Assert.Equal(("Stage", "Integer", "Phasing"), (stage.Name, stage.DataTypeName, stage.GroupName));
        // A new group takes the highest ID plus one, and its parameters name that ID.
        var text = File.ReadAllText(app.SharedParametersFilename);
        // Phasing gets ID 3 because the sample's highest group ID is 2. The surrounding line
        // breaks show that the line sits between existing lines.
        Assert.Contains("\nGROUP\t3\tPhasing\n", text);
        // INTEGER is the file word for the Integer option. After the name come the empty data
        // category, group 3, visible 1, empty description, modifiable 1 and not hidden 0.
        Assert.Contains($"\nPARAM\t{stage.Guid}\tStage\tINTEGER\t\t3\t1\t\t1\t0\n", text);
    }

    [Fact]
    public void NoLinkedFile_ReadSpfThrows_AndReadAllDefsIsEmpty()
    {
        // No shared parameter file is linked to a bare Application.
        var app = new Application();

        Assert.Throws<InvalidOperationException>(() => SpfEngine.ReadSpf(app));
        Assert.Empty(CategoryList.ReadAllDefs(app));
    }

    [Fact]
    public void RenameGroup_RenameParameter_MoveParameter_EditTheFileAndReload()
    {
        var app = Spf.Linked(Spf.Sample);
        var vm = Open(app);

        vm.SelectedItem = vm.Groups.Single(g => g.Name == "Identity");
        vm.EditName = "Safety";
        Assert.True(vm.RenameGroupCommand.CanExecute(null));
        vm.RenameGroupCommand.Execute(null);
        Assert.Equal("Group renamed 'Identity' → 'Safety'.", vm.StatusText);

        vm.SelectedItem = vm.Groups.Single(g => g.Name == "Safety").Parameters.Single();
        vm.EditName = "Fire Resistance";
        Assert.True(vm.RenameParamCommand.CanExecute(null));
        vm.RenameParamCommand.Execute(null);

        vm.SelectedItem = vm.Groups.Single(g => g.Name == "Safety").Parameters.Single();
        // The move list holds every group but the parameter's own, and its first entry is
        // preselected.
        Assert.Equal(["Dimensions"], vm.GroupNamesForMove);
        Assert.Equal("Dimensions", vm.MoveTargetGroup);
        vm.MoveParamCommand.Execute(null);
        Assert.Equal("'Fire Resistance' moved to group 'Dimensions'.", vm.StatusText);

        var groups = SpfEngine.ReadSpf(app);
        Assert.Equal(["Safety", "Dimensions"], groups.Select(g => g.Name));
        Assert.Empty(groups[0].Parameters);
        // The PARAM line stays where it was, with its GUID.
        Assert.Equal([("Fire Resistance", Guid.Parse(Spf.FireRatingGuid)), ("Width", Guid.Parse(Spf.WidthGuid))],
            groups[1].Parameters.Select(p => (p.Name, p.Guid)));
        // The view model reloads its groups from the file after the edits.
        Assert.Equal(["Safety", "Dimensions"], vm.Groups.Select(g => g.Name));
    }

    [Fact]
    public void DeleteParameterAndGroup_KeepTheOtherLinesAndTheEncoding()
    {
        // CRLF endings and UTF-16 with a byte order mark (Encoding.Unicode) make it visible
        // whether both are kept.
        var text = Spf.Sample.Replace("\n", "\r\n");
        var path = Spf.Write(text, Encoding.Unicode);

        SpfFileEditor.DeleteParameter(path, "Dimensions", "Width");
        // Deleting a group deletes its parameters too.
        SpfFileEditor.DeleteGroup(path, "Identity");

        var bytes = File.ReadAllBytes(path);
        // FF FE is the UTF-16 little-endian byte order mark.
        Assert.Equal(new byte[] { 0xFF, 0xFE }, bytes[..2]);
        // Only the Identity group line (ID 1) and both PARAM lines go: Width by DeleteParameter,
        // Fire Rating with its group.
        var expected = string.Join("\r\n", text.Split("\r\n").Where(l =>
            !l.StartsWith("GROUP\t1\t") && !l.StartsWith("PARAM\t")));
        Assert.Equal(expected, Encoding.Unicode.GetString(bytes[2..]));
        var group = Assert.Single(SpfEngine.ReadSpf(new Application { SharedParametersFilename = path }));
        Assert.Equal("Dimensions", group.Name);
        Assert.Empty(group.Parameters);
    }

    [Fact]
    public void WhatIsNotInTheFile_LeavesItAsItWas()
    {
        var app = Spf.Linked(Spf.Sample);
        var path = app.SharedParametersFilename;
        // The view model is given a group the file lacks, so renaming it meets the not-found case.
        var vm = new SpfEditorViewModel(app, [new SpfGroupRecord("Ghost", [])], path);

        vm.SelectedItem = vm.Groups.Single();
        vm.EditName = "Spirit";
        vm.RenameGroupCommand.Execute(null);

        Assert.Equal("Error: Group 'Ghost' not found in SPF.", vm.StatusText);
        // Width lives in Dimensions, not Identity, so this pair is not found.
        var error = Assert.Throws<ArgumentException>(() => SpfFileEditor.DeleteParameter(path, "Identity", "Width"));
        Assert.Equal("Parameter 'Width' in group 'Identity' not found in SPF.", error.Message);
        // The file reads back exactly as the sample, so neither failed call wrote to it.
        Assert.Equal(Spf.Sample, File.ReadAllText(path));
    }
}
