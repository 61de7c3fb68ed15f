// Stand-in for the Revit API: the application, which links the shared parameter file, and its factory.
namespace Autodesk.Revit.ApplicationServices
{
    using System.IO;
    using Autodesk.Revit.DB;

    public class Application
    {
        public string SharedParametersFilename { get; set; } = "";
        public Autodesk.Revit.Creation.Application Create { get; } = new();

        /// <summary>Reads the linked file afresh; null when no file is linked or it is missing.</summary>
        public DefinitionFile? OpenSharedParameterFile() =>
            File.Exists(SharedParametersFilename) ? new DefinitionFile(SharedParametersFilename) : null;
    }
}

namespace Autodesk.Revit.Creation
{
    using Autodesk.Revit.DB;

    public class Application
    {
        public CategorySet NewCategorySet() => new();
        public InstanceBinding NewInstanceBinding(CategorySet categories) => new(categories);
        public TypeBinding NewTypeBinding(CategorySet categories) => new(categories);
    }
}

namespace Autodesk.Revit.Attributes
{
    public enum TransactionMode { Manual, ReadOnly }

    [AttributeUsage(AttributeTargets.Class)]
    public class TransactionAttribute(TransactionMode mode) : Attribute
    {
        public TransactionMode Mode { get; } = mode;
    }
}

namespace Autodesk.Revit.Exceptions
{
    public class ArgumentException(string message) : System.ArgumentException(message);
}
