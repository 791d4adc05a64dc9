/*
 * Builds an ExpressFeatureSet from a fresh composition host and checks its observable behaviour:
 * which storage managers and tool windows it allows, how it picks a scope and drives a project
 * through creation, load and close, what startup and preferences change, which commands it adds,
 * and how its version text follows registry values. xUnit makes a new instance of the class for
 * each Fact, so every test gets its own host and feature set. Some state is static
 * (VIDocument.StartOnDiagram, the registry key), so those tests set or clean it up themselves.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Win32;
using NationalInstruments.Composition;
using NationalInstruments.Core;
using NationalInstruments.LabVIEW.Express;
using NationalInstruments.LabVIEW.Express.Resources;
using NationalInstruments.Shell;
using NationalInstruments.SourceModel;
using NationalInstruments.SourceModel.Envoys;
using NationalInstruments.SystemDiagram.Design;
using NationalInstruments.SystemManagement;
using NationalInstruments.VI.Design;
using Xunit;

public class ProjectAndStartupTests
{
    /// <summary>
    /// The field initializer runs before the constructor body, so the host already exists when
    /// CreateFeatureSet receives it.
    /// </summary>
    private readonly CompositionHost _host = Program.CreateHost();
    private readonly ExpressFeatureSet _featureSet;

    public ProjectAndStartupTests()
    {
        _featureSet = Program.CreateFeatureSet(_host);
    }

    [Fact]
    public void StorageManagersAndSaveFormats()
    {
        Assert.True(_featureSet.AllowStorageManager(new StorageTypeInfo("{D0DB184B-DE37-4616-8C10-8FCB5D0F5665}")));
        Assert.False(_featureSet.AllowStorageManager(new StorageTypeInfo("{00000000-0000-0000-0000-000000000001}")));
        // An id that does not parse as a GUID makes AllowStorageManager throw FormatException
        // instead of returning false.
        Assert.Throws<FormatException>(() => _featureSet.AllowStorageManager(new StorageTypeInfo("NotAGuid")));
        Assert.Equal(ProjectSaveFormat.NoSave, _featureSet.GetProjectSaveFormats(null));
    }

    [Fact]
    public void ProjectLifecycle()
    {
        // With no project there is no scope to pick, and the out flag reports the case as
        // unsupported.
        Assert.Null(_featureSet.SelectScopeForItems(null, null, out var supported));
        Assert.False(supported);
        var project = new Project();
        var scope = new TargetScopeService();
        project.Targets.Add(scope);
        // The feature set returns the very scope object that was added to the project's Targets.
        Assert.Same(scope, _featureSet.SelectScopeForItems(project, null, out supported));
        Assert.True(supported);
        _featureSet.InitializeNewProjectFromCommandLine(project, new CommandLineArguments());
        Assert.True(project.SystemExplorerOpen);
        var loaded = new Project();
        _featureSet.ProjectLoadComplete(loaded);
        Assert.NotNull(loaded.SystemExplorerEnvoy);
        // The document manager is taken from the same host, so it sees the effect of closing the
        // project.
        var documents = (DocumentManager)_host.GetSharedExportedValue<IDocumentManager>();
        // Wait blocks until the close task finishes, so the following asserts see the final state.
        _featureSet.BeginCloseProjectWithoutCancel().Wait();
        Assert.Null(documents.ActiveProject);
        Assert.False(_featureSet.DisableCancel);
    }

    [Fact]
    public void StartupLoadsWhitelistsAndDiscoversTheLocalMachine()
    {
        _featureSet.InitializeApplication(new PlatformApplication());
        Assert.Equal(new[] { "localhost" }, ((DiscoveryManager)_host.GetSharedExportedValue<IDiscoveryManager>()).DiscoveredHosts);
        // StartOnDiagram is static and shared between tests, so it is reset to a known value
        // first.
        VIDocument.StartOnDiagram = false;
        _featureSet.InitializePreferences(new PreferencesManager("http://www.ni.com/LabVIEW.VI/StartOnDiagram"));
        Assert.False(VIDocument.StartOnDiagram);
        // A preferences manager created with no arguments turns StartOnDiagram on.
        _featureSet.InitializePreferences(new PreferencesManager());
        Assert.True(VIDocument.StartOnDiagram);
    }

    [Fact]
    public void ApplicationContentAddsSeparatorsOnlyWithAManagedSite()
    {
        var content = new CommandContentBuilder { Site = new CommandContentSite { CommandContentManager = new object() } };
        _featureSet.CreateApplicationContent(content);
        // Weighted entries are added only when the site has a command content manager; their
        // weights must come out as 0.19, 0.89 and 0.94 in this order, with ShowSystemExplorer
        // last.
        Assert.Equal(new[] { 0.19, 0.89, 0.94 }, content.Commands.OfType<ShellCommandInstance>().Select(c => c.Weight));
        Assert.Same(ToolbarCommands.ShowSystemExplorer, content.Commands.Last());
        content = new CommandContentBuilder();
        _featureSet.CreateApplicationContent(content);
        // Without a site, ShowSystemExplorer is the only command added.
        Assert.Equal(new[] { ToolbarCommands.ShowSystemExplorer }, content.Commands);
    }

    [Fact]
    public void ToolWindowRules()
    {
        var allowed = new Guid("{93F86101-6C34-42ED-8688-9D7C421B8A81}");
        // The allowed set is written through the auto-property's private backing field by name, so
        // renaming the property breaks this test.
        typeof(ExpressFeatureSet).GetField("<AllowedToolWindows>k__BackingField", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic)
            .SetValue(_featureSet, new HashSet<Guid> { allowed });
        Assert.True(_featureSet.AllowToolWindow(new ToolWindowTypeInfo(allowed.ToString(), "")));
        Assert.False(_featureSet.AllowToolWindow(new ToolWindowTypeInfo(Guid.NewGuid().ToString(), "")));
        // A tool window of the guided help model type is allowed even though its random GUID is
        // not in the allowed set.
        Assert.True(_featureSet.AllowToolWindow(new ToolWindowTypeInfo(Guid.NewGuid().ToString(), "NationalInstruments.HtmlGuidedHelpFramework.Model.HtmlGuidedHelp")));
        // For that same type, an id that is not a GUID gives false here instead of throwing.
        Assert.False(_featureSet.AllowToolWindow(new ToolWindowTypeInfo("NotAGuid", "NationalInstruments.HtmlGuidedHelpFramework.Model.HtmlGuidedHelp")));
    }

    /// <summary>
    /// Registry path under LocalMachine that VersionInNewDomain writes and then deletes, so the
    /// test needs write access there.
    /// </summary>
    private const string VersionKey = "SOFTWARE\\National Instruments\\DAQExpress\\CurrentVersion";

    [Fact]
    public void VersionTextAndRegistryOverride()
    {
        Assert.Equal(ProductDefinitionStrings.ApplicationName + " 3.0", ExpressFeatureSet.SplashScreenProductName);
        Assert.Equal(ProductDefinitionStrings.ApplicationName, _featureSet.ApplicationDisplayName);
        // Version "3.1.0" and text "3.1 beta" give "3.1.0|" plus the application name, a space and
        // "3.1 beta".
        Assert.Equal("3.1.0|" + ProductDefinitionStrings.ApplicationName + " 3.1 beta", VersionInNewDomain("3.1.0", "3.1 beta"));
        // An unparsable version falls back to "3.0.0", and an empty version string leaves a
        // trailing space after the name.
        Assert.Equal("3.0.0|" + ProductDefinitionStrings.ApplicationName + " ", VersionInNewDomain("not a version", ""));
    }

    private static string VersionInNewDomain(string version, string versionString)
    {
        using (var key = Registry.LocalMachine.CreateSubKey(VersionKey))
        {
            key.SetValue("Version", version);
            key.SetValue("VersionString", versionString);
        }
        // A fresh domain loads ExpressFeatureSet again, so its static values are read after the
        // key is written and not reused from this domain.
        var domain = AppDomain.CreateDomain("Version", null, AppDomain.CurrentDomain.SetupInformation);
        try
        {
            domain.DoCallBack(ReadVersion);
            return (string)domain.GetData("Version");
        }
        finally
        {
            // The finally block unloads the domain and removes the key even if the callback
            // throws.
            AppDomain.Unload(domain);
            Registry.LocalMachine.DeleteSubKeyTree(VersionKey);
        }
    }

    /// <summary>
    /// Runs inside the other domain and hands the version and splash name back through a domain
    /// data slot, joined by "|".
    /// </summary>
    private static void ReadVersion() => AppDomain.CurrentDomain.SetData("Version", ExpressFeatureSet.Version + "|" + ExpressFeatureSet.SplashScreenProductName);
}
