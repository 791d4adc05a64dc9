/*
 * Stand-in of the host shell: the feature areas' command classes, tool window identifiers, service
 * interfaces and export attributes, with only the members that src/ calls.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Threading.Tasks;
using NationalInstruments.Composition;
using NationalInstruments.Core;
using NationalInstruments.Shell;
using NationalInstruments.SourceModel;
using NationalInstruments.SystemDiagram.SourceModel;

namespace NationalInstruments.Compiler
{
    public interface IFeedbackNodeSupport
    {
        bool IsFeedbackNodeSupported { get; }
    }
}

namespace NationalInstruments.ComponentEditor.SourceModel
{
    public static class SctFilterCommandHelper
    {
        public static readonly ICommandEx SctFilterToolBarCommand = new ShellRelayCommand("NI.ComponentEditor.SctFilterToolBar");
    }
}

namespace NationalInstruments.ContextualHelp
{
    public class DefaultOnlineHelpSupport
    {
        public virtual string OnlineHelpVersion => null;
        public virtual string OnlineHelpNamespace => null;
    }

    [MetadataAttribute]
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ExportOnlineHelpSupportAttribute : ExportAttribute
    {
        public ExportOnlineHelpSupportAttribute(double weight) : base(typeof(DefaultOnlineHelpSupport)) { Weight = weight; }
        public double Weight { get; }
    }
}

namespace NationalInstruments.Design
{
    public interface ITargetDialogSupport { }

    public static class SelectionConfigurationPaneWindowType
    {
        public static readonly Guid WindowId = new Guid("{0E9B1C2D-3F4A-4B5C-8D6E-7F8091A2B3C4}");
    }

    public static class DocumentConfigurationPaneWindowType
    {
        public static readonly Guid WindowId = new Guid("{1F0A2B3C-4D5E-4F60-9172-8394A5B6C7D8}");
    }

    public static class DynamicConfigurationPaneToolWindowType
    {
        public static readonly Guid WindowId = new Guid("{2A1B3C4D-5E6F-4071-82A3-94B5C6D7E8F9}");
    }

    public static class ConfigurationPaneCommands
    {
        public static readonly ICommandEx BehaviorGroupCommand = new ShellRelayCommand("NI.ConfigurationPane.BehaviorGroup");
    }
}

namespace NationalInstruments.MocCommon
{
    public static class TypeDefinitionCommands
    {
        public const string TypeDefinitionGroupUniqueId = "NI.TypeDefinition.Group";
        public const string CreateTypeDefinitionUniqueId = "NI.TypeDefinition.Create";
        public const string OpenTypeDefinitionUniqueId = "NI.TypeDefinition.Open";
        public const string DisconnectTypeDefinitionUniqueId = "NI.TypeDefinition.Disconnect";
    }
}

namespace NationalInstruments.MocCommon.Design
{
    public static class DataAccessorEditor
    {
        public static readonly ICommandEx FindTerminalsCommand = new ShellRelayCommand("NI.DataAccessor.FindTerminals");
    }

    public static class ControlReferenceCommands
    {
        public static readonly ICommandEx CreateControlReferenceCommand = new ShellRelayCommand("NI.ControlReference.Create");
        public static readonly ICommandEx CreateControlReferenceContextMenuCommand = new ShellRelayCommand("NI.ControlReference.CreateContextMenu");
        public static readonly ICommandEx CreatePanelReferenceCommand = new ShellRelayCommand("NI.ControlReference.CreatePanelReference");
    }

    public static class FixedPointConversionCommands
    {
        public static readonly ICommandEx ProfileMenuPath = new ShellRelayCommand("NI.FixedPoint.Profile");
        public static readonly ICommandEx ProfileMenuPathOnNode = new ShellRelayCommand("NI.FixedPoint.ProfileOnNode");
        public static readonly ICommandEx ShowNumericTypeCommand = new ShellRelayCommand("NI.FixedPoint.ShowNumericType");
    }
}

namespace NationalInstruments.NativeTarget
{
    public static class AdvancedCommands
    {
        public static readonly ICommandEx LaunchMax = new ShellRelayCommand("NI.Advanced.LaunchMax");
    }
}

namespace NationalInstruments.NativeTarget.Runtime
{
    public interface IAutomaticErrorHandlingProductDefault
    {
        bool AutomaticErrorHandlingProductDefault { get; }
    }
}

namespace NationalInstruments.PanelCommon.SourceModel
{
    public interface IFixedSizeArrayFeatureSupport
    {
        bool AreFixedSizeArraysSupported { get; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ExportFixedSizeArrayFeatureSupportAttribute : ExportAttribute
    {
        public ExportFixedSizeArrayFeatureSupportAttribute() : base(typeof(IFixedSizeArrayFeatureSupport)) { }
    }
}

namespace NationalInstruments.ProjectExplorer
{
    using NationalInstruments.ProjectExplorer.Design;

    public interface IProjectExplorerCustomization { }

    public interface IProjectExplorerInitialization
    {
        void OnProjectExplorerCreated(ProjectExplorerViewModel projectExplorerViewModel);
        IList<string> HiddenFilesAndFolders { get; }
        void OnValidateStateChanged(ProjectExplorerViewModel projectExplorerViewModel);
    }

    public static class ProjectExplorerCommands
    {
        public static readonly ICommandEx RemoveCommand = new ShellRelayCommand("NI.ProjectExplorer.Remove");
    }
}

namespace NationalInstruments.ProjectExplorer.Design
{
    public class ProjectExplorerViewModel { }
}

namespace NationalInstruments.Search
{
    public interface ISearchFeatureSet { }
}

namespace NationalInstruments.SystemDiagram.Design
{
    public static class DriverDetailsCommands
    {
        public static readonly ICommandEx Group = new ShellRelayCommand("NI.DriverDetails.Group");
    }

    public static class ToolbarCommands
    {
        public static readonly ICommandEx ShowSystemDiagram = new ShellRelayCommand("NI.Toolbar.ShowSystemDiagram");
        public static readonly ICommandEx ShowSystemExplorer = new ShellRelayCommand("NI.Toolbar.ShowSystemExplorer");
    }

    public static class CommonContextMenuCommands
    {
        public static readonly ICommandEx ShowInSystemDiagram = new ShellRelayCommand("NI.ContextMenu.ShowInSystemDiagram");
    }

    public static class SystemDiagramFeatureVisibility
    {
        public static bool Activated { get; set; } = true;
        public static bool IsActivated(ICompositionHost host) => Activated;
    }

    public static class SystemDiagramCommandHelpers
    {
        public static Task OpenSystemExplorerForNewProjectAsync(ICompositionHost host)
        {
            OpenSystemExplorerAndCleanup(host.GetSharedExportedValue<IDocumentManager>().ActiveProject);
            return Task.FromResult(0);
        }

        public static void OpenSystemExplorerAndCleanup(Project project)
        {
            project.FindOrCreateSystemExplorerEnvoy();
            project.SystemExplorerOpen = true;
        }
    }
}

namespace NationalInstruments.SystemDiagram.Launcher
{
    public static class WelcomeCardIdentifiers
    {
        public static readonly Guid CreateDiscoveredSystemWelcomeCardId = new Guid("{3C2D4E5F-6071-4182-93A4-B5C6D7E8F901}");
    }
}

namespace NationalInstruments.SystemManagement
{
    public interface IRemoteDiscoverySupport { }

    public interface IDiscoveryManager
    {
        Task EnsureFirstDiscoveryAsync(string hostName);
    }

    /// <summary>Records each host that a first discovery was started on.</summary>
    [Export(typeof(IDiscoveryManager))]
    public class DiscoveryManager : IDiscoveryManager
    {
        public IList<string> DiscoveredHosts { get; } = new List<string>();

        public Task EnsureFirstDiscoveryAsync(string hostName)
        {
            if (!DiscoveredHosts.Contains(hostName))
                DiscoveredHosts.Add(hostName);
            return Task.FromResult(0);
        }
    }
}

namespace NationalInstruments.TestPanel.Design
{
    public class TestPanelOptionsMessages
    {
        public string Message { get; set; }
        public string LinkText { get; set; }
        public Uri Url { get; set; }
    }

    public interface ITestPanelOptionsFilter
    {
        bool GetIsNodeSupported(string specificKind, out TestPanelOptionsMessages messages);
    }
}

namespace NationalInstruments.UserAccount.ClientAdapter
{
    public interface INiDotComProductServicesClient { }

    public interface IUserAccountClient { }

    public static class AvatarCommands
    {
        public static readonly ICommandEx SupportClick = new ShellRelayCommand("NI.Avatar.SupportClick");

        public static void OpenLink(ICompositionHost host, string link, ICommandParameter parameter) =>
            LaunchProductWebRequestHelpers.LaunchProductWebRequest(host, new Uri(link));
    }
}

namespace NationalInstruments.VI.Design
{
    public static class VIDocumentCommandUniqueIds
    {
        public const string OverloadGroupCommandUniqueId = "NI.VIDocument.OverloadGroup";
    }

    public static class VIDocument
    {
        public static bool StartOnDiagram { get; set; }
    }

    public static class NodeCommands
    {
        public static readonly ICommandEx SelectOverloadInstanceCommand = new ShellRelayCommand("NI.Node.SelectOverloadInstance");
        public static readonly ICommandEx SelectOverloadInstanceGroupCommand = new ShellRelayCommand("NI.Node.SelectOverloadInstanceGroup");
    }

    public class GetWaveformAttributeViewModel
    {
        public static readonly ICommandEx SetGetAllWaveformAttributes = new ShellRelayCommand("NI.Waveform.SetGetAllAttributes");
    }
}
