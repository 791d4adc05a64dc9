/*
 * Stand-in of the host shell: core platform types (commands, images, visuals, helpers), the
 * composition host and the base application feature set, with only the members that src/ calls.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Hosting;
using System.ComponentModel.Composition.Primitives;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using NationalInstruments.Composition;
using NationalInstruments.Shell;
using NationalInstruments.Shell.Launcher;
using NationalInstruments.SourceModel;

namespace NationalInstruments.Core
{
    public interface IApplicationFeatureSet { }

    public interface ICommandEx : ICommand
    {
        string UniqueId { get; }
        double Weight { get; set; }
    }

    public class ShellRelayCommand : ICommandEx
    {
        public ShellRelayCommand(string uniqueId) { UniqueId = uniqueId; }
        public string UniqueId { get; }
        public double Weight { get; set; }
        public event EventHandler CanExecuteChanged;
        public bool CanExecute(object parameter) => true;
        public void Execute(object parameter) { }
    }

    public class ShellCommandInstance : ShellRelayCommand
    {
        public ShellCommandInstance(ICommandEx command) : base(command.UniqueId) { Weight = command.Weight; }
    }

    public static class CommandHelpers
    {
        public static readonly ICommandEx SeparatorItem = new ShellRelayCommand("NI.Separator");
        public static bool AreEqual(ICommandEx a, ICommandEx b) => a?.UniqueId == b?.UniqueId;
    }

    public interface ICommandParameter
    {
        string LabelTitle { get; set; }
        bool Visible { get; set; }
    }

    public class BaseCommandParameter : ICommandParameter
    {
        public string LabelTitle { get; set; }
        public bool Visible { get; set; } = true;
    }

    public interface ICommandPresentationContext
    {
        void Add(ICommandEx command);
        IDisposable AddGroup(ICommandEx group, object layout);
    }

    public class PlatformImage
    {
        public PlatformImage(object image) { Image = image; }
        public object Image { get; }
        public static implicit operator PlatformImage(System.Windows.Media.ImageSource image) => new PlatformImage(image);
    }

    public class PlatformVisual
    {
        public static readonly PlatformVisual NullVisual = new PlatformVisual(null);
        private readonly object _visual;
        public PlatformVisual(object visual) { _visual = visual; }
        public System.Windows.Window Window => (System.Windows.Window)_visual;
        public PlatformDispatcher Dispatcher => new PlatformDispatcher(((System.Windows.Threading.DispatcherObject)_visual).Dispatcher);
    }

    public class PlatformDispatcher
    {
        public static readonly object AsyncOperationAlwaysValid = new object();
        private readonly object _dispatcher;
        public PlatformDispatcher(object dispatcher) { _dispatcher = dispatcher; }
        public void BeginInvoke(object validity, Action action, string name) => ((System.Windows.Threading.Dispatcher)_dispatcher).BeginInvoke(action);
    }

    public class PlatformBrush
    {
        private PlatformBrush(uint argb) { Argb = argb; }
        public uint Argb { get; }
        public static PlatformBrush Parse(string text) => new PlatformBrush(uint.Parse(text.TrimStart('#'), NumberStyles.HexNumber));
    }

    public static class ResourceHelpers
    {
        public static System.Windows.Media.Imaging.BitmapImage LoadBitmapImage(Type type, string path)
        {
            var image = new System.Windows.Media.Imaging.BitmapImage();
            image.BeginInit();
            image.StreamSource = type.Assembly.GetManifestResourceStream(path);
            image.EndInit();
            return image;
        }
    }

    public static class LocalizationHelpers
    {
        public static string NotLocalized(this string text) => text;
        public static IEnumerable<CultureInfo> GetAvailableCultures() => new[] { CultureInfo.GetCultureInfo("en") };
    }

    [MetadataAttribute]
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class BindsToKeywordAttribute : Attribute
    {
        public BindsToKeywordAttribute(string keyword) { Keyword = keyword; }
        public string Keyword { get; }
    }

    public static class AsyncHelpers
    {
        public static void IgnoreAwait(Task task) { }
    }

    public static class Log
    {
        public static void ReportErrorInternal(uint code, string message) => Console.Error.WriteLine(code + ": " + message);
    }

    public static class AutomationState
    {
        public static bool SuppressDialogs { get; set; }
    }

    public interface IPreferencesManager
    {
        bool IsSet(string key);
    }

    public class PreferencesManager : IPreferencesManager
    {
        private readonly HashSet<string> _setKeys;
        public PreferencesManager(params string[] setKeys) { _setKeys = new HashSet<string>(setKeys); }
        public bool IsSet(string key) => _setKeys.Contains(key);
    }

    public enum FilterResult { Accepted, Removed }

    public enum VisibilityOption { Visible, Hidden }
}

namespace NationalInstruments.Core.IO
{
    public static class LongPath
    {
        public static string GetDirectoryName(string path) => Path.GetDirectoryName(path);
    }

    public static class LongPathFile
    {
        public static bool Exists(string path) => File.Exists(path);
    }
}

namespace NationalInstruments.Composition
{
    public interface ICompositionHost
    {
        T GetSharedExportedValue<T>();
    }

    public class CompositionHost : ICompositionHost
    {
        public CompositionHost(ComposablePartCatalog catalog)
        {
            Container = new CompositionContainer(catalog);
            Container.ComposeExportedValue<ICompositionHost>(this);
        }

        public CompositionContainer Container { get; }
        public T GetSharedExportedValue<T>() => Container.GetExportedValue<T>();
    }

    public enum ComponentCompositionStatus { Composable, RequirementsNotMet }

    public interface ICompositionComponentStatus
    {
        ComponentCompositionStatus CompositionStatus { get; }
        string MessageTitle { get; }
        string Message { get; }
    }
}

namespace NationalInstruments.PlatformFramework.Resources
{
    public static class LocalizedStrings
    {
        public static string AboutOptionsControlPage_PreferencesPageName => "About";
    }
}

namespace NationalInstruments.LabVIEW.Application
{
    using NationalInstruments.Core;

    public class ApplicationStartupInfo
    {
        public ApplicationStartupInfo(string name, Version version) { Name = name; Version = version; }
        public string Name { get; }
        public Version Version { get; }
    }

    public class ApplicationStartupInfo<T> : ApplicationStartupInfo
    {
        public ApplicationStartupInfo(string name, Version version) : base(name, version) { }
    }

    /// <summary>
    /// The shell's base feature set: each hook keeps the shell's default behaviour.
    /// </summary>
    public abstract class ThemedLabVIEWApplicationFeatureSet : IApplicationFeatureSet
    {
        private readonly ApplicationStartupInfo _startupInfo;

        protected ThemedLabVIEWApplicationFeatureSet(Guid uniqueId, ApplicationStartupInfo startupInfo)
        {
            _startupInfo = startupInfo;
            ApplicationNameIdentifier = startupInfo.Name;
        }

        public string ApplicationNameIdentifier { get; }
        public ICompositionHost Host { get; set; }
        public IList InputBindings { get; } = new ArrayList();

        public virtual void InitializeApplication(PlatformApplication app) { }
        public virtual PlatformImage ApplicationIcon => null;
        public virtual IEnumerable<ICommandEx> CommandsToRemove => Enumerable.Empty<ICommandEx>();
        public virtual IEnumerable<string> CommandIdsToRemove => Enumerable.Empty<string>();
        public virtual IEnumerable<string> AvailableLanguages => Enumerable.Empty<string>();
        public virtual FilterResult FilterExport(ComposablePartDefinition part, string exportIdentifier) => FilterResult.Accepted;
        public virtual void FilterExportMetadata(string exportIdentifier, IDictionary<string, object> metadata) { }
        /// <summary>The shell holds no licences here, so a licensed export is removed.</summary>
        public virtual FilterResult FilterLicensedExport(ComposablePartDefinition part, IEnumerable<string> licenseIdentifiers) => FilterResult.Removed;
        public abstract string ApplicationDisplayName { get; }
        public virtual string ApplicationShortName => ApplicationDisplayName;
        public virtual bool DefaultToSingleDirectoryProject => false;
        public virtual bool DisplayLoadError(Exception exception, string fileName, bool isFileLoadError) => false;
        protected static bool DisplayLoadErrorWithKnowledgeBaseForMissingFeature(ICompositionHost host, Exception exception, string fileName, bool isFileLoadError) => false;
        public virtual bool UseSharedErrorFiles => true;
        public virtual ICommandEx PrePresentCommand(ICommandEx command) => command;
        public virtual bool CanExecuteCommand(ICommandEx command, object sender, object commandParameter, DocumentEditSite editSite, ref bool handled) => true;
        public virtual void ExecuteCommand(ICommandEx command, object sender, object commandParameter, DocumentEditSite editSite, ref bool handled) { }
        public virtual void InitializeNewProjectFromCommandLine(Project project, CommandLineArguments arguments) { }
        public virtual ProjectSaveFormat GetProjectSaveFormats(IStorageTypeInfo storageTypeInfo) => ProjectSaveFormat.Default;
        public virtual bool AllowStorageManager(IStorageTypeInfo storageTypeInfo) => true;
        public virtual void InitializeApplicationWindow(PlatformVisual rootWindow) { }
        public virtual bool AllowToolWindow(IToolWindowTypeInfo toolWindowInfo) => true;
        public virtual string VersionString => _startupInfo.Version?.ToString();
        protected virtual string InitialDefaultProjectSaveDirectory => Environment.CurrentDirectory;
        public virtual ITargetScopeService SelectScopeForItems(Project project, IEnumerable<ModelDefinitionTypePair> modelDefinitionTypes, out bool isSupported)
        {
            isSupported = true;
            return CreateDevSystem(project);
        }
        public virtual void InitializePreferences(IPreferencesManager preferences) { }
        public virtual void ProjectLoadComplete(Project project) { }
        public virtual void CreateApplicationContent(ICommandPresentationContext context) { }
        protected virtual ITargetScopeService CreateDevSystem(Project project) => project?.GetTargets().FirstOrDefault();
        public virtual PlatformVisual CreateLauncherControl() => LauncherControl.Create(Host);
    }
}
