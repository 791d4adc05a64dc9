/*
 * Stand-in of the host shell: the shell's application, document manager, command classes, message
 * box, preferences pages, push-command content and launcher types, with only the members that src/
 * calls. What the real shell would show or open is recorded instead.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using NationalInstruments.Composition;
using NationalInstruments.Core;
using NationalInstruments.SourceModel;

namespace NationalInstruments.Shell
{
    public class PlatformApplication { }

    public class CommandLineArguments { }

    public enum ProjectSaveFormat { Default, NoSave }

    public interface IStorageTypeInfo
    {
        string UniqueId { get; }
    }

    public class StorageTypeInfo : IStorageTypeInfo
    {
        public StorageTypeInfo(string uniqueId) { UniqueId = uniqueId; }
        public string UniqueId { get; }
    }

    public interface IToolWindowTypeInfo
    {
        string UniqueID { get; }
        string AssociatedDocumentType { get; }
    }

    public class ToolWindowTypeInfo : IToolWindowTypeInfo
    {
        public ToolWindowTypeInfo(string uniqueId, string associatedDocumentType)
        {
            UniqueID = uniqueId;
            AssociatedDocumentType = associatedDocumentType;
        }

        public string UniqueID { get; }
        public string AssociatedDocumentType { get; }
    }

    public class DocumentEditSite
    {
        public IEnumerable<object> ActiveSelection { get; set; } = Enumerable.Empty<object>();
    }

    public interface ISaveDialogCustomization { }

    public interface IDocumentManager
    {
        Project ActiveProject { get; }
        void AddDocument(string name, bool addToProject, IStorageTypeInfo storageType, bool open);
        Task CloseProjectAsync(bool force);
    }

    /// <summary>Holds the active project and records the documents added to it.</summary>
    [Export(typeof(IDocumentManager))]
    public class DocumentManager : IDocumentManager
    {
        public Project ActiveProject { get; set; } = new Project { IsDefault = true };
        public IList<IStorageTypeInfo> AddedDocuments { get; } = new List<IStorageTypeInfo>();

        public void AddDocument(string name, bool addToProject, IStorageTypeInfo storageType, bool open) => AddedDocuments.Add(storageType);

        public Task CloseProjectAsync(bool force)
        {
            ActiveProject = null;
            return Task.FromResult(0);
        }
    }

    public static class ShellCommands
    {
        public static readonly ICommandEx NewDocument = new ShellRelayCommand("NI.Shell.NewDocument");
        public static readonly ICommandEx NewProject = new ShellRelayCommand("NI.Shell.NewProject");
        public static readonly ICommandEx SaveAll = new ShellRelayCommand("NI.Shell.SaveAll");
        public static readonly ICommandEx Community = new ShellRelayCommand("NI.Shell.Community");
        public static readonly ICommandEx AddFileToProject = new ShellRelayCommand("NI.Shell.AddFileToProject");
        public static readonly ICommandEx AddNewFileGroupCommand = new ShellRelayCommand("NI.Shell.AddNewFileGroup");
        public static readonly ICommandEx AnnotateDocumentSettingsHeaderCommand = new ShellRelayCommand("NI.Shell.AnnotateDocumentSettingsHeader");
    }

    public static class DocumentCommands
    {
        public static readonly ICommandEx ShowCompileWarnings = new ShellRelayCommand("NI.Document.ShowCompileWarnings");
        public static readonly ICommandEx ShowDeploymentWarnings = new ShellRelayCommand("NI.Document.ShowDeploymentWarnings");
    }

    /// <summary>Records each web request instead of opening a browser.</summary>
    public static class LaunchProductWebRequestHelpers
    {
        public static IList<Uri> Requests { get; } = new List<Uri>();
        public static void LaunchProductWebRequest(ICompositionHost host, Uri uri) => Requests.Add(uri);
    }

    public enum NIMessageBoxButton { OK }

    public enum NIMessageBoxImage { None, Warning }

    /// <summary>Records each box it is asked to show.</summary>
    public class NIMessageBox
    {
        public static IList<NIMessageBox> Shown { get; } = new List<NIMessageBox>();
        public object Owner { get; set; }
        public string MessageBoxText { get; set; }
        public string Caption { get; set; }
        public NIMessageBoxButton Button { get; set; }
        public NIMessageBoxImage Icon { get; set; }
        public Type DoNotShowKeyType { get; set; }
        public string DoNotShowKey { get; set; }
        public bool ShowInTaskbar { get; set; }
        public void Show() => Shown.Add(this);
    }

    public class CommandContentSite
    {
        public object CommandContentManager { get; set; }
    }

    /// <summary>Collects the commands placed in it, group commands included.</summary>
    public class CommandContentBuilder : ICommandPresentationContext
    {
        public CommandContentSite Site { get; set; }
        public IList<ICommandEx> Commands { get; } = new List<ICommandEx>();
        public void Add(ICommandEx command) => Commands.Add(command);

        public IDisposable AddGroup(ICommandEx group, object layout)
        {
            Commands.Add(group);
            return new EmptyScope();
        }
    }

    public sealed class EmptyScope : IDisposable
    {
        public void Dispose() { }
    }

    public static class PushedViewHelpers
    {
        public static IDisposable AddDocumentManagerContent(ICommandPresentationContext context) => new EmptyScope();
    }

    public static class DropDownButtonLayoutFactory
    {
        public static readonly object ForToolBar = new object();
    }

    public abstract class PushCommandContent
    {
        public virtual void CreateApplicationContent(ICommandPresentationContext context) { }
    }

    [MetadataAttribute]
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ExportPushCommandContentAttribute : ExportAttribute
    {
        public ExportPushCommandContentAttribute() : base(typeof(PushCommandContent)) { }
    }

    public interface IUserPreferencesPage { }

    public abstract class UserPreferencesProvider
    {
        [Import]
        public ICompositionHost Host { get; set; }
        public abstract string PreferencesPageName { get; }
        public abstract IUserPreferencesPage CreatePage();
    }

    [MetadataAttribute]
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ExportUserPreferencesAttribute : ExportAttribute
    {
        public ExportUserPreferencesAttribute() : base(typeof(UserPreferencesProvider)) { }
        public double Weight { get; set; }
    }

    public class AboutOptionsControl
    {
        public string Copyright { get; set; }
        public string CustomText { get; set; }
    }

    public class AboutOptionsControlPage : IUserPreferencesPage
    {
        public IApplicationFeatureSet FeatureSet { get; set; }
        public AboutOptionsControl AboutOptionsControl { get; } = new AboutOptionsControl();
    }
}

namespace NationalInstruments.Shell.Launcher
{
    public enum LauncherApplicationSpecificImage { ApplicationHeaderImage, ApplicationLogoMonochromeImage }

    public enum LauncherStringType { TileLongTitle, PageDescription }

    public static class CommonPageIdentifiers
    {
        public static readonly Guid LearningPageId = new Guid("{3B0C6A57-6D0E-4C21-9E0B-5B1C2A7F4E10}");
        public static readonly Guid ProjectsPageId = new Guid("{8F2E4D61-1A3B-4C5D-8E7F-90A1B2C3D4E5}");
    }

    /// <summary>The shell's defaults: no product images, colour or texts of its own.</summary>
    public abstract class BaseLauncherSetupService
    {
        public virtual PlatformImage GetApplicationSpecificImage(LauncherApplicationSpecificImage kind) => null;
        public virtual PlatformBrush ApplicationColor => null;
        public virtual string GetLauncherString(Guid pageId, LauncherStringType stringType) => null;
        public virtual bool ShowNetworkSystemsPage => true;
    }

    [MetadataAttribute]
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ExportSetupServiceAttribute : ExportAttribute
    {
        public ExportSetupServiceAttribute(double weight) : base(typeof(BaseLauncherSetupService)) { Weight = weight; }
        public double Weight { get; }
    }

    public class LauncherControl
    {
        public ICompositionHost Host { get; private set; }
        public static PlatformVisual Create(ICompositionHost host) => new PlatformVisual(new LauncherControl { Host = host });
    }
}

namespace NationalInstruments.Shell.Launcher.View
{
    public abstract class OrderedImageRetriever
    {
        public abstract IEnumerable<PlatformImage> Images { get; }
    }

    /// <summary>The embedded resources under one folder of a type's assembly, in name order.</summary>
    public class ResourceFolderImageRetriever : OrderedImageRetriever
    {
        private readonly Assembly _assembly;
        private readonly string _folder;

        public ResourceFolderImageRetriever(Type type, string folder)
        {
            _assembly = type.Assembly;
            _folder = folder + "/";
        }

        public override IEnumerable<PlatformImage> Images => _assembly.GetManifestResourceNames()
            .Where(n => n.StartsWith(_folder, StringComparison.Ordinal)).OrderBy(n => n, StringComparer.Ordinal)
            .Select(n => new PlatformImage(_assembly.GetManifestResourceStream(n)));
    }

    public class ApplicationImagePicker
    {
        private readonly OrderedImageRetriever _retriever;
        public ApplicationImagePicker(OrderedImageRetriever retriever) { _retriever = retriever; }
        public PlatformImage Image => _retriever.Images.FirstOrDefault();
    }
}
