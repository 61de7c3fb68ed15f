namespace Proper.SharedParameters.Models;

using Autodesk.Revit.DB;
using Autodesk.Revit.ApplicationServices;

/// <summary>Inspects and modifies shared parameter bindings within a Revit model.</summary>
public static class BindingEngine
{
    // ── Read bindings ─────────────────────────────────────────────────────────

    /// <summary>
    /// Returns a <see cref="BindingRecord"/> for each shared-parameter binding currently in scope.
    /// </summary>
    public static IReadOnlyList<BindingRecord> ReadAllBindings(Document doc)
    {
        // Every binding is copied out of the document's map first, so the records are built from a
        // complete snapshot of keys and bindings.
        var bindings = new List<(Definition Def, ElementBinding Bnd)>();
        var iter = doc.ParameterBindings.ForwardIterator();
        while (iter.MoveNext())
            bindings.Add((iter.Key, (ElementBinding)iter.Current));

        var records = new List<BindingRecord>();
        foreach (var (def, bnd) in bindings)
        {
            // Definitions that are not external (not from a shared parameter file) have no GUID
            // and are reported with a null Guid.
            var guid = def is ExternalDefinition ext ? ext.GUID : null as Guid?;
            // Any binding that is not an InstanceBinding is labelled "Type".
            string bindingType = bnd is InstanceBinding ? "Instance" : "Type";
            var cats = new List<string>();
            foreach (Category c in bnd.Categories)
                cats.Add(c.Name);
            var groupId = def.GetGroupTypeId();

            records.Add(new BindingRecord(
                Name: def.Name,
                Guid: guid,
                DataType: SpfEngine.SpecTypeDisplayName(def.GetDataType()),
                BindingType: bindingType,
                RevitGroup: groupId?.TypeId ?? "Unknown",
                Categories: cats
            ));
        }
        return records;
    }

    // ── Bind parameters ───────────────────────────────────────────────────────

    /// <summary>
    /// Binds each definition in <paramref name="defs"/> to every category in
    /// <paramref name="categories"/>. A pair already bound with the kind asked for (instance or
    /// type) is reported as "already exists" rather than an error; one bound with the other kind is
    /// rebound with the kind asked for.
    /// </summary>
    /// <param name="doc">The document to modify.</param>
    /// <param name="app">The Revit application instance.</param>
    /// <param name="defs">The shared parameter definitions to bind.</param>
    /// <param name="categories">The built-in categories to bind the parameters to.</param>
    /// <param name="isInstance">True for instance binding, false for type binding.</param>
    /// <param name="revitGroup">The Revit parameter group to display in.</param>
    public static IReadOnlyList<BindingOperationResult> BindParameters(
        Document doc,
        Application app,
        IReadOnlyList<ExternalDefinition> defs,
        IReadOnlyList<BuiltInCategory> categories,
        bool isInstance,
        ForgeTypeId revitGroup)
    {
        var results = new List<BindingOperationResult>();

        // Each parameter and category pair gets its own transaction, so a failure rolls back only
        // that pair. Assimilate merges the committed ones into a single undo step.
        using var tg = new TransactionGroup(doc, "Proper: Bulk Bind Parameters");
        tg.Start();

        foreach (var def in defs)
        foreach (var bic in categories)
        {
            var category = Category.GetCategory(doc, bic);
            // GetCategory returns null for a built-in category that this document lacks. That pair
            // is reported as a failure, and the other pairs still run.
            if (category == null)
            {
                results.Add(new BindingOperationResult(def.Name, bic.ToString(), false, false,
                    "Category not found in document"));
                continue;
            }

            using var t = new Transaction(doc, $"Bind {def.Name} → {category.Name}");
            t.Start();
            try
            {
                // If the category is already bound with the kind asked for, BindSingle changes
                // nothing and the pair is reported as a success with AlreadyExisted set.
                BindSingle(doc, app, def, category, isInstance, revitGroup, out bool already);
                t.Commit();
                results.Add(new BindingOperationResult(def.Name, category.Name, already, true, null));
            }
            catch (Exception ex)
            {
                t.RollBack();
                results.Add(new BindingOperationResult(def.Name, category.Name, false, false,
                    ex.Message));
            }
        }

        tg.Assimilate();
        return results;
    }

    private static void BindSingle(
        Document doc,
        Application app,
        ExternalDefinition def,
        Category category,
        bool isInstance,
        ForgeTypeId revitGroup,
        out bool alreadyExisted)
    {
        alreadyExisted = false;

        // Get existing binding if present
        ElementBinding? existingBinding = null;
        // The existing binding is found by definition name only, and the first match wins.
        var iter = doc.ParameterBindings.ForwardIterator();
        while (iter.MoveNext())
        {
            if (iter.Key.Name == def.Name)
            {
                existingBinding = (ElementBinding)iter.Current;
                break;
            }
        }

        CategorySet catSet;

        if (existingBinding != null)
        {
            // Check if category is already bound with the kind asked for
            foreach (Category c in existingBinding.Categories)
            {
                // Categories are compared by ElementId, not by name.
                if (c.Id == category.Id && (existingBinding is InstanceBinding) == isInstance)
                {
                    alreadyExisted = true;
                    return;
                }
            }
            // Add the category (a set keeps it once) and re-insert with the kind asked for
            catSet = existingBinding.Categories;
            catSet.Insert(category);
        }
        else
        {
            catSet = app.Create.NewCategorySet();
            catSet.Insert(category);
        }

        ElementBinding newBinding = isInstance
            ? app.Create.NewInstanceBinding(catSet)
            : app.Create.NewTypeBinding(catSet);

        // ReInsert replaces the binding that the name lookup found. Insert is used only when that
        // lookup found nothing. Either one returning false means the pair was not bound.
        bool bound;
        if (existingBinding != null)
        {
            bound = doc.ParameterBindings.ReInsert(def, newBinding, revitGroup);
        }
        else
        {
            bound = doc.ParameterBindings.Insert(def, newBinding, revitGroup);
        }
        if (!bound)
            throw new InvalidOperationException($"Revit did not bind '{def.Name}' to {category.Name}.");
    }

    // ── ISO 19650 compliance ──────────────────────────────────────────────────

    /// <summary>
    /// Checks the ISO 19650 UK sheet-level requirements against current bindings.
    /// </summary>
    public static IReadOnlyList<ComplianceRecord> CheckIso19650Compliance(Document doc)
    {
        var records = new List<ComplianceRecord>();

        // Build a lookup from parameter name → (guid, binding)
        var allBindings = new List<(string Name, Guid Guid, ElementBinding Binding)>();
        var iter = doc.ParameterBindings.ForwardIterator();
        while (iter.MoveNext())
        {
            var def = iter.Key;
            // Only shared (external) definitions can satisfy a requirement.
            if (def is ExternalDefinition ext)
                allBindings.Add((def.Name, ext.GUID, (ElementBinding)iter.Current));
        }

        foreach (var req in Iso19650Standard.UkRequirements)
        {
            // Find by name (case-insensitive match)
            var match = allBindings.FirstOrDefault(p =>
                p.Name.Equals(req.ParameterName, StringComparison.OrdinalIgnoreCase));

            // FirstOrDefault on a value tuple yields (null, Guid.Empty, null) when nothing
            // matches, which is how a missing parameter is detected.
            if (match.Name == null && match.Guid == Guid.Empty && match.Binding == null)
            {
                records.Add(new ComplianceRecord(req.ParameterName, "Text",
                    ComplianceStatus.Missing, null));
                continue;
            }

            // Check binding is correct: Sheets category + Instance type
            bool boundToSheets = false;
            bool isCorrectBindingType = match.Binding is InstanceBinding;

            foreach (Category c in match.Binding.Categories)
            {
                if (c.BuiltInCategory == BuiltInCategory.OST_Sheets)
                {
                    boundToSheets = true;
                    break;
                }
            }

            // When both checks fail, only the Sheets message is reported.
            if (!boundToSheets || !isCorrectBindingType)
            {
                string issue = !boundToSheets
                    ? "Not bound to Sheets category"
                    : "Bound as Type, not Instance";
                records.Add(new ComplianceRecord(req.ParameterName, "Text",
                    ComplianceStatus.WrongBinding, issue));
            }
            else
            {
                records.Add(new ComplianceRecord(req.ParameterName, "Text",
                    ComplianceStatus.Present, null));
            }
        }

        return records;
    }

    /// <summary>
    /// Applies missing ISO 19650 parameters: creates shared parameter definitions,
    /// adds them to a dedicated "ISO 19650 - UK" shared parameter group, and binds
    /// them to the Sheets category as Instance bindings.
    /// </summary>
    public static IReadOnlyList<BindingOperationResult> ApplyIso19650Missing(
        Document doc,
        Application app,
        IReadOnlyList<ComplianceRecord> compliance)
    {
        // Both Missing and WrongBinding records are processed.
        var toFix = compliance
            .Where(c => c.Status != ComplianceStatus.Present)
            .ToList();

        var results = new List<BindingOperationResult>();
        using var tg = new TransactionGroup(doc, "Proper: Apply ISO 19650 Parameters");
        tg.Start();

        var sharedFile = app.OpenSharedParameterFile()
                         ?? throw new InvalidOperationException("No Shared Parameter File linked.");
        // The group and the definitions are written to the shared parameter file. That file is not
        // covered by the document's transactions, so a rollback does not remove them.
        var group = SpfEngine.FindGroup(sharedFile, Iso19650Standard.SpfGroupName)
                    ?? sharedFile.Groups.Create(Iso19650Standard.SpfGroupName);

        var sheetsCat = Category.GetCategory(doc, BuiltInCategory.OST_Sheets);

        foreach (var record in toFix)
        {
            // Compliance records take their names from this same requirement list, so the
            // exact-case match finds each one.
            var req = Iso19650Standard.UkRequirements
                .First(r => r.ParameterName == record.ParameterName);

            using var t = new Transaction(doc, $"Apply ISO 19650 param: {req.ParameterName}");
            t.Start();
            try
            {
                // An existing definition in the group is reused rather than created a second time.
                var def = SpfEngine.FindDef(group, req.ParameterName);
                if (def == null)
                {
                    var options = new ExternalDefinitionCreationOptions(req.ParameterName, req.SpecTypeId);
                    def = (ExternalDefinition)group.Definitions.Create(options);
                }

                // The binding is always an Instance binding to Sheets and is shown under the
                // Identity Data group.
                BindSingle(doc, app, def, sheetsCat!, isInstance: true,
                    GroupTypeId.IdentityData, out bool existing);

                t.Commit();
                results.Add(new BindingOperationResult(req.ParameterName, "Sheets",
                    existing, true, null));
            }
            catch (Exception ex)
            {
                t.RollBack();
                results.Add(new BindingOperationResult(req.ParameterName, "Sheets",
                    false, false, ex.Message));
            }
        }

        tg.Assimilate();
        return results;
    }
}
