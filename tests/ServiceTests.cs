/*
 * Resolves services from a fresh composition container and checks the product-specific values they
 * report: message text, about page, launcher strings and colour, online help settings, feature
 * flags, pushed commands, explorer settings and document editing rules. The constructor builds the
 * host and feature set before taking the container, and AboutPage uses the feature set to check
 * that the page holds that same instance.
 */
using System.Collections.Generic;
using System.ComponentModel.Composition.Hosting;
using System.Linq;
using NationalInstruments.Compiler;
using NationalInstruments.ContextualHelp;
using NationalInstruments.Desktop.SourceModel.DesignInformation;
using NationalInstruments.Desktop.SystemModel;
using NationalInstruments.LabVIEW.Express;
using NationalInstruments.LabVIEW.Express.Resources;
using NationalInstruments.MocCommon.SourceModel;
using NationalInstruments.NativeTarget.Runtime;
using NationalInstruments.PanelCommon.SourceModel;
using NationalInstruments.ProjectExplorer;
using NationalInstruments.Shell;
using NationalInstruments.Shell.Launcher;
using NationalInstruments.SourceModel;
using NationalInstruments.SourceModel.Envoys;
using NationalInstruments.SystemDiagram.Launcher;
using Xunit;

public class ServiceTests
{
    private readonly CompositionContainer _container;
    private readonly ExpressFeatureSet _featureSet;

    public ServiceTests()
    {
        var host = Program.CreateHost();
        _featureSet = Program.CreateFeatureSet(host);
        // The container is kept because every test resolves its exports from it.
        _container = host.Container;
    }

    [Fact]
    public void NotSupportedMessageCarriesItsText()
    {
        // Selects the one string provider whose ResourceDictionary metadata names the message
        // descriptor's dictionary; Single throws if none or several match.
        var provider = _container.GetExports<NationalInstruments.CommonModel.IStringResourceProvider, IDictionary<string, object>>()
            .Single(p => (string)p.Metadata["ResourceDictionary"] == ExpressUserMessage.NodeNotSupportedInMeasureDfirMessage.Descriptor.DictionaryName).Value;
        // The text stored under the descriptor's key must equal the error resource, and the next
        // line checks that this resource is not empty.
        Assert.Equal(ExpressErrors.NodeNotSupportedInMeasure, provider.Descriptions.GetString(ExpressUserMessage.NodeNotSupportedInMeasureDfirMessage.Descriptor.MessageKey));
        Assert.NotEmpty(ExpressErrors.NodeNotSupportedInMeasure);
    }

    [Fact]
    public void AboutPage()
    {
        // The cast fails if the preferences provider creates any other page type.
        var page = (AboutOptionsControlPage)_container.GetExportedValue<UserPreferencesProvider>().CreatePage();
        Assert.Same(_featureSet, page.FeatureSet);
        Assert.Equal(ProductDefinitionStrings.Copyright, page.AboutOptionsControl.Copyright);
        Assert.Equal(ProductDefinitionStrings.ExpressAboutPageProvider_CreatePage_CustomText, page.AboutOptionsControl.CustomText);
    }

    [Fact]
    public void LauncherTextsAndColour()
    {
        var launcher = _container.GetExportedValue<BaseLauncherSetupService>();
        // The launcher colour is checked as a packed ARGB value.
        Assert.Equal(0xFF914E91, launcher.ApplicationColor.Argb);
        Assert.False(launcher.ShowNetworkSystemsPage);
        Assert.Equal(ProductDefinitionStrings.ProjectsPageLongTitle, launcher.GetLauncherString(CommonPageIdentifiers.ProjectsPageId, LauncherStringType.TileLongTitle));
        Assert.Equal(ProductDefinitionStrings.LearningPageDescription, launcher.GetLauncherString(CommonPageIdentifiers.LearningPageId, LauncherStringType.PageDescription));
        Assert.Equal(ProductDefinitionStrings.CreateDiscoveredSystemLongTitle, launcher.GetLauncherString(WelcomeCardIdentifiers.CreateDiscoveredSystemWelcomeCardId, LauncherStringType.TileLongTitle));
        // For the welcome card, the page description lookup must not give the projects page
        // description.
        Assert.NotEqual(ProductDefinitionStrings.ProjectsPageDescription, launcher.GetLauncherString(WelcomeCardIdentifiers.CreateDiscoveredSystemWelcomeCardId, LauncherStringType.PageDescription));
    }

    [Fact]
    public void OnlineHelp()
    {
        var help = _container.GetExportedValue<DefaultOnlineHelpSupport>();
        Assert.Equal("daqexpress", help.OnlineHelpNamespace);
        Assert.Equal("3.0", help.OnlineHelpVersion);
    }

    [Fact]
    public void FeatureFlags()
    {
        // Feedback nodes, fixed-size arrays and object-oriented programming are reported as
        // unsupported, while automatic error handling is on by default.
        Assert.False(_container.GetExportedValue<IFeedbackNodeSupport>().IsFeedbackNodeSupported);
        Assert.False(_container.GetExportedValue<IFixedSizeArrayFeatureSupport>().AreFixedSizeArraysSupported);
        Assert.False(_container.GetExportedValue<IObjectOrientedFeatureSupport>().IsObjectOrientedProgrammingSupported);
        Assert.True(_container.GetExportedValue<IAutomaticErrorHandlingProductDefault>().AutomaticErrorHandlingProductDefault);
        var content = new CommandContentBuilder();
        _container.GetExportedValue<PushCommandContent>().CreateApplicationContent(content);
        // The pushed command content adds no commands at all.
        Assert.Empty(content.Commands);
        Assert.Null(_container.GetExportedValue<IProjectExplorerInitialization>().HiddenFilesAndFolders);
    }

    [Fact]
    public void SystemDiagramRefusesOnlyMScriptEditing()
    {
        var services = new ProcessServiceBuilderHelper();
        // Every exported process service builder registers into the same helper, so the rules
        // below come from all builders together.
        foreach (var builder in _container.GetExportedValues<IProcessServiceBuilder>())
            builder.Build(services);
        // The editing rules are looked up for the host target kind.
        var rules = services.GetService<ICreateItemsInScopeRules, HostTargetKind>();
        // Only the MScript definition type is refused here; a VI definition may still be edited,
        // and null is passed as the second argument both times.
        Assert.True(rules.DisallowEditDocumentType(new BindingKeyword("http://www.ni.com/Model", "NationalInstruments.MScript.TextCodeDocument.SourceModel.MScriptDefinition"), null));
        Assert.False(rules.DisallowEditDocumentType(new BindingKeyword("http://www.ni.com/Model", "NationalInstruments.VI.SourceModel.VirtualInstrument"), null));
    }
}
