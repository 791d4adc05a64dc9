/*
 * Stand-in of the host shell: the source model (projects, envoys, nodes, binding keywords, palettes,
 * process service builders) and the compiler's message types, with only the members that src/
 * calls.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using System.Xml.Linq;
using NationalInstruments.Linking;
using NationalInstruments.SourceModel;
using NationalInstruments.SourceModel.Envoys;

namespace NationalInstruments.SourceModel
{
    public class BindingKeyword
    {
        public BindingKeyword(string namespaceName, string localName)
        {
            NamespaceName = namespaceName;
            LocalName = localName;
        }

        public string NamespaceName { get; }
        public string LocalName { get; }
        public override string ToString() => NamespaceName + ":" + LocalName;
    }

    public class ModelDefinitionTypePair { }

    public interface ITargetScopeService
    {
        IEnumerable<Envoy> Resolve(string name);
        IEnumerable<Envoy> Resolve(string name, ResolveOptions options);
    }

    /// <summary>A target's scope: resolves a name to the envoys of that name that it holds.</summary>
    public class TargetScopeService : ITargetScopeService
    {
        public IList<Envoy> Envoys { get; } = new List<Envoy>();
        public IEnumerable<Envoy> Resolve(string name) => Envoys.Where(e => e.Name == name);
        public IEnumerable<Envoy> Resolve(string name, ResolveOptions options) => Resolve(name);
    }

    public class Project
    {
        public bool IsDefault { get; set; }
        public IDictionary<string, Shell.IStorageTypeInfo> StorageTypes { get; } = new Dictionary<string, Shell.IStorageTypeInfo>();
        public IList<ITargetScopeService> Targets { get; } = new List<ITargetScopeService>();
        public Envoy DefaultComponent { get; set; }
        public Envoy SystemExplorerEnvoy { get; set; }
        public bool SystemExplorerOpen { get; set; }
        public IEnumerable<ITargetScopeService> GetTargets() => Targets;
    }

    public class Definition
    {
        public Envoy ReferencingEnvoy { get; set; }
    }

    public class Node
    {
        public Definition Definition { get; set; }
        public string SpecificKind { get; set; }
        public string NodeOverloadGroup { get; set; }
        public Node Owner { get; set; }
        public bool HasOwner => Owner != null;
    }

    public class Literal : Node { }

    public class MethodCall : Node
    {
        public MethodCall() { ElementServices = new ElementServices(this); }
        public string Target { get; set; }
        public string Facade { get; set; }
        public ElementServices ElementServices { get; }
    }

    public class ElementServices
    {
        private readonly Node _node;
        public ElementServices(Node node) { _node = node; }

        /// <summary>The nearest envoy, from the node's definition upwards, that has a target scope.</summary>
        public Envoy OwningNameScopingEnvoy()
        {
            var envoy = _node.Definition.ReferencingEnvoy;
            while (envoy != null && envoy.TargetScope == null)
                envoy = envoy.Parent;
            return envoy;
        }
    }

    public interface IPaletteFilter
    {
        bool FilterPaletteElement(string paletteBase, PaletteElement element);
    }

    public class PaletteElement
    {
        public string ElementId { get; set; }
        public PaletteElementCategory Parent { get; set; }
    }

    public class PaletteElementCategory : PaletteElement
    {
        public string UniqueId { get; set; }
        public ICollection<string> RequiredKeywords { get; } = new List<string>();
        public IList<PaletteElement> Children { get; } = new List<PaletteElement>();
    }

    /// <summary>
    /// Loads a palette from an embedded XML resource of the derived type's assembly: each Category
    /// element (Id, UniqueId, Keywords separated by spaces) holds Category and Item (Id) elements.
    /// </summary>
    public abstract class ResourcePaletteLoader
    {
        protected abstract string ResourcePath { get; }

        public PaletteElementCategory LoadPalette()
        {
            using (var stream = GetType().Assembly.GetManifestResourceStream(ResourcePath))
                return (PaletteElementCategory)Read(XElement.Load(stream), null);
        }

        private static PaletteElement Read(XElement element, PaletteElementCategory parent)
        {
            var id = (string)element.Attribute("Id");
            if (element.Name.LocalName != "Category")
                return new PaletteElement { ElementId = id, Parent = parent };
            var category = new PaletteElementCategory { ElementId = id, UniqueId = (string)element.Attribute("UniqueId"), Parent = parent };
            foreach (var keyword in ((string)element.Attribute("Keywords") ?? string.Empty).Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries))
                category.RequiredKeywords.Add(keyword);
            foreach (var child in element.Elements())
                category.Children.Add(Read(child, category));
            return category;
        }
    }

    [MetadataAttribute]
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ExportPaletteLoaderAttribute : ExportAttribute
    {
        public ExportPaletteLoaderAttribute(string palette) : base(typeof(ResourcePaletteLoader)) { Palette = palette; }
        public string Palette { get; }
    }
}

namespace NationalInstruments.SourceModel.Envoys
{
    public class Envoy
    {
        public string Name { get; set; }
        public Envoy Parent { get; set; }
        public Project Project { get; set; }
        public BindingKeyword ModelDefinitionType { get; set; }
        public AbstractPackageInformation PackageInformation { get; set; }
        public bool IsComponentDefinition { get; set; }
        public bool IsRepositoryManagerDefinition { get; set; }
        public ITargetScopeService TargetScope { get; set; }

        public AbstractPackageInformation GetOwningAbstractPackageInformation() => PackageInformation ?? Parent?.GetOwningAbstractPackageInformation();
        public Envoy GetSelfOrOwningComponentDefinition() => IsComponentDefinition ? this : Parent?.GetSelfOrOwningComponentDefinition();

        /// <summary>An envoy of a file-based definition has a referenced file service.</summary>
        public ReferencedFileService GetReferencedFileService() => ModelDefinitionType == null ? null : new ReferencedFileService(this);
    }

    public class ReferencedFileService
    {
        public ReferencedFileService(Envoy envoy) { Envoy = envoy; }
        public Envoy Envoy { get; }
    }

    public static class DefaultComponentHelpers
    {
        public static Envoy GetDefaultComponent(Project project) => project?.DefaultComponent;
    }

    public interface IProcessServiceBuilder
    {
        void Build(IProcessServiceBuilderHelper helper);
    }

    public interface IProcessServiceBuilderHelper
    {
        void RegisterService<TService, TKind>(TService service);
    }

    /// <summary>Keeps each registered service under its service type and target kind.</summary>
    public class ProcessServiceBuilderHelper : IProcessServiceBuilderHelper
    {
        private readonly Dictionary<Tuple<Type, Type>, object> _services = new Dictionary<Tuple<Type, Type>, object>();
        public void RegisterService<TService, TKind>(TService service) => _services[Tuple.Create(typeof(TService), typeof(TKind))] = service;

        public TService GetService<TService, TKind>()
        {
            _services.TryGetValue(Tuple.Create(typeof(TService), typeof(TKind)), out var service);
            return (TService)service;
        }
    }

    [MetadataAttribute]
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ProcessServiceBuilderAttribute : ExportAttribute
    {
        public ProcessServiceBuilderAttribute(string modelNamespace) : base(typeof(IProcessServiceBuilder)) { ModelNamespace = modelNamespace; }
        public string ModelNamespace { get; }
    }
}

namespace NationalInstruments.Linking
{
    public class AbstractPackageInformation
    {
        public string Name { get; set; }
    }

    public enum AutoResolveModes { None, AllowResolveBindings }

    public class ResolveOptions
    {
        public ResolveOptions(AutoResolveModes modes) { Modes = modes; }
        public AutoResolveModes Modes { get; }
    }

    public static class RepositoryManagerExtensions
    {
        public static bool IsUnderRepositoryManagerDefinition(this Envoy envoy)
        {
            for (var e = envoy; e != null; e = e.Parent)
                if (e.IsRepositoryManagerDefinition)
                    return true;
            return false;
        }
    }
}

namespace NationalInstruments.Desktop.SourceModel.DesignInformation
{
    public interface ICreateItemsInScopeRules
    {
        bool DisallowEditDocumentType(NationalInstruments.SourceModel.BindingKeyword modelDefinitionType, NationalInstruments.SourceModel.BindingKeyword overridingModelDefinitionType);
    }
}

namespace NationalInstruments.Desktop.SystemModel
{
    public class HostTargetKind { }
}

namespace NationalInstruments.VI.SourceModel
{
    public static class VirtualInstrument
    {
        public static readonly BindingKeyword ModelDefinitionTypeKeyword = new BindingKeyword("http://www.ni.com/VI", "VirtualInstrument");
    }

    public class PropertyNode : Node { }
}

namespace NationalInstruments.MocCommon.SourceModel
{
    public class DataAccessor : Node { }

    public interface IObjectOrientedFeatureSupport
    {
        bool IsObjectOrientedProgrammingSupported { get; }
    }
}

namespace NationalInstruments.ExternalCode.SourceModel
{
    public static class SharedLibraryDefinition
    {
        public static readonly BindingKeyword ModelDefinitionTypeKeyword = new BindingKeyword("http://www.ni.com/ExternalCode", "NationalInstruments.ExternalCode.SourceModel.SharedLibraryDefinition");
    }

    public interface IWhitelistDllCalls { }
}

namespace NationalInstruments.SystemDiagram.SourceModel
{
    public static class SystemExplorerEnvoyExtensions
    {
        public static Envoy FindOrCreateSystemExplorerEnvoy(this Project project) =>
            project.SystemExplorerEnvoy ?? (project.SystemExplorerEnvoy = new Envoy { Name = "SystemExplorer", Project = project });
    }
}

namespace NationalInstruments.Compiler.SemanticAnalysis
{
    public class MessageDescriptor
    {
        public MessageDescriptor(string dictionaryName, string messageKey)
        {
            DictionaryName = dictionaryName;
            MessageKey = messageKey;
        }

        public string DictionaryName { get; }
        public string MessageKey { get; }
    }

    public static class BuiltInMessageCategory
    {
        public const string DisallowedNodeError = "DisallowedNodeError";
    }
}

namespace NationalInstruments.Dfir
{
    using NationalInstruments.Compiler.SemanticAnalysis;
    using NationalInstruments.SourceModel;

    public enum MessageSeverity { Warning, Error }

    public class DfirMessage
    {
        public DfirMessage(MessageSeverity severity, string category, MessageDescriptor descriptor)
        {
            Severity = severity;
            Category = category;
            Descriptor = descriptor;
        }

        public MessageSeverity Severity { get; }
        public string Category { get; }
        public MessageDescriptor Descriptor { get; }
    }

    public interface ICompileNodeFilter
    {
        IEnumerable<DfirMessage> GetNodeErrorMessages(Node node);
    }
}

namespace NationalInstruments.CommonModel
{
    public interface IStringResourceProvider
    {
        System.Resources.ResourceManager Descriptions { get; }
        System.Resources.ResourceManager AttributeTitles { get; }
        Func<string, object, string> AttributeValuesTranslator { get; }
    }
}
