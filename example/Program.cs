/*
 * The start: does the host shell's part. It composes the plug-in and the shell stand-in, prints
 * what each exported service gives, creates the feature set and calls its hooks. Arguments are
 * node kinds to check; with none, a few are taken.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Hosting;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using NationalInstruments.Compiler;
using NationalInstruments.Composition;
using NationalInstruments.ContextualHelp;
using NationalInstruments.Core;
using NationalInstruments.Desktop.SourceModel.DesignInformation;
using NationalInstruments.Desktop.SystemModel;
using NationalInstruments.Dfir;
using NationalInstruments.LabVIEW.Express;
using NationalInstruments.MocCommon.SourceModel;
using NationalInstruments.NativeTarget.Runtime;
using NationalInstruments.PanelCommon.SourceModel;
using NationalInstruments.ProjectExplorer;
using NationalInstruments.Shell;
using NationalInstruments.Shell.Launcher;
using NationalInstruments.SourceModel;
using NationalInstruments.SourceModel.Envoys;
using NationalInstruments.SystemManagement;
using NationalInstruments.TestPanel.Design;

internal static class Program
{
    /// <summary>
    /// Returns 0 when it runs to the end; an exception outside a Try wrapper ends the run instead.
    /// The feature set is created right after the host and before any service query, so once
    /// CreateFeatureSet has added it as IApplicationFeatureSet, any part importing that contract
    /// can be resolved.
    /// </summary>
    private static int Main(string[] args)
    {
        var host = CreateHost();
        var container = host.Container;
        var catalog = container.Catalog;
        var featureSet = CreateFeatureSet(host);

        Console.WriteLine("== Services");
        var messageTexts = container.GetExports<NationalInstruments.CommonModel.IStringResourceProvider, IDictionary<string, object>>().ToDictionary(p => (string)p.Metadata["ResourceDictionary"], p => p.Value.Descriptions);
        Console.WriteLine("message dictionaries: " + string.Join(", ", messageTexts.Keys));
        foreach (var loader in container.GetExports<ResourcePaletteLoader, IDictionary<string, object>>())
        {
            // Flatten counts categories as well as everything nested under them, so a palette of
            // one category with two elements counts 3.
            Console.WriteLine("palette " + loader.Metadata["Palette"] + ": " + Flatten(loader.Value.LoadPalette()).Count() + " elements");
        }
        var about = container.GetExportedValue<UserPreferencesProvider>();
        // The cast assumes CreatePage returns an AboutOptionsControlPage; any other page type
        // throws InvalidCastException.
        var page = (AboutOptionsControlPage)about.CreatePage();
        Console.WriteLine("preferences page " + about.PreferencesPageName + ": " + page.AboutOptionsControl.Copyright + " | " + page.AboutOptionsControl.CustomText);
        var launcher = container.GetExportedValue<BaseLauncherSetupService>();
        // ToString("X8") writes the ARGB value as eight hex digits with leading zeros, so
        // 0x0000FF00 prints as 0000FF00.
        Console.WriteLine("launcher colour #" + launcher.ApplicationColor.Argb.ToString("X8") + ", network systems page " + launcher.ShowNetworkSystemsPage);
        foreach (var pageId in new[] { CommonPageIdentifiers.LearningPageId, CommonPageIdentifiers.ProjectsPageId, NationalInstruments.SystemDiagram.Launcher.WelcomeCardIdentifiers.CreateDiscoveredSystemWelcomeCardId })
        {
            Console.WriteLine("launcher " + pageId + ": " + launcher.GetLauncherString(pageId, LauncherStringType.TileLongTitle) + " | " + launcher.GetLauncherString(pageId, LauncherStringType.PageDescription));
        }
        // Wrapped in Try so that a failure while getting the image prints its exception and the
        // run goes on; the value printed is only whether an image came back.
        Try("launcher header image", () => launcher.GetApplicationSpecificImage(LauncherApplicationSpecificImage.ApplicationHeaderImage) != null);
        var help = container.GetExportedValue<DefaultOnlineHelpSupport>();
        Console.WriteLine("online help " + help.OnlineHelpNamespace + " " + help.OnlineHelpVersion);
        Console.WriteLine("feedback nodes " + container.GetExportedValue<IFeedbackNodeSupport>().IsFeedbackNodeSupported
            + ", fixed-size arrays " + container.GetExportedValue<IFixedSizeArrayFeatureSupport>().AreFixedSizeArraysSupported
            + ", object-oriented " + container.GetExportedValue<IObjectOrientedFeatureSupport>().IsObjectOrientedProgrammingSupported
            + ", automatic error handling " + container.GetExportedValue<IAutomaticErrorHandlingProductDefault>().AutomaticErrorHandlingProductDefault);
        var pushed = new CommandContentBuilder();
        // A fresh builder collects what PushCommandContent adds, and only the number of its
        // commands is printed.
        container.GetExportedValue<PushCommandContent>().CreateApplicationContent(pushed);
        // HiddenFilesAndFolders is reported only as null ("none") or not null ("some"), so an
        // empty list also prints "some".
        Console.WriteLine("push command content: " + pushed.Commands.Count + " commands; hidden project files: " + (container.GetExportedValue<IProjectExplorerInitialization>().HiddenFilesAndFolders == null ? "none" : "some"));
        var services = new ProcessServiceBuilderHelper();
        // Every exported process service builder registers into the same helper, so the lookup on
        // the next line sees the services of all of them.
        foreach (var builder in container.GetExportedValues<IProcessServiceBuilder>())
            builder.Build(services);
        var rules = services.GetService<ICreateItemsInScopeRules, HostTargetKind>();
        foreach (var document in new[] { "NationalInstruments.MScript.TextCodeDocument.SourceModel.MScriptDefinition", "NationalInstruments.VI.SourceModel.VirtualInstrument" })
            Console.WriteLine("edit " + document + " on host: " + (rules.DisallowEditDocumentType(new BindingKeyword("http://www.ni.com/Model", document), null) ? "refused" : "allowed"));

        Console.WriteLine("== Feature set");
        // InitializeApplication runs before the display name, version and discovered hosts are
        // read, so the hosts listed are those DiscoveryManager recorded up to this point. The cast
        // relies on DiscoveryManager being the IDiscoveryManager export that CreateHost puts into
        // the catalog.
        featureSet.InitializeApplication(new PlatformApplication());
        Console.WriteLine(featureSet.ApplicationDisplayName + " " + featureSet.VersionString + " (" + ExpressFeatureSet.SplashScreenProductName + "); first discovery on " + string.Join(", ", ((DiscoveryManager)container.GetExportedValue<IDiscoveryManager>()).DiscoveredHosts));
        // The cast relies on DocumentManager being the IDocumentManager export, which CreateHost
        // adds to the catalog.
        var documents = (DocumentManager)container.GetExportedValue<IDocumentManager>();
        var project = documents.ActiveProject;
        var scope = new TargetScopeService();
        // Adding a target scope to the active project and putting the VI envoy in it gives each
        // node checked below a route through its Definition to a project and a target. A null
        // ActiveProject throws here.
        project.Targets.Add(scope);
        var vi = new Envoy { Name = "Main.gvi", TargetScope = scope, Project = project };
        // Each command-line argument is taken as one node kind; with no arguments, the three
        // default kinds are checked.
        foreach (var kind in args.Length > 0 ? args : new[] { "NI:Numeric:Add", "NI:Numeric:Power", "NI:Analysis:Measurement:Single Tone Measurements 1 Chan.gvi" })
        {
            var node = new Node { SpecificKind = kind, Definition = new Definition { ReferencingEnvoy = vi } };
            var errors = ((ICompileNodeFilter)featureSet).GetNodeErrorMessages(node).Select(m => m.Severity + " " + messageTexts[m.Descriptor.DictionaryName].GetString(m.Descriptor.MessageKey));
            ((ITestPanelOptionsFilter)featureSet).GetIsNodeSupported(kind, out var panel);
            // A test-panel note is appended only when panel.Message is not null.
            Console.WriteLine("node " + kind + ": " + (errors.Any() ? string.Join(", ", errors) : "compiles") + (panel.Message == null ? "" : "; test panel: " + panel.Message + " " + panel.LinkText + " " + panel.Url));
        }
        var palette = container.GetExportedValue<ResourcePaletteLoader>().LoadPalette();
        // Lists the ids of the flattened elements for which FilterPaletteElement returns true for
        // "Diagram", which are the ones the feature set removes.
        Console.WriteLine("Diagram palette removes: " + string.Join(", ", Flatten(palette).Where(e => ((IPaletteFilter)featureSet).FilterPaletteElement("Diagram", e)).Select(e => e.ElementId)));
        // The reverse check: of the two panel ids, those for which the filter returns false are
        // printed as kept.
        Console.WriteLine("Panel palette keeps: " + string.Join(", ", new[] { "NI.Controls:NumericControl", "NI.Controls:Tank" }.Where(id => !featureSet.FilterPaletteElement("Panel", new PaletteElement { ElementId = id }))));
        // Only catalog parts that carry ExportIdentifier metadata are passed to FilterExport, each
        // together with its own identifier.
        foreach (var part in catalog.Parts.Where(p => p.Metadata.ContainsKey("ExportIdentifier")))
            Console.WriteLine("export " + part.Metadata["ExportIdentifier"] + ": " + featureSet.FilterExport(part, (string)part.Metadata["ExportIdentifier"]));
        // Both hooks are called with a null part, so they are exercised without any catalog part
        // definition.
        Console.WriteLine("export ProductLevel:Full: " + featureSet.FilterExport(null, "ProductLevel:Full") + "; licensed placeholder: " + featureSet.FilterLicensedExport(null, new[] { "{9C23D3B6-4526-4651-9815-13ED5BB616EB}" }));
        Console.WriteLine("commands removed: " + string.Join(", ", featureSet.CommandsToRemove.Select(c => c.UniqueId)));
        foreach (var id in new[] { "NI.InstrumentFramework.AnalogInput", "NI.InstrumentFramework.Dmm", "NI.Shell.SaveAll" })
            Console.WriteLine("weight of " + id + ": " + featureSet.PrePresentCommand(new ShellRelayCommand(id) { Weight = 1 }).Weight);
        // One handled flag is passed by ref to every CanExecuteCommand call and to ExecuteCommand,
        // so a value set by one call carries into the next.
        var handled = false;
        foreach (var command in new[] { ShellCommands.SaveAll, ShellCommands.NewDocument, new ShellRelayCommand("NI.MocCommon.TypeDefinition") })
        {
            // A fresh parameter per command starts with Visible true, so "hidden" means the hook
            // cleared it.
            var parameter = new BaseCommandParameter();
            var canExecute = featureSet.CanExecuteCommand(command, null, parameter, new DocumentEditSite(), ref handled);
            Console.WriteLine("command " + command.UniqueId + ": " + (canExecute ? "enabled" : "disabled") + ", " + (parameter.Visible ? "shown" : "hidden"));
        }
        // The Community command is executed with a null edit site, and the requests it recorded
        // are then read back from LaunchProductWebRequestHelpers.Requests.
        featureSet.ExecuteCommand(ShellCommands.Community, null, new BaseCommandParameter(), null, ref handled);
        Console.WriteLine("Community opens " + string.Join(", ", LaunchProductWebRequestHelpers.Requests));
        var storage = new StorageTypeInfo("{D0DB184B-DE37-4616-8C10-8FCB5D0F5665}");
        // SelectScopeForItems gets null model-definition types. The output shows whether a scope
        // came back, then the out flag after the slash.
        Console.WriteLine("storage manager allowed: " + featureSet.AllowStorageManager(storage) + ", save format " + featureSet.GetProjectSaveFormats(storage) + ", scope found: " + (featureSet.SelectScopeForItems(project, null, out var supported) != null) + "/" + supported);
        // The builder's Site and its CommandContentManager are set so that content code reading
        // them finds non-null values.
        var content = new CommandContentBuilder { Site = new CommandContentSite { CommandContentManager = new object() } };
        featureSet.CreateApplicationContent(content);
        // Each toolbar command prints as UniqueId@Weight.
        Console.WriteLine("toolbar: " + string.Join(", ", content.Commands.Select(c => c.UniqueId + "@" + c.Weight)));
        // Wait blocks until the close task completes, so the next line sees the project state
        // after the close.
        featureSet.BeginCloseProjectWithoutCancel().Wait();
        Console.WriteLine("project closed without cancel: " + (documents.ActiveProject == null));
        // Called with NullVisual inside Try, so an exception from the hook is printed rather than
        // ending the run; "true" means the hook returned.
        Try("InitializeApplicationWindow", () => { featureSet.InitializeApplicationWindow(PlatformVisual.NullVisual); return true; });
        return 0;
    }

    /// <summary>
    /// Yields the elements depth first, each before its children. A category C holding element A
    /// and category D, where D holds B, gives C, A, D, B. An element that is not a category yields
    /// only itself.
    /// </summary>
    private static IEnumerable<PaletteElement> Flatten(PaletteElement element) =>
        new[] { element }.Concat((element as PaletteElementCategory)?.Children.SelectMany(Flatten) ?? Enumerable.Empty<PaletteElement>());

    /// <summary>Composes the plug-in's parts and the shell's own exports.</summary>
    internal static CompositionHost CreateHost()
    {
        // The plug-in's parts, less the types whose methods Mono cannot load without WPF (the
        // closures of InitializeApplicationWindow), and the shell's own exports.
        var plugin = new TypeCatalog(typeof(ExpressFeatureSet).Assembly.GetTypes().Where(Loadable));
        // One AggregateCatalog lets the container resolve plug-in parts and the two shell exports
        // together, so imports can cross between them.
        return new CompositionHost(new AggregateCatalog(plugin, new TypeCatalog(typeof(DocumentManager), typeof(DiscoveryManager))));
    }

    /// <summary>
    /// Creates the feature set as the shell does; where WPF is missing, the instance is made
    /// without its constructor and given the state that the shell sets.
    /// </summary>
    internal static ExpressFeatureSet CreateFeatureSet(CompositionHost host)
    {
        ExpressFeatureSet featureSet;
        try
        {
            // If the constructor throws, the catch prints the exception and takes the
            // uninitialized path instead.
            featureSet = new ExpressFeatureSet();
        }
        catch (Exception e)
        {
            Console.WriteLine("ExpressFeatureSet constructor: " + e.GetType().Name + ": " + e.Message);
            // GetUninitializedObject runs no constructor and no field initialiser, so every field,
            // including the base class's such as InputBindings, stays at its default.
            featureSet = (ExpressFeatureSet)FormatterServices.GetUninitializedObject(typeof(ExpressFeatureSet));
        }
        // Host is set on both paths before imports are satisfied.
        featureSet.Host = host;
        // SatisfyImportsOnce fills the imports without registering the object for recomposition.
        // Only after that is it added to the container as IApplicationFeatureSet.
        host.Container.SatisfyImportsOnce(featureSet);
        host.Container.ComposeExportedValue<IApplicationFeatureSet>(featureSet);
        return featureSet;
    }

    /// <summary>
    /// Keeps a type only when none of its methods, public or not, static or instance, carries
    /// ExportAttribute or a type derived from it. A FileNotFoundException while reflecting, raised
    /// when a referenced assembly cannot be found, drops the type. Other exceptions reach
    /// CreateHost.
    /// </summary>
    private static bool Loadable(Type type)
    {
        try
        {
            return type.GetMethods(BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic).All(m => !m.IsDefined(typeof(ExportAttribute), false));
        }
        catch (FileNotFoundException)
        {
            return false;
        }
    }

    /// <summary>
    /// Prints "what: result" on success or "what: ExceptionType: message" for any exception, so the
    /// caller's run continues either way.
    /// </summary>
    private static void Try(string what, Func<bool> action)
    {
        try
        {
            Console.WriteLine(what + ": " + action());
        }
        catch (Exception e)
        {
            Console.WriteLine(what + ": " + e.GetType().Name + ": " + e.Message);
        }
    }
}
