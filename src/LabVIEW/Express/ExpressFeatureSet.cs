/*
 * Tailors the host application to a narrower data-acquisition product by overriding feature-set
 * hooks that the shell calls. It removes or hides exports, commands, tool windows, storage types
 * and palette items. Three static whitelists of node kinds, overload groups and controls are read
 * from embedded text resources on first use; palette filtering and per-node error checking both
 * depend on them. Version text comes from constants, optionally replaced from the registry in the
 * static constructor. After the main window is created it can warn about low physical memory and
 * shut the application down when the measurement driver component is unavailable.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Primitives;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using System.Windows.Input;
using Microsoft.Win32;
using NationalInstruments;
using NationalInstruments.Composition;
using NationalInstruments.ComponentEditor.SourceModel;
using NationalInstruments.Compiler;
using NationalInstruments.ContextualHelp;
using NationalInstruments.Core;
using NationalInstruments.Core.IO;
using NationalInstruments.Design;
using NationalInstruments.Dfir;
using NationalInstruments.ExternalCode.SourceModel;
using NationalInstruments.LabVIEW.Application;
using NationalInstruments.LabVIEW.Express.Resources;
using NationalInstruments.Linking;
using NationalInstruments.MocCommon;
using NationalInstruments.MocCommon.Design;
using NationalInstruments.MocCommon.SourceModel;
using NationalInstruments.NativeTarget;
using NationalInstruments.ProjectExplorer;
using NationalInstruments.Search;
using NationalInstruments.Shell;
using NationalInstruments.SourceModel;
using NationalInstruments.SourceModel.Envoys;
using NationalInstruments.SystemDiagram.Design;
using NationalInstruments.SystemDiagram.SourceModel;
using NationalInstruments.SystemManagement;
using NationalInstruments.TestPanel.Design;
using NationalInstruments.UserAccount.ClientAdapter;
using NationalInstruments.VI.Design;
using NationalInstruments.VI.SourceModel;
using VirtualInstrument = NationalInstruments.VI.SourceModel.VirtualInstrument;

namespace NationalInstruments.LabVIEW.Express
{
    /// <summary>
    /// Feature set for LabVIEW.
    /// </summary>
    public class ExpressFeatureSet : ThemedLabVIEWApplicationFeatureSet, ITargetDialogSupport, ISearchFeatureSet, INiDotComProductServicesClient,
        IWhitelistDllCalls, IPaletteFilter, IRemoteDiscoverySupport, ISaveDialogCustomization, ITestPanelOptionsFilter, IExpressLogoutHelper, ICompileNodeFilter, IProjectExplorerCustomization
        , IUserAccountClient
    {
        /// <summary>
        /// The unique identifier for the product.
        /// </summary>
        public const string Identifier = "DAQExpress";
        /// <summary>
        /// Starts as InternalVersionString and is replaced in the static constructor when the
        /// registry supplies a VersionString value; VersionString and SplashScreenProductName both
        /// read it.
        /// </summary>
        private static readonly string _versionString;

        /// <summary>
        /// The version.
        /// </summary>
        public static readonly Version InternalVersion = new Version(3, 0, 0);

        /// <summary>
        /// The string version.
        /// </summary>
        public static readonly string InternalVersionString = "3.0".NotLocalized();

        /// <summary>
        /// Minimum memory requirement needed in GB.
        /// </summary>
        private const int MinimumMemoryRequirement = 4;

        /// <summary>
        /// The key used to contact the routing service.
        /// </summary>
        public const string RoutingServiceExpressKey = "<routing-service-key>";

        /// <summary>
        /// These three static sets stay null until InitializeAllowedElements fills them, and are
        /// then shared by every instance; the palette and node checks below read them directly, so
        /// that method must run first.
        /// </summary>
        private static HashSet<string> _allowedNodes;
        private static HashSet<string> _allowedControls;
        private static HashSet<string> _allowedOverloads;

        /// <summary>
        /// Gets the version.
        /// </summary>
        public static Version Version { get; }

        /// <summary>
        /// Gets the tool windows that are allowed in the application.
        /// </summary>
        public HashSet<Guid> AllowedToolWindows { get; } = new HashSet<Guid>(new[]
        {
            new Guid("{93F86101-6C34-42ED-8688-9D7C421B8A81}"),
            new Guid("{72562866-AA95-49b2-BE38-4C78FE7C2B1A}"),
            new Guid("{EF8E9C49-58C8-42F3-B808-8B7AE53B5293}"),
            new Guid("{5FF24AA0-3F64-4FDB-862B-D12100FB1E3D}"),
            new Guid("{C9565B10-A259-4877-AB9A-3D4419644166}"),
            new Guid("{7B4ED3BC-CF75-4994-9D5E-26A4BA71DB06}"),
            SelectionConfigurationPaneWindowType.WindowId,
            DocumentConfigurationPaneWindowType.WindowId,
            DynamicConfigurationPaneToolWindowType.WindowId
        });

        /// <summary>
        /// Use a constructor to tell this user host what identifier to use
        /// </summary>
        public ExpressFeatureSet() : base(new Guid("{57AA0363-1A84-4296-A0C7-34AD517B62E2}"), new ApplicationStartupInfo<ExpressFeatureSet>(Identifier, Version))
        {
            // On by default; the protected setter lets a derived feature set turn off the shutdown
            // that InitializeApplicationWindow performs when the driver component reports unmet
            // requirements.
            DisableLaunchIfDaqNotOperational = true;
            // Binds Ctrl+N to the add-new-file group command, which CreateApplicationContent also
            // places on the toolbar.
            InputBindings.Add(new KeyBinding(ShellCommands.AddNewFileGroupCommand, new KeyGesture(Key.N, ModifierKeys.Control)));
        }        

        /// <summary>
        /// The static constructor runs before any instance is built, so the Version passed to the
        /// base constructor above already includes any registry override.
        /// </summary>
        static ExpressFeatureSet()
        {
            Version = InternalVersion;
            _versionString = InternalVersionString;
            // If the key is absent, OpenSubKey returns null, the null-conditional reads give null,
            // and both version values keep their compiled defaults.
            using (var key = Registry.LocalMachine.OpenSubKey("SOFTWARE\\National Instruments\\DAQExpress\\CurrentVersion"))
            {
                // Version.TryParse returns false for null or text that is not a version, so only a
                // well-formed value such as "3.1.0" replaces InternalVersion.
                if (Version.TryParse(key?.GetValue("Version") as string, out Version result))
                {
                    Version = result;
                }

                // Any non-null string is accepted here, including an empty one, so the displayed
                // version can differ from the parsed Version.
                var versionString = key?.GetValue("VersionString") as string;
                if (!(versionString is null))
                {
                    _versionString = versionString;
                }
            }
        }

        /// <summary>
        /// Gets the product name as it should appear in the splash screen.
        /// </summary>
        public static string SplashScreenProductName => ProductDefinitionStrings.ApplicationName + " " + _versionString;

        /// <summary>
        /// Gets or sets whether the application should shut down at launch if DAQmx is not operational.
        /// </summary>
        protected bool DisableLaunchIfDaqNotOperational { get; set; }

        /// <inheritdoc />
        public override void InitializeApplication(PlatformApplication app)
        {
            // The whitelists are loaded right after base initialization so that later palette and
            // node queries find them filled.
            base.InitializeApplication(app);
            InitializeAllowedElements();

            // Starts the first device discovery on the local machine without awaiting it, so
            // startup continues while discovery runs.
            AsyncHelpers.IgnoreAwait(Host.GetSharedExportedValue<IDiscoveryManager>().EnsureFirstDiscoveryAsync("localhost"));
        }

        /// <inheritdoc />
        public override PlatformImage ApplicationIcon => ResourceHelpers.LoadBitmapImage(typeof(ExpressFeatureSet), "Resources/labview.ico");
        /// <inheritdoc />
        public override IEnumerable<ICommandEx> CommandsToRemove => new[]
        {
            // Remove new document and the item within the menu for it.
            // We disallow the creation of arbitrary files
            ShellCommands.NewDocument,
            DataAccessorEditor.FindTerminalsCommand,
            ProjectExplorerCommands.RemoveCommand,

            AdvancedCommands.LaunchMax,

            // Hide most driver-specific commands.
            DriverDetailsCommands.Group,
            DocumentCommands.ShowCompileWarnings,
            DocumentCommands.ShowDeploymentWarnings,
            ToolbarCommands.ShowSystemDiagram,
            CommonContextMenuCommands.ShowInSystemDiagram,
        };
        /// <inheritdoc />
        public override IEnumerable<string> CommandIdsToRemove => new string[0];
        /// <inheritdoc />
        public override IEnumerable<string> AvailableLanguages => LocalizationHelpers.GetAvailableCultures().Select(c => c.Name);

        /// <inheritdoc />
        public override FilterResult FilterExport(ComposablePartDefinition part, string exportIdentifier)
        {
            #region License specific Exports
            // Each identifier is compared in turn, and a match removes the export outright;
            // anything not listed falls through to the base filter at the end.
            if(exportIdentifier == "ProductLevel:Full") //UserInterfaceContributor Express Default
                return FilterResult.Removed;
            if(exportIdentifier == "{6C99C9B3-D84E-48AA-A3E6-44E5AFD96D94}") //Restricted Open Service Interop (non-standard OSI designator for .ctl file)
                return FilterResult.Removed;
            if(exportIdentifier == "{9C5A2F8B-F973-434C-BA81-D994D6AFD5F1}") //Open Service Interop Plugin
                return FilterResult.Removed;
            if(exportIdentifier == "ProductLevel:{E7AA78A5-FA8C-4396-B150-ED5E5E2A14CE}") //Http Enabled Online Help License
                return FilterResult.Removed;
            if(exportIdentifier == "ProductLevel:{741961C9-189E-43DF-BDD4-5E2AFA3A7014}") //HTTP Enabled Remote Diagnostics License
                return FilterResult.Removed;
            if(exportIdentifier == "{47C2972E-D1AD-445C-B168-CB61FFA094A7}") //RepoHelper Service
                return FilterResult.Removed;
            if(exportIdentifier == "{3E2022E7-1BDA-46A0-BFD6-828568F6B5BF}") //RepoHelper Service file generation mode
                return FilterResult.Removed;
            if(exportIdentifier == "{989BC40F-5590-4752-98B6-C5C490813990}") //Code Generation Support for Project
                return FilterResult.Removed;
            if(exportIdentifier == "{7C2C827F-4A93-404A-9C31-55E993F29671}") //Source File Interpreter
                return FilterResult.Removed;
            if(exportIdentifier == "{333BFD57-012D-4C42-8BFF-58B4F6ABD0E3}") //AGFormatWriter Export
                return FilterResult.Removed;
            if(exportIdentifier == "{AB3A5AD1-DEF4-4620-88FF-E50EB853CF09}") //Native License Generator
                return FilterResult.Removed;
            if(exportIdentifier == "{754FEC40-8FD2-4409-9C0E-BC037F35A3AE}") //Strict Include Translation Unit Assignment Settings Export
                return FilterResult.Removed;
            if(exportIdentifier == "{0A7D75B8-6132-4F4A-AD29-D4A81E5191BA}") //System diagram compile node inserter
                return FilterResult.Removed;
            if(exportIdentifier == "{8657F6D9-F091-4C05-9173-326F34A0DDB7}") //SearchExporter
                return FilterResult.Removed;
            if(exportIdentifier == "{F8D6F912-34FA-4E16-9805-FB19978D738D}") //Popup Menu
                return FilterResult.Removed;
            if(exportIdentifier == "{0452A22C-10A0-4F6E-BE76-CF7A62876CDB}") //Popup Toolbar
                return FilterResult.Removed;
            if(exportIdentifier == "{303E0CCB-ECA1-4D96-AC0E-F153FD5EC9E1}") //Data Monitoring Plugin
                return FilterResult.Removed;
            if(exportIdentifier == "{495AA1A8-C920-40F8-ABA2-A59C0AEC3910}") //Source Model Plugin
                return FilterResult.Removed;
            if(exportIdentifier == "{79A1B9F6-0139-4380-9763-8530E184B3F0}") //Dfir Plugin
                return FilterResult.Removed;
            if(exportIdentifier == "{BF2C02EB-0E19-4AD3-A912-F49D06F49705}") //Reference Removal Plugin
                return FilterResult.Removed;
            if(exportIdentifier == "{E613D64E-1EC9-401E-AA8C-6D1AC3E3252F}") //Text Target Plugin
                return FilterResult.Removed;
            #endregion
            // Only identifiers that matched none of the checks above reach the base class
            // decision.
            return base.FilterExport(part, exportIdentifier);
        }

        /// <inheritdoc />
        public override void FilterExportMetadata(string exportIdentifier, IDictionary<string, object> metadata)
        {
            // The base metadata is applied first so the assignments below overwrite any values the
            // base set for the same keys.
            base.FilterExportMetadata(exportIdentifier, metadata);

            if (exportIdentifier == "{8743E22D-704C-4944-94BB-70EE3793F561}" || // Remove MainRibbon so it does not show up in customize toolbar.
                exportIdentifier == "{00F06E12-B888-4854-BCDE-80399C8F4585}" || // Remove MainToolbar so it does not show up in customize toolbar.
                exportIdentifier == "{7D71B6C4-5E87-47C4-99DE-8A0AEA6B0D73}" ||
                exportIdentifier == "{9FB4B324-A39C-4301-8F98-0ADA5B8A04CA}" || // Hide FPGA Target Bitstream Compiler Settings          
                exportIdentifier == "{37844535-3C55-4211-AB4B-5BFE500D5E47}") // Hide Belt Tension Document
            {
                // Both flags are cleared together so these document types can neither be created
                // by the user nor edited from the project.
                metadata["UserCreatable"] = false;
                metadata["CanEditInProject"] = false;
            }

            // This identifier is also listed in AllowedToolWindows, so the tool window stays
            // allowed but is not shown in the application menu.
            if (exportIdentifier == "{5FF24AA0-3F64-4FDB-862B-D12100FB1E3D}")
                metadata["VisibleInApplicationMenu"] = VisibilityOption.Hidden;
            
            if (exportIdentifier == "{B9636140-1776-42FD-8D41-0A14B619073E}") // The weight of the Source File category
                metadata["Weight"] = 0.05;

            if (exportIdentifier == "{055D9DFB-D9A2-4347-A240-5CBC3225ECEE}") // The menu name of the VI document
                metadata["MenuName"] = ProductDefinitionStrings.VIDocument_MenuName;
        }

        /// <inheritdoc />
        public override FilterResult FilterLicensedExport(ComposablePartDefinition part, IEnumerable<string> licenseIdentifiers)
        {
            // A match accepts the export without consulting the base class; every other license
            // set goes to the base decision.
            if (licenseIdentifiers.Contains("{9C23D3B6-4526-4651-9815-13ED5BB616EB}")) // This is the placeholder License guid of an Unlicensed Export for LabVIEW Express
                return FilterResult.Accepted;
            return base.FilterLicensedExport(part, licenseIdentifiers);
        }

        /// <inheritdoc />
        public override string ApplicationDisplayName => ProductDefinitionStrings.ApplicationName;

        /// <inheritdoc />
        public override bool DefaultToSingleDirectoryProject => true;

        /// <inheritdoc/>
        public override bool DisplayLoadError(Exception exception, string fileName, bool isFileLoadError)
            => DisplayLoadErrorWithKnowledgeBaseForMissingFeature(Host, exception, fileName, isFileLoadError)
                || base.DisplayLoadError(exception, fileName, isFileLoadError);

        /// <inheritdoc/>
        public override bool UseSharedErrorFiles => false;

        /// <inheritdoc/>
        public override ICommandEx PrePresentCommand(ICommandEx command)
        {
            // The base result is ignored; the same command instance is returned after its weight
            // may have been adjusted.
            base.PrePresentCommand(command);
            ProcessInstrumentFrameworkDocumentCommand(ref command);
            return command;
        }

        /// <summary>
        /// Matches the DotSplit result of the command's UniqueId against fixed names and sets
        /// Weight; commands whose name is not listed keep their existing weight.
        /// </summary>
        private void ProcessInstrumentFrameworkDocumentCommand(ref ICommandEx command)
        {
            // order instrument framework document commands
            var name = DotSplit(command.UniqueId);
            // For example, a command resolving to "CounterInput" gets 0.025, which places it
            // numerically between AnalogOutput at 0.022 and CounterOutput at 0.026.
            switch (name)
            {
                case "AnalogInput":
                    command.Weight = 0.021;
                    break;
                case "AnalogOutput":
                    command.Weight = 0.022;
                    break;
                case "CounterInput":
                    command.Weight = 0.025;
                    break;
                case "CounterOutput":
                    command.Weight = 0.026;
                    break;
                case "DigitalInput":
                    command.Weight = 0.027;
                    break;
                case "DigitalOutput":
                    command.Weight = 0.028;
                    break;
                case "Encoder":
                    command.Weight = 0.04;
                    break;
                case "Dmm":
                    command.Weight = 0.05;
                    break;
                // Dmm and Vps share the weight 0.05, so their relative order is not set by this
                // method.
                case "Vps":
                    command.Weight = 0.05;
                    break;
            }
        }

        /// <summary>
        /// Returns the part of the text after its last dot, or the whole text when it has none.
        /// </summary>
        private static string DotSplit(string text)
        {
            return text.Substring(text.LastIndexOf('.') + 1);
        }

        /// <inheritdoc />
        public override bool CanExecuteCommand(ICommandEx command, object sender, object commandParameter, DocumentEditSite editSite, ref bool handled)
        {
            // This check and the SaveAll check below only change how the command is presented and
            // then fall through, so the later checks and the base class still decide whether it
            // can execute.
            if (command.UniqueId != null &&  // dotsplit doesn't handle null
                DotSplit(command.UniqueId).Equals("VirtualInstrument".NotLocalized()))
            {
                ((ICommandParameter)commandParameter).LabelTitle = ProductDefinitionStrings.VIDocument_MenuName;
            }

            // SaveAll is hidden but still reaches the remaining checks and the base result.
            if (command == ShellCommands.SaveAll)
            {
                ((ICommandParameter)commandParameter).Visible = false;
            }

            if (command.UniqueId != null && 
                DotSplit(command.UniqueId).Equals(LocalizationHelpers.NotLocalized("TypeDefinition")))
            {
                ((ICommandParameter)commandParameter).Visible = false;
                return false;
            }

            // NewDocument is also listed in CommandsToRemove; when it reaches this method it is
            // hidden, and its enabled state depends only on whether the active project is the
            // default one. It is compared with CommandHelpers.AreEqual rather than by reference,
            // unlike most of the other checks.
            if (CommandHelpers.AreEqual(command, ShellCommands.NewDocument))
            {
                ((BaseCommandParameter)commandParameter).Visible = false;
                // Returns without calling the base, so the base class has no say in this command.
                return !Host.GetSharedExportedValue<IDocumentManager>().ActiveProject.IsDefault;
            }

            if (command == NodeCommands.SelectOverloadInstanceCommand ||
                command == NodeCommands.SelectOverloadInstanceGroupCommand)
            {
                ((ICommandParameter)commandParameter).Visible = false;
                return false;
            }

            if (command.UniqueId == VIDocumentCommandUniqueIds.OverloadGroupCommandUniqueId)
            {
                ((ICommandParameter)commandParameter).Visible = false;
                return false;
            }

            if ( command.UniqueId == TypeDefinitionCommands.TypeDefinitionGroupUniqueId
                || command.UniqueId == TypeDefinitionCommands.CreateTypeDefinitionUniqueId
                || command.UniqueId == TypeDefinitionCommands.OpenTypeDefinitionUniqueId
                || command.UniqueId == TypeDefinitionCommands.DisconnectTypeDefinitionUniqueId
               )
            {
                ((ICommandParameter)commandParameter).Visible = false;
                return false;
            }

            if ( command == ControlReferenceCommands.CreateControlReferenceCommand
                || command == ControlReferenceCommands.CreateControlReferenceContextMenuCommand
                || command == ControlReferenceCommands.CreatePanelReferenceCommand)
            {
                ((ICommandParameter)commandParameter).Visible = false;
                return false;
            }

            // Compares only the last dot-separated segment of each string; for example an id
            // "A.B.C" matches a keyword whose text ends in ".C", regardless of the preceding
            // segments.
            if (command.UniqueId != null
                && command.UniqueId.Split('.').Last().Equals(SharedLibraryDefinition.ModelDefinitionTypeKeyword.ToString().Split('.').Last()))
            {
                ((ICommandParameter)commandParameter).Visible = false;
                return false;
            }

            if (command == FixedPointConversionCommands.ProfileMenuPath
                || command == FixedPointConversionCommands.ProfileMenuPathOnNode
                || command == FixedPointConversionCommands.ShowNumericTypeCommand
                || command == ShellCommands.AnnotateDocumentSettingsHeaderCommand)
            {
                ((ICommandParameter)commandParameter).Visible = false;
                return false;
            }

            if (command == GetWaveformAttributeViewModel.SetGetAllWaveformAttributes)
            {
                ((ICommandParameter)commandParameter).Visible = false;
                return false;
            }

            // The behavior group is hidden only when some item in the active selection is a
            // GetWaveformAttributeViewModel; with any other selection it falls through to the
            // base.
            if (command == ConfigurationPaneCommands.BehaviorGroupCommand 
                && editSite.ActiveSelection.FirstOrDefault(s => s is GetWaveformAttributeViewModel) != null)
            {
                ((ICommandParameter)commandParameter).Visible = false;
                return false;
            }

            // This command is disabled but its visibility is left unchanged.
            if (command == SctFilterCommandHelper.SctFilterToolBarCommand)
            {
                return false;
            }

            // Reached only by commands that no check above returned for.
            return base.CanExecuteCommand(command, sender, commandParameter, editSite, ref handled);
        }

        /// <inheritdoc />
        public override void ExecuteCommand(ICommandEx command, object sender, object commandParameter, DocumentEditSite editSite, ref bool handled)
        {
            // Each recognized command is handled here and sets handled, but the base
            // ExecuteCommand below is still called in every case and receives that flag.
            if (command == ShellCommands.Community)
            {
                LaunchProductWebRequestHelpers.LaunchProductWebRequest(Host, new Uri(ProductDefinitionStrings.CommunityURL));
                handled = true;
            }
            else if (command == AvatarCommands.SupportClick)
            {
                AvatarCommands.OpenLink(Host, ProductDefinitionStrings.SupportURL, commandParameter as ICommandParameter);
                handled = true;
            }
            else if (command == ShellCommands.AddFileToProject)
            {
                var documentManager = Host.GetSharedExportedValue<IDocumentManager>();
                // Adds an unnamed document to the active project, using the first storage type the
                // project lists.
                documentManager.AddDocument(string.Empty, true, documentManager.ActiveProject.StorageTypes.FirstOrDefault().Value, true);
                handled = true;
            }
            else if (CommandHelpers.AreEqual(command, ShellCommands.NewProject) && SystemDiagramFeatureVisibility.IsActivated(Host))
            {
                // New Project is taken over only when the system diagram feature is activated; the
                // system explorer is opened asynchronously without awaiting it.
                AsyncHelpers.IgnoreAwait(SystemDiagramCommandHelpers.OpenSystemExplorerForNewProjectAsync(Host));
                handled = true;
            }

            // Runs for handled and unhandled commands alike, so any base behavior that checks
            // handled decides whether to act again.
            base.ExecuteCommand(command, sender, commandParameter, editSite, ref handled);
        }

        /// <inheritdoc />
        public override void InitializeNewProjectFromCommandLine(Project project, CommandLineArguments arguments)
        {
            // The project is first set up by the base class and only then passed to the system
            // explorer helper.
            base.InitializeNewProjectFromCommandLine(project, arguments);
            SystemDiagramCommandHelpers.OpenSystemExplorerAndCleanup(project);
        }

        /// <inheritdoc />
        public override ProjectSaveFormat GetProjectSaveFormats(IStorageTypeInfo storageTypeInfo)
        {
            // Every storage type gets NoSave as its project save format, whatever storageTypeInfo
            // is.
            return ProjectSaveFormat.NoSave;
        }

        /// <inheritdoc />
        public override bool AllowStorageManager(IStorageTypeInfo storageTypeInfo)
        {
            // new Guid throws FormatException when UniqueId is not in GUID form, so such storage
            // managers make this method throw rather than return false.
            var storageTypeInfoGuid = new Guid(storageTypeInfo.UniqueId);

            var allowedStorageTypeInfoIds = new Guid[] { new Guid("{D0DB184B-DE37-4616-8C10-8FCB5D0F5665}") };
            // Exactly one storage type identifier is allowed; all others are rejected.
            return allowedStorageTypeInfoIds.Contains(storageTypeInfoGuid);
        }

        /// <inheritdoc />
        [ImportMany]
        // ReSharper disable once MemberCanBePrivate.Global
        public IEnumerable<Lazy<ICompositionComponentStatus>> CompositionComponentStatuses { get; set; }

        /// <inheritdoc />
        public override void InitializeApplicationWindow(PlatformVisual rootWindow)
        {
            base.InitializeApplicationWindow(rootWindow);

            if (!AutomationState.SuppressDialogs)
            {
                // totalMemory stays 0 when GlobalMemoryStatusEx fails, and 0 is below the minimum,
                // so the warning is still shown in that case.
                ulong totalMemory = 0;
                var memoryStatus = new MEMORYSTATUSEX();
                if (NativeMethods.GlobalMemoryStatusEx(memoryStatus))
                {
                    totalMemory = memoryStatus.ullTotalPhys;
                }

                // Bytes are converted to GiB and rounded before comparing: 8589934592 bytes is 8
                // and passes, 3.6 GiB rounds to 4 and passes, 3.4 GiB rounds to 3 and triggers the
                // warning.
                if (Math.Round(totalMemory / Math.Pow(2, 30)) < MinimumMemoryRequirement)
                {
                    // The box is queued on the dispatcher once the window has loaded so that it
                    // has a visible owner; its DoNotShow key lets the user suppress it later.
                    rootWindow.Window.Loaded += (sender, args) => rootWindow.Dispatcher.BeginInvoke(PlatformDispatcher.AsyncOperationAlwaysValid, new Action(() =>
                    {
                        new NIMessageBox
                        {
                            Owner = rootWindow.Window,
                            MessageBoxText = ProductDefinitionStrings.BelowMinimumMemoryRequirementWarning,
                            Caption = ProductDefinitionStrings.ApplicationName,
                            Button = NIMessageBoxButton.OK,
                            Icon = NIMessageBoxImage.Warning,
                            DoNotShowKeyType = typeof(ExpressFeatureSet),
                            DoNotShowKey = "MinimumSystemRequirementsWarning".NotLocalized()
                        }.Show();
                    }), nameof(InitializeApplicationWindow).NotLocalized());
                }
            }
            
            var shutDownAtLaunch = false;
            var componentStatusMessageTitle = string.Empty;
            var componentStatusMessage = string.Empty;

            // Only the first imported status is used, and a null status sends control to the
            // fallback file check below.
            var status = CompositionComponentStatuses.FirstOrDefault();
            if (status != null)
            {
                // Count() enumerates the imports again; extra implementations are only logged and
                // the first one still decides.
                if (CompositionComponentStatuses.Count() > 1)
                {
                    Log.ReportErrorInternal(1844826613u, "Multiple implementations of ICompositionComponentStatus imported in Express!");
                }

                var statusValue = status.Value;
                // Use the below logic to disable launching the app when DAQmx component specifically is not composable.
                if (DisableLaunchIfDaqNotOperational && statusValue.CompositionStatus == ComponentCompositionStatus.RequirementsNotMet)
                {
                    // Setting this flag leads to the shutdown dialog below, using the title and
                    // message supplied by the component status.
                    shutDownAtLaunch = true;

                    componentStatusMessageTitle = statusValue.MessageTitle;
                    componentStatusMessage = statusValue.Message;
                }
            } 
            else if (!LongPathFile.Exists(LongPath.GetDirectoryName(new Uri(Assembly.GetExecutingAssembly().CodeBase).LocalPath) + "\\AllowNoDAQHack".NotLocalized()))
            {
                // In case there is no dependency hook to DAQmx at all.
                shutDownAtLaunch = true;
                // Reached when no status component was imported and no file with the name checked
                // above sits in the directory of the executing assembly; the driver installation
                // error text is used.
                componentStatusMessageTitle = ProductDefinitionStrings.DAQmxInstallationErrorMessageTitle;
                componentStatusMessage = ProductDefinitionStrings.DAQmxInstallationErrorMessage;
            }

            // With dialogs suppressed by automation, neither the message nor the shutdown happens,
            // so the application keeps running even if the flag was set.
            if (!AutomationState.SuppressDialogs && shutDownAtLaunch)
            {
                rootWindow.Window.Loaded += (sender, args) => rootWindow.Dispatcher.BeginInvoke(PlatformDispatcher.AsyncOperationAlwaysValid, new Action(() =>
                {
                    new NIMessageBox
                    {
                        // The owner is the application's main window; the box is shown in the
                        // taskbar because the application exits right after it.
                        Owner = System.Windows.Application.Current.MainWindow,
                        MessageBoxText = componentStatusMessage,
                        Caption = componentStatusMessageTitle,
                        Button = NIMessageBoxButton.OK,
                        ShowInTaskbar = true,
                    }.Show();
                    // Runs after Show returns and ends the process with exit code -1.
                    System.Windows.Application.Current.Shutdown(-1);
                }), nameof(InitializeApplicationWindow).NotLocalized());
            }
        }

        /// <inheritdoc />
        public override bool AllowToolWindow(IToolWindowTypeInfo toolWindowInfo)
        {
            // All three conditions must hold: the base allows the window, its UniqueID parses as a
            // GUID, and the GUID is whitelisted or the window belongs to the guided-help document
            // type named here.
            return base.AllowToolWindow(toolWindowInfo) 
                && Guid.TryParse(toolWindowInfo.UniqueID, out var guid) 
                && (AllowedToolWindows.Contains(guid) || toolWindowInfo.AssociatedDocumentType.Equals(
                    "NationalInstruments.HtmlGuidedHelpFramework.Model.HtmlGuidedHelp".NotLocalized()));
        }

        /// <inheritdoc />
        public override string VersionString => _versionString;

        /// <inheritdoc />
        protected override string InitialDefaultProjectSaveDirectory => Environment.GetFolderPath(Environment.SpecialFolder.Personal);

        /// <inheritdoc />
        public bool SupportsMultipleTargets => true;

        /// <inheritdoc />
        public override ITargetScopeService SelectScopeForItems(Project project, IEnumerable<ModelDefinitionTypePair> modelDefinitionTypes, out bool isSupported)
        {
            // Uses the project's first target as the scope; a null project or a project without
            // targets yields null and reports the items as unsupported.
            var scope = project?.GetTargets().FirstOrDefault();
            isSupported = scope != null; // Express doesn't have a built-in set of supported items
            return scope;
        }

        /// <inheritdoc />
        public bool SupportsImport => true;

        /// <inheritdoc />
        public bool SupportsLinks => false;

        /// <inheritdoc />
        public bool SupportSearchProjectRoot => true;

        /// <inheritdoc />
        public string RoutingServiceClientKey => RoutingServiceExpressKey;

        /// <inheritdoc />
        public IEnumerable<string> AllowedDlls
        {
            // The iterator is re-run on each enumeration and yields the same fixed set of DLL
            // names every time.
            get
            {
                yield return "LabVIEW.dll".NotLocalized();
                yield return "nilvai_utf8.dll".NotLocalized();
                yield return "lvanlys.dll".NotLocalized();
                yield return "LV150000_BLASLAPACK.dll".NotLocalized();
                yield return "niSMTPClient.dll".NotLocalized();
                yield return "lvalarms.dll".NotLocalized();
                yield return "MScriptConsoleRT.dll".NotLocalized();
                yield return "kernel32.dll".NotLocalized();
            }
        }

        /// <inheritdoc />
        public bool FilterPaletteElement(string paletteBase, PaletteElement element)
        {
            // initialize allowed elements if not already done
            InitializeAllowedElements();

            // Elements in these three parent categories are never filtered, whatever palette they
            // are in, so they skip the whitelist checks below.
            var cat = element.Parent;
            if (cat != null)
            {
                // A true result means the element is filtered out; false keeps it.
                switch (cat.ElementId)
                {
                    case "NI.DAQ:PaletteCategory.PropertyRingsBD":
                    case "NI.DAQ:PaletteCategory.PropertyRingsFP":
                    case "NI.SystemDiagram:CategoryDefinition.Software":
                        return false;
                }
            }

            // Only the Panel, Diagram and SystemDiagram palettes are filtered; elements of any
            // other palette are kept.
            switch (paletteBase)
            {
                case "Panel":
                    return !AllowedInFrontPanelPalette(element);
                case "Diagram":
                    if (AllowedInBlockDiagramPalette(element))
                    {
                        return false; 
                    }
                    // A diagram element that is not whitelisted by itself is still kept when its
                    // parent category is an allowed overload group.
                    return !IsAllowedOverloadNode(element);
                case "SystemDiagram":
                    switch (element.ElementId)
                    {
                        // only hide these for now, others may be used in non-MAX cases
                        case "NI.SystemDiagram:CategoryDefinition.PCDevices":
                            // Only this one system-diagram category is filtered out; every other
                            // system-diagram element reaches the final return and is kept.
                            return true;
                    }
                    break;
            }

            return false;
        }

        /// <summary>
        /// Categories always pass, so the palette tree stays intact and only leaf items are checked
        /// against the control whitelist.
        /// </summary>
        private static bool AllowedInFrontPanelPalette(PaletteElement element)
        {
            if (element is PaletteElementCategory)
                return true;

            // Both tests compare element ids exactly or by substring; any id containing the
            // unplaced-item marker passes without being whitelisted.
            return _allowedControls.Contains(element.ElementId) || element.ElementId.Contains("NI.UnplacedItem");
        }

        private static bool AllowedInBlockDiagramPalette(PaletteElement element)
        {
            if (element is PaletteElementCategory)
                return true;

            return _allowedNodes.Contains(element.ElementId) || element.ElementId.Contains("NI.UnplacedItem");
        }

        /// <summary>
        /// An element counts as an allowed overload only when its parent exists, carries the
        /// "Overloads" keyword and has a UniqueId in the overloads whitelist.
        /// </summary>
        private bool IsAllowedOverloadNode(PaletteElement element)
        {
            var cat = element.Parent;
            return cat != null && cat.RequiredKeywords.Contains("Overloads") && _allowedOverloads.Contains(cat.UniqueId);
        }

        /// <inheritdoc />
        public bool SupportsRemoteDiscovery => false;

        /// <inheritdoc />
        public bool DisableCancel { get; private set; }

        /// <inheritdoc />
        public bool GetIsNodeSupported(string specificKind, out TestPanelOptionsMessages messages)
        {
            // Six specific measurement kinds are reported unsupported; every other kind is
            // reported supported with an empty messages object.
            var localMessages = new TestPanelOptionsMessages();
            if (specificKind == @"NI:Analysis:Measurement:FFT Spectrum (Mag-Phase) for 1 Chan.gvi" || // from NI_Tone_Measurements.lvlib
                specificKind == @"NI:Analysis:Measurement:FFT Spectrum (Mag-Phase) for N Chan.gvi" ||
                specificKind == @"NI:Analysis:Measurement:Single Tone Measurements 1 Chan.gvi" ||
                specificKind == @"NI:Analysis:Measurement:Single Tone Measurements N Chan.gvi" ||
                specificKind == @"NI:Analysis:Measurement:Multiple Tone Measurements 1 Chan.gvi" ||
                specificKind == @"NI:Analysis:Measurement:Multiple Tone Measurements N Chan.gvi")
            {
                localMessages.Message = ProductDefinitionStrings.TestPanel_UnsupportedNodeMessage;
                localMessages.LinkText = ProductDefinitionStrings.TestPanel_UnsupportedNodeMessage_LinkText;
                localMessages.Url = new Uri("http://kb.example/express.nsf/bycode/extxak");

                // The unsupported message, its link text and URL are returned together with false
                // so the caller can show them.
                messages = localMessages;
                return false;
            }

            // The out parameter is always assigned, so callers can read messages on either result.
            messages = localMessages;
            return true;
        }

        /// <summary>
        /// Adds the application's toolbar content.
        /// </summary>
        /// <param name="context"></param>
        public override void CreateApplicationContent(ICommandPresentationContext context)
        {
            base.CreateApplicationContent(context);

            // Separators are added only when the context is a CommandContentBuilder with a site
            // and a command content manager; other contexts get just the base content and the
            // system explorer button.
            var builder = context as CommandContentBuilder;
            if (builder != null && builder.Site != null && builder.Site.CommandContentManager != null)
            {
                using (PushedViewHelpers.AddDocumentManagerContent(context))
                using (context.AddGroup(ShellCommands.AddNewFileGroupCommand, DropDownButtonLayoutFactory.ForToolBar))
                {
                    // Separate the add new file group items at fixed weights.
                    context.Add(new ShellCommandInstance(CommandHelpers.SeparatorItem) { Weight = 0.19 });
                    // These fixed weights split the add-new-file group into sections, so items
                    // whose weights fall between two separators end up in the same section.
                    context.Add(new ShellCommandInstance(CommandHelpers.SeparatorItem) { Weight = 0.89 });
                    context.Add(new ShellCommandInstance(CommandHelpers.SeparatorItem) { Weight = 0.94 });
                }
            }
            // Added outside the builder check, so the system explorer command appears in every
            // context passed here.
            context.Add(ToolbarCommands.ShowSystemExplorer);
        }

        /// <summary>
        /// Closes the current project without allowing the user to cancel.
        /// </summary>
        public async Task BeginCloseProjectWithoutCancel()
        {
            // DisableCancel is true only while the close is awaited, so any cancel prompt raised
            // during that close sees the flag set.
            DisableCancel = true;
            await Host.GetSharedExportedValue<IDocumentManager>().CloseProjectAsync(true);
            DisableCancel = false;
        }

        /// <summary>
        /// Gets the error messages for the given node.
        /// </summary>
        /// <param name="node">The node for which to get the error messages.</param>
        /// <returns><see cref="IEnumerable{DfirMessage}"/></returns>
        public IEnumerable<DfirMessage> GetNodeErrorMessages(SourceModel.Node node)
        {
            // initialize the allowed element hashes if not already done
            InitializeAllowedElements();

            // An empty list means no error; at most one message is ever added.
            var errMsgs = new List<DfirMessage>();

            // Early return - Constants and DA nodes should not have any error messages.
            if (node is Literal || node is DataAccessor || node is PropertyNode)
                return errMsgs;

            // Literals, data accessors and property nodes have already returned above, so every
            // node reaching here is looked up through its definition's referencing envoy.
            var envoy = node.Definition.ReferencingEnvoy;

            // Early return - Supported functionality should not have any error messages.
            if (IsEnvoyInAnApprovedPackage(envoy))
                return errMsgs;

            // Early return - Node in the Node/Vi templates repository should not have any error message.
            if (envoy.IsUnderRepositoryManagerDefinition())
                return errMsgs;

            // Check if we have a broken methodcall
            var methodCall = node as SourceModel.MethodCall;
            // Method calls get extra checks: calls to a subVI at project level and calls that
            // cannot be resolved both return without an error.
            if (methodCall != null)
            {
                // find the owning envoy's target scope
                var targetScope = methodCall.ElementServices.OwningNameScopingEnvoy();
                
                // find the owning vi service 
                var owner = targetScope.TargetScope
                    .Resolve(methodCall.Target)
                    .Select(e => e.GetReferencedFileService())
                    .FirstOrDefault(rf => rf != null);

                // The owner is the first resolved element that has a referenced file service; if
                // none exists the comparison is false and checking continues.
                if (owner?.Envoy.ModelDefinitionType == VirtualInstrument.ModelDefinitionTypeKeyword)
                {
                    // If the call is pointing at a child vi, bail w/o error message.
                    var owningComponent = owner.Envoy.GetSelfOrOwningComponentDefinition();
                    // A null owning component or the project's default component means the subVI
                    // sits at project level, which produces no message.
                    if (owningComponent == null || owningComponent == DefaultComponentHelpers.GetDefaultComponent(envoy.Project)) // no error on project level for child vis
                        return errMsgs;
                }

                // resolve to see if the method call can be resolved
                if (!targetScope.TargetScope.Resolve(methodCall.Target,  new ResolveOptions(AutoResolveModes.AllowResolveBindings)).Any())
                {
                    // An unresolvable call returns here with no message instead of being checked
                    // against the whitelist.
                    return errMsgs;
                }
            }

            // For method calls with a non-empty Facade, the first ".Icon" is cut out of the kind
            // before lookup; for example "X.Icon.gvi" becomes "X.gvi".
            var nodeSpecificKind = node.SpecificKind;
            if (methodCall != null && !string.IsNullOrEmpty(methodCall.Facade))
            {
                var iconEndString = ".Icon".NotLocalized();
                var indexOfIconEndString = nodeSpecificKind.IndexOf(iconEndString, StringComparison.Ordinal);
                // The test is greater than zero, so a kind that begins with ".Icon" is left
                // unchanged.
                if (indexOfIconEndString > 0)
                {
                    nodeSpecificKind = nodeSpecificKind.Remove(indexOfIconEndString, iconEndString.Length);
                }
            }

            // Three checks are tried in order, and the first success allows the node: its own
            // kind, then its overload group, then its owner's kind.
            var isAllowed = _allowedNodes.Contains(nodeSpecificKind);
            if (!isAllowed)
            {
                // An empty or null overload group never matches, even if the whitelist file
                // contained such a line.
                isAllowed = !string.IsNullOrEmpty(node.NodeOverloadGroup) && _allowedOverloads.Contains(node.NodeOverloadGroup);
            }
            if (!isAllowed)
            {
                // Lets nodes nested in a whitelisted owner pass even when their own kind is not
                // listed.
                isAllowed = node.HasOwner && _allowedNodes.Contains(node.Owner.SpecificKind);
            }

            if (!isAllowed)
            {
                errMsgs.Add(ExpressUserMessage.NodeNotSupportedInMeasureDfirMessage);
            }

            return errMsgs;
        }

        /// <summary>
        /// This method checks if the envoy is in an approved package
        /// </summary>
        /// <param name="envoy">The Source model envoy object</param>
        /// <returns>True, if the owning package is an approved functionality</returns>
        private bool IsEnvoyInAnApprovedPackage(Envoy envoy)
        {
            // An envoy without owning package information is treated as not approved.
            var package = envoy.GetOwningAbstractPackageInformation();
            return package != null && ExpressPackageReferenceHelper.IsAnApprovedFunctionality(package);
        }

        /// <summary>
        /// Initializes the allowed nodes, overloads and controls
        /// </summary>
        private void InitializeAllowedElements()
        {
            // Each set is loaded only while it is null, so repeated calls from palette filtering
            // and node checks read each resource once.
            if (_allowedNodes == null)
                _allowedNodes = GetWhitelistedNodes();
            if (_allowedOverloads == null)
                _allowedOverloads = GetWhitelistedOverloads();
            if (_allowedControls == null)
                _allowedControls = GetWhitelistedControls();
        }

        /// <summary>
        /// This and the two readers below differ only in the embedded resource name; each returns a
        /// new set filled from that resource.
        /// </summary>
        internal static HashSet<string> GetWhitelistedOverloads()
        {
            var whitelistedOverloads = new HashSet<string>();
            ReadSupportedElements("NationalInstruments.LabVIEW.Express.Resources.SupportedOverloads.txt".NotLocalized(), whitelistedOverloads);

            return whitelistedOverloads;
        }

        internal static HashSet<string> GetWhitelistedNodes()
        {
            var whitelistedNodes = new HashSet<string>();
            ReadSupportedElements("NationalInstruments.LabVIEW.Express.Resources.SupportedNodes.txt".NotLocalized(), whitelistedNodes);

            return whitelistedNodes;
        }

        internal static HashSet<string> GetWhitelistedControls()
        {
            var whitelistedControls = new HashSet<string>();
            ReadSupportedElements("NationalInstruments.LabVIEW.Express.Resources.SupportedControls.txt".NotLocalized(), whitelistedControls);

            return whitelistedControls;
        }

        /// <summary>
        /// Fills the given set from an embedded text resource, one entry per line.
        /// </summary>
        private static void ReadSupportedElements(string resourceName, HashSet<string> elements)
        {
            // If the resource name is not found, GetManifestResourceStream returns null and the
            // StreamReader constructor throws ArgumentNullException.
            using (var sr = new StreamReader(Assembly.GetExecutingAssembly().GetManifestResourceStream(resourceName)))
            {
                var line = string.Empty;
                while ((line = sr.ReadLine()) != null)
                {
                    // Lines are trimmed, then blank lines and lines starting with "#" are skipped;
                    // for example "  Foo  " is added as "Foo", and duplicates collapse in the set.
                    var parsedLine = line.Trim();
                    if (!(string.IsNullOrEmpty(parsedLine) || parsedLine.StartsWith("#".NotLocalized(), StringComparison.Ordinal)))
                        elements.Add(parsedLine);
                }
            }
        }

        /// <inheritdoc/>
        public bool EnableFilterForUnsavedProjects => false;

        #region INiDotComProductServicesClient Implementation
        /// <summary>
        /// Gets the client name.
        /// </summary>
        public virtual string ClientName => ApplicationNameIdentifier;
        /// <summary>
        /// Gets the client code.
        /// </summary>
        public virtual string ClientCode => "<client-code>";
        /// <summary>
        /// Gets the key needed to contact the routing service.
        /// </summary>
        public virtual string ClientKeyOfRoutingService => RoutingServiceClientKey;
        /// <summary>
        /// Gets the list of required scopes.
        /// </summary>
        public virtual string ClientRequiredScopes => string.Empty;
        #endregion 

        /// <inheritdoc />
        public override void InitializePreferences(IPreferencesManager preferences)
        {
            // Base preferences are set up first, so IsSet below sees any stored user choice.
            base.InitializePreferences(preferences);

            // Change default to On Diagram if no user preference has been made.
            if (!preferences.IsSet("http://www.ni.com/LabVIEW.VI/StartOnDiagram"))
            {
                // Set only when the user has never set this preference, so an explicit user choice
                // is kept.
                VIDocument.StartOnDiagram = true; // Persist our default
            }
        }

        /// <inheritdoc />
        public override void ProjectLoadComplete(Project project)
        {
            // Every loaded project gets a system explorer envoy, created here when none exists
            // yet.
            base.ProjectLoadComplete(project);
            project.FindOrCreateSystemExplorerEnvoy();
        }
    }
}
