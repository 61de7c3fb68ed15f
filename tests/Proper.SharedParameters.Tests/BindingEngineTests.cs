/*
 * Tests BindingEngine on a Revit document: reading bindings, binding many definitions to many
 * categories as BulkBindCommand does, and checking and applying the UK ISO 19650 requirements as
 * Iso19650Command does. Each test links a shared parameter file built from Spf text and binds some
 * definitions through the document's ParameterBindings. It then runs the engine and checks both
 * the returned records and the bindings the document holds afterwards.
 */
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.DB;
using Proper.SharedParameters.Models;
using Proper.SharedParameters.ViewModels;

namespace Proper.SharedParameters.Tests;

public class BindingEngineTests
{
    /// <summary>
    /// Looks a definition up by name among all definitions of the linked file. Single throws if the
    /// name is absent or appears twice.
    /// </summary>
    private static ExternalDefinition Def(Application app, string name) =>
        CategoryList.ReadAllDefs(app).Single(d => d.Name == name).Def;

    /// <summary>
    /// Every binding made here goes into GroupTypeId.Data, which the reading test expects back as
    /// RevitGroup.
    /// </summary>
    private static void Bind(Application app, Document doc, Definition def, bool instance, params BuiltInCategory[] categories)
    {
        var set = app.Create.NewCategorySet();
        foreach (var bic in categories)
            set.Insert(Category.GetCategory(doc, bic)!);
        doc.ParameterBindings.Insert(def, instance ? app.Create.NewInstanceBinding(set) : app.Create.NewTypeBinding(set),
            GroupTypeId.Data);
    }

    [Fact]
    public void ReadAllBindings_GivesEachBindingsDetails()
    {
        var app = Spf.Linked(Spf.Sample);
        var doc = new Document();
        Bind(app, doc, Def(app, "Fire Rating"), false, BuiltInCategory.OST_Walls, BuiltInCategory.OST_StructuralColumns);
        Bind(app, doc, Def(app, "Width"), true, BuiltInCategory.OST_Doors);

        var records = BindingEngine.ReadAllBindings(doc);

        var fire = records.Single(r => r.Name == "Fire Rating");
        Assert.Equal((Guid.Parse(Spf.FireRatingGuid), "Text", "Type", GroupTypeId.Data.TypeId),
            (fire.Guid, fire.DataType, fire.BindingType, fire.RevitGroup));
        // Categories come back in the order they were given to the binding.
        Assert.Equal(["Walls", "Structural Columns"], fire.Categories);
        var width = new BindingRowViewModel(records.Single(r => r.Name == "Width"));
        // GuidShort is the start of the GUID followed by an ellipsis. The row's Categories
        // compares equal to the plain string "Doors" here, with one category bound.
        Assert.Equal(("8c1d2e3f…", "Length", "Instance", "Doors"),
            (width.GuidShort, width.DataType, width.BindingType, width.Categories));
    }

    [Fact]
    public void BulkBind_BindsNewPairs_ReportsExistingAndMissingCategories()
    {
        var app = Spf.Linked(Spf.Sample);
        // This document holds only Walls, Floors and Sheets, so the Doors pairs below fail, and
        // Doors is reported by its OST_ name.
        var doc = new Document(BuiltInCategory.OST_Walls, BuiltInCategory.OST_Floors, BuiltInCategory.OST_Sheets);
        Bind(app, doc, Def(app, "Fire Rating"), true, BuiltInCategory.OST_Walls);

        // Step 1 and Step 2 as BulkBindCommand joins them.
        var step1 = new BulkBindStep1ViewModel(SpfEngine.ReadSpf(app), CategoryList.ReadAllDefs(app), CategoryList.Curated);
        Assert.False(step1.NextCommand.CanExecute(null));
        foreach (var p in step1.Params) p.IsChecked = true;
        foreach (var c in step1.Categories.Where(c => c.Name is "Walls" or "Floors" or "Doors")) c.IsChecked = true;
        // Both parameters of the sample file and the three checked categories are counted.
        Assert.Equal("2 params · 3 categories", step1.Summary);
        step1.NextCommand.Execute(null);
        Assert.True(step1.Confirmed);
        var step2 = new BulkBindStep2ViewModel(step1.GetSelectedDefs().Count, step1.GetSelectedCategories().Count);
        // 2 definitions times 3 categories gives 6 operations.
        Assert.Equal(6, step2.OperationCount);

        // Step 2 is left at its defaults, which the checks below show to be Instance binding in
        // the Identity Data group.
        var results = BindingEngine.BindParameters(doc, app, step1.GetSelectedDefs(), step1.GetSelectedCategories(),
            step2.IsInstance, step2.SelectedGroup.Id);

        // Results run definition by definition, each over the categories in Step 1's list order.
        // Fire Rating on Walls is both AlreadyExisted and Success, because that pair was bound
        // before.
        Assert.Equal(
        [
            ("Fire Rating", "Walls", true, true, null),
            ("Fire Rating", "Floors", false, true, null),
            ("Fire Rating", "OST_Doors", false, false, "Category not found in document"),
            ("Width", "Walls", false, true, null),
            ("Width", "Floors", false, true, null),
            ("Width", "OST_Doors", false, false, "Category not found in document"),
        ], results.Select(r => (r.ParameterName, r.CategoryName, r.AlreadyExisted, r.Success, r.Error)));
        // Bound counts only new successes (Fire Rating on Floors, Width on Walls and Floors). The
        // already existing success is counted apart, and the 2 failures are the Doors pairs, so 3
        // + 1 + 2 = 6.
        Assert.Equal("3 bound · 1 already existed · 2 failed", new BulkBindResultViewModel(results).Summary);
        // A parameter that was already bound keeps its categories and gains the new one.
        var bindings = BindingEngine.ReadAllBindings(doc);
        Assert.Equal(["Walls", "Floors"], bindings.Single(b => b.Name == "Fire Rating").Categories);
        var width = bindings.Single(b => b.Name == "Width");
        // Width had no binding before, so it takes Step 2's defaults.
        Assert.Equal(("Instance", GroupTypeId.IdentityData.TypeId), (width.BindingType, width.RevitGroup));
        Assert.Equal(["Walls", "Floors"], width.Categories);
    }

    /// <summary>
    /// Group 3 holds the first four UK requirement names. Each PARAM line follows the *PARAM column
    /// order: GUID, name, TEXT, empty category, group 3, visible, empty description, modifiable,
    /// not hidden.
    /// </summary>
    private const string IsoGroup =
        "GROUP\t3\tISO 19650 - UK\n" +
        "PARAM\t0b6f2d4e-1a3c-4e5f-8a7b-9c0d1e2f3a4b\tOriginator\tTEXT\t\t3\t1\t\t1\t0\n" +
        "PARAM\t1c7a3e5f-2b4d-4f6a-9b8c-0d1e2f3a4b5c\tvolume / system\tTEXT\t\t3\t1\t\t1\t0\n" +
        "PARAM\t2d8b4f6a-3c5e-4a7b-8c9d-1e2f3a4b5c6d\tLevel / Location\tTEXT\t\t3\t1\t\t1\t0\n" +
        "PARAM\t3e9c5a7b-4d6f-4b8c-9d0e-2f3a4b5c6d7e\tType\tTEXT\t\t3\t1\t\t1\t0\n";

    [Fact]
    public void CheckIso19650Compliance_TellsPresentMissingAndWrongBindingApart()
    {
        var app = Spf.Linked(Spf.Sample + IsoGroup);
        var doc = new Document();
        Bind(app, doc, Def(app, "Originator"), true, BuiltInCategory.OST_Sheets);
        // Names match whatever their case.
        Bind(app, doc, Def(app, "volume / system"), true, BuiltInCategory.OST_Sheets, BuiltInCategory.OST_Views);
        // Level / Location lacks Sheets, and Type is on Sheets but as a type binding, so both are
        // expected as WrongBinding below.
        Bind(app, doc, Def(app, "Level / Location"), true, BuiltInCategory.OST_Walls);
        Bind(app, doc, Def(app, "Type"), false, BuiltInCategory.OST_Sheets);

        var records = BindingEngine.CheckIso19650Compliance(doc);

        // Records follow the order of Iso19650Standard.UkRequirements, not the order of the file
        // or of the bindings.
        Assert.Equal(Iso19650Standard.UkRequirements.Select(r => r.ParameterName), records.Select(r => r.ParameterName));
        Assert.Equal(
        [
            (ComplianceStatus.Present, null),
            (ComplianceStatus.Present, null),
            (ComplianceStatus.WrongBinding, "Not bound to Sheets category"),
            (ComplianceStatus.WrongBinding, "Bound as Type, not Instance"),
        ], records.Take(4).Select(r => (r.Status, r.CurrentIssue)));
        // The other eight requirements have no binding at all.
        Assert.All(records.Skip(4), r => Assert.Equal(ComplianceStatus.Missing, r.Status));
        var vm = new Iso19650ViewModel(records);
        // 2 present, 8 missing and 2 wrong binding make the 12 requirements; WrongBinding does not
        // count as present.
        Assert.Equal("2 of 12 present · 8 missing · 2 wrong binding", vm.Summary);
        // Rows[2] is Level / Location, whose issue text is carried into the preview.
        Assert.Equal("Will rebind (Not bound to Sheets category)", vm.Rows[2].ActionPreview);
    }

    [Fact]
    public void ApplyIso19650Missing_CreatesInTheIsoGroupAndBindsToSheetsAsInstance()
    {
        // Only Originator and Type are in the file, so the other ten must be created in group 3.
        var app = Spf.Linked(Spf.Sample + "GROUP\t3\tISO 19650 - UK\n" +
                             "PARAM\t0b6f2d4e-1a3c-4e5f-8a7b-9c0d1e2f3a4b\tOriginator\tTEXT\t\t3\t1\t\t1\t0\n" +
                             "PARAM\t3e9c5a7b-4d6f-4b8c-9d0e-2f3a4b5c6d7e\tType\tTEXT\t\t3\t1\t\t1\t0\n");
        var doc = new Document();
        // A parameter bound with the wrong kind is rebound as Instance.
        Bind(app, doc, Def(app, "Type"), false, BuiltInCategory.OST_Sheets);
        var records = BindingEngine.CheckIso19650Compliance(doc);
        var check = new Iso19650ViewModel(records);
        Assert.True(check.ApplyCommand.CanExecute(null));
        check.ApplyCommand.Execute(null);
        Assert.True(check.Confirmed);

        var results = BindingEngine.ApplyIso19650Missing(doc, app, records);

        // All 12 count as applied: Originator was defined but unbound, Type is rebound, and the
        // rest are created. None counts as already existed.
        Assert.Equal("12 applied · 0 already existed · 0 failed", new Iso19650ResultViewModel(results).Summary);
        // The definition already in the group is used, not written a second time.
        var iso = SpfEngine.ReadSpf(app).Single(g => g.Name == Iso19650Standard.SpfGroupName);
        Assert.Equal(Iso19650Standard.UkRequirements.Select(r => r.ParameterName).Order(), iso.Parameters.Select(p => p.Name).Order());
        Assert.All(iso.Parameters, p => Assert.Equal("Text", p.DataTypeName));
        // Originator keeps the GUID it had in the file.
        Assert.Equal(Guid.Parse("0b6f2d4e-1a3c-4e5f-8a7b-9c0d1e2f3a4b"), iso.Parameters[0].Guid);
        // Every binding in the document, Type's included, ends as an Instance binding in Identity
        // Data on Sheets alone.
        Assert.All(BindingEngine.ReadAllBindings(doc), b =>
            Assert.Equal(("Instance", GroupTypeId.IdentityData.TypeId, "Sheets"), (b.BindingType, b.RevitGroup, b.Categories.Single())));
        var recheck = new Iso19650ViewModel(BindingEngine.CheckIso19650Compliance(doc));
        Assert.Equal("12 of 12 present · 0 missing · 0 wrong binding", recheck.Summary);
        // With nothing missing or wrongly bound, Apply cannot run.
        Assert.False(recheck.ApplyCommand.CanExecute(null));
    }
}
