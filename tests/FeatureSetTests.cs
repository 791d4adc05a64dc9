/*
 * Tests the rules of ExpressFeatureSet, which Program builds on a new composition host. The tests
 * cover which nodes compile, palette and export filtering, command weights, which commands can run
 * or are hidden, and command execution. Each test works on the active project of the host's
 * document manager and on a VI envoy whose target scope is a local TargetScopeService. Node
 * definitions therefore resolve method-call targets against that scope's envoys. Side effects such
 * as web requests and added documents are read back from the stubs that record them. Test
 * parallelization is off for the assembly because those stubs keep static lists that every test
 * shares.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NationalInstruments.Compiler;
using NationalInstruments.Composition;
using NationalInstruments.Core;
using NationalInstruments.LabVIEW.Express;
using NationalInstruments.Linking;
using NationalInstruments.MocCommon;
using NationalInstruments.Shell;
using NationalInstruments.SourceModel;
using NationalInstruments.SourceModel.Envoys;
using NationalInstruments.SystemManagement;
using NationalInstruments.VI.Design;
using NationalInstruments.VI.SourceModel;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class FeatureSetTests
{
    /// <summary>
    /// xUnit creates a new instance of this class for each test, so each test gets its own call to
    /// Program.CreateHost and its own feature set, scope and VI envoy.
    /// </summary>
    private readonly CompositionHost _host = Program.CreateHost();
    private readonly ExpressFeatureSet _featureSet;
    private readonly Project _project;
    private readonly TargetScopeService _scope = new TargetScopeService();
    private readonly Envoy _vi;

    public FeatureSetTests()
    {
        _featureSet = Program.CreateFeatureSet(_host);
        // The stub DocumentManager starts with a project marked IsDefault, and CommandHideRules
        // depends on that flag.
        _project = _host.GetSharedExportedValue<IDocumentManager>().ActiveProject;
        // Setting a TargetScope makes this envoy the first one
        // ElementServices.OwningNameScopingEnvoy finds from any node built by Node<T>. A method
        // call's Target is therefore looked up among _scope.Envoys.
        _vi = new Envoy { Name = "Main.gvi", Project = _project, TargetScope = _scope };
    }

    /// <summary>
    /// Builds a node of type T with the given kind, whose definition references the VI envoy.
    /// Package and repository checks walk up from that envoy's Parent chain, and method calls
    /// resolve through its scope.
    /// </summary>
    private T Node<T>(string kind) where T : Node, new() => new T { SpecificKind = kind, Definition = new Definition { ReferencingEnvoy = _vi } };

    /// <summary>
    /// A node counts as compiling when the feature set reports no error messages for it, whatever
    /// their severity.
    /// </summary>
    private bool Compiles(Node node) => !_featureSet.GetNodeErrorMessages(node).Any();

    [Fact]
    public void UnlistedNodeGetsTheNotSupportedMessage()
    {
        Assert.Empty(_featureSet.GetNodeErrorMessages(Node<Node>("NI:Numeric:Add")));
        // An unlisted kind yields exactly one message, and it is the shared
        // NodeNotSupportedInMeasureDfirMessage instance rather than an equal copy, so Assert.Same
        // applies.
        Assert.Same(ExpressUserMessage.NodeNotSupportedInMeasureDfirMessage, _featureSet.GetNodeErrorMessages(Node<Node>("NI:Numeric:Power")).Single());
    }

    [Fact]
    public void NodeRulesBesideTheNodeWhitelist()
    {
        // The kind itself is unlisted. It passes only while its overload group is
        // "NI:Numeric:Scale", so the overload group is what the check accepts.
        var overload = Node<Node>("NI:Numeric:Scale Double");
        overload.NodeOverloadGroup = "NI:Numeric:Scale";
        Assert.True(Compiles(overload));
        overload.NodeOverloadGroup = "NI:Numeric:Other";
        Assert.False(Compiles(overload));
        // Both inner nodes have the same unlisted kind and share the overload node's definition.
        // Only their Owner differs: a WhileLoop owner lets the inner node compile and a ForLoop
        // owner does not.
        Assert.True(Compiles(new Node { SpecificKind = "NI:Inner", Owner = Node<Node>("NI:Structures:WhileLoop"), Definition = overload.Definition }));
        Assert.False(Compiles(new Node { SpecificKind = "NI:Inner", Owner = Node<Node>("NI:Structures:ForLoop"), Definition = overload.Definition }));
        // Literal, DataAccessor and PropertyNode nodes compile even with an unlisted kind, so
        // their node type alone exempts them.
        Assert.True(Compiles(Node<Literal>("NI:Unlisted")));
        Assert.True(Compiles(Node<NationalInstruments.MocCommon.SourceModel.DataAccessor>("NI:Unlisted")));
        Assert.True(Compiles(Node<PropertyNode>("NI:Unlisted")));
    }

    [Fact]
    public void ApprovedPackagesAndRepositoryNodesNeedNoWhitelist()
    {
        var node = Node<Node>("NI:Unlisted");
        // _vi has no package information of its own, so GetOwningAbstractPackageInformation
        // returns the parent's. A package named "ni-daqmx" lets an unlisted node compile, while
        // "Other" does not.
        _vi.Parent = new Envoy { PackageInformation = new AbstractPackageInformation { Name = "ni-daqmx" } };
        Assert.True(Compiles(node));
        _vi.Parent = new Envoy { PackageInformation = new AbstractPackageInformation { Name = "Other" } };
        Assert.False(Compiles(node));
        // A parent flagged as a repository manager definition makes
        // IsUnderRepositoryManagerDefinition true for _vi, which again exempts the unlisted node.
        _vi.Parent = new Envoy { IsRepositoryManagerDefinition = true };
        Assert.True(Compiles(node));
    }

    [Fact]
    public void MethodCallRules()
    {
        var component = new Envoy { IsComponentDefinition = true };
        // Child.gvi carries the VI model type, so GetReferencedFileService gives it a file
        // service. Its parent is a component definition, which GetSelfOrOwningComponentDefinition
        // will find.
        var child = new Envoy { Name = "Child.gvi", ModelDefinitionType = VirtualInstrument.ModelDefinitionTypeKeyword, Parent = component };
        var function = new Envoy { Name = "Add" };
        _scope.Envoys.Add(child);
        _scope.Envoys.Add(function);
        var call = Node<MethodCall>("NI:Numeric:Add.Icon");
        // A target that resolves to no envoy in the scope adds no error.
        call.Target = "Missing";
        Assert.True(Compiles(call));
        call.Target = "Add";
        // Resolving "Add" with no facade fails, but with facade "Icon" the kind
        // "NI:Numeric:Add.Icon" compiles. The same pieces in the order ".IconNI:Numeric:Add" fail,
        // so the order within the kind matters.
        Assert.False(Compiles(call));
        call.Facade = "Icon";
        Assert.True(Compiles(call));
        call.SpecificKind = ".IconNI:Numeric:Add";
        Assert.False(Compiles(call));
        // A call into Child.gvi fails while the project's default component is unset. Once the
        // default component is the component that owns Child.gvi, the call compiles.
        call.Target = "Child.gvi";
        Assert.False(Compiles(call));
        _project.DefaultComponent = component;
        Assert.True(Compiles(call));
    }

    [Fact]
    public void ToneAndSpectrumKindsGetTheTestPanelMessage()
    {
        Assert.False(_featureSet.GetIsNodeSupported("NI:Analysis:Measurement:Multiple Tone Measurements N Chan.gvi", out var messages));
        Assert.Equal(NationalInstruments.LabVIEW.Express.Resources.ProductDefinitionStrings.TestPanel_UnsupportedNodeMessage, messages.Message);
        Assert.NotNull(messages.LinkText);
        Assert.Equal("kb.example", messages.Url.Host);
        Assert.True(_featureSet.GetIsNodeSupported("NI:Numeric:Add", out messages));
        Assert.Null(messages.Message);
    }

    [Fact]
    public void PaletteFilter()
    {
        // Only the second level of the loaded palette is checked, meaning the children of each
        // top-level category. For the "Diagram" base, only "NI:Numeric:Power" gets true, which is
        // the kind the first test reports as unsupported.
        var palette = _host.GetSharedExportedValue<ResourcePaletteLoader>().LoadPalette();
        var elements = palette.Children.OfType<PaletteElementCategory>().SelectMany(c => c.Children).ToList();
        Assert.Equal(new[] { "NI:Numeric:Power" }, elements.Where(e => _featureSet.FilterPaletteElement("Diagram", e)).Select(e => e.ElementId));
        // For the "Panel" base, the ids for which FilterPaletteElement is false are kept.
        // UnplacedItem.X and WaveformGraph stay in input order, and Tank drops out.
        Assert.Equal(new[] { "NI.UnplacedItem.X", "NI.Controls:WaveformGraph" },
            new[] { "NI.UnplacedItem.X", "NI.Controls:WaveformGraph", "NI.Controls:Tank" }.Where(id => !_featureSet.FilterPaletteElement("Panel", new PaletteElement { ElementId = id })));
        // On a panel, a category itself gets false, and so does an element whose parent is the
        // PropertyRingsFP category.
        Assert.False(_featureSet.FilterPaletteElement("Panel", new PaletteElementCategory { ElementId = "NI:Any" }));
        Assert.False(_featureSet.FilterPaletteElement("Panel", new PaletteElement { ElementId = "NI:Any", Parent = new PaletteElementCategory { ElementId = "NI.DAQ:PaletteCategory.PropertyRingsFP" } }));
        Assert.True(_featureSet.FilterPaletteElement("SystemDiagram", new PaletteElement { ElementId = "NI.SystemDiagram:CategoryDefinition.PCDevices" }));
        Assert.False(_featureSet.FilterPaletteElement("SystemDiagram", new PaletteElement { ElementId = "NI:Any" }));
        // An unknown palette base such as "Other" gets false for any element.
        Assert.False(_featureSet.FilterPaletteElement("Other", new PaletteElement { ElementId = "NI:Any" }));
    }

    [Fact]
    public void ExportFilters()
    {
        Assert.Equal(FilterResult.Removed, _featureSet.FilterExport(null, "{E613D64E-1EC9-401E-AA8C-6D1AC3E3252F}"));
        Assert.Equal(FilterResult.Accepted, _featureSet.FilterExport(null, "ProductLevel:Elemental"));
        var metadata = new Dictionary<string, object>();
        // All four calls write into one dictionary, so the assertions below check the combined
        // keys the four ids set. A later call may overwrite a key an earlier one set.
        _featureSet.FilterExportMetadata("{7D71B6C4-5E87-47C4-99DE-8A0AEA6B0D73}", metadata);
        _featureSet.FilterExportMetadata("{5FF24AA0-3F64-4FDB-862B-D12100FB1E3D}", metadata);
        _featureSet.FilterExportMetadata("{B9636140-1776-42FD-8D41-0A14B619073E}", metadata);
        _featureSet.FilterExportMetadata("{055D9DFB-D9A2-4347-A240-5CBC3225ECEE}", metadata);
        Assert.Equal(false, metadata["UserCreatable"]);
        Assert.Equal(false, metadata["CanEditInProject"]);
        Assert.Equal(VisibilityOption.Hidden, metadata["VisibleInApplicationMenu"]);
        Assert.Equal(0.05, metadata["Weight"]);
        Assert.Equal("VI", metadata["MenuName"]);
        // FilterLicensedExport receives an array of ids. One listed id gives Accepted and an id
        // not listed gives Removed.
        Assert.Equal(FilterResult.Accepted, _featureSet.FilterLicensedExport(null, new[] { "{9C23D3B6-4526-4651-9815-13ED5BB616EB}" }));
        Assert.Equal(FilterResult.Removed, _featureSet.FilterLicensedExport(null, new[] { "{00000000-0000-0000-0000-000000000001}" }));
    }

    [Fact]
    public void CommandsToRemoveAndWeights()
    {
        Assert.Contains(ShellCommands.NewDocument, _featureSet.CommandsToRemove);
        // PrePresentCommand returns a command whose Weight is read. CounterInput becomes 0.025 and
        // "Vps" becomes 0.05, while an id with no rule keeps its own weight of 0.3.
        Assert.Equal(0.025, _featureSet.PrePresentCommand(new ShellRelayCommand("NI.Documents.CounterInput")).Weight);
        Assert.Equal(0.05, _featureSet.PrePresentCommand(new ShellRelayCommand("Vps")).Weight);
        Assert.Equal(0.3, _featureSet.PrePresentCommand(new ShellRelayCommand("NI.Documents.Other") { Weight = 0.3 }).Weight);
    }

    /// <summary>
    /// Wraps CanExecuteCommand, discarding the handled flag. With no site given, it passes a
    /// DocumentEditSite whose selection is empty.
    /// </summary>
    private bool CanExecute(ICommandEx command, BaseCommandParameter parameter, DocumentEditSite site = null)
    {
        var handled = false;
        return _featureSet.CanExecuteCommand(command, null, parameter, site ?? new DocumentEditSite(), ref handled);
    }

    [Fact]
    public void CommandHideRules()
    {
        // The feature set writes LabelTitle and Visible into the parameter, which is why a fresh
        // parameter is made before each check that reads them.
        var parameter = new BaseCommandParameter();
        Assert.True(CanExecute(new ShellRelayCommand("NI.Documents.VirtualInstrument"), parameter));
        Assert.Equal("VI", parameter.LabelTitle);
        Assert.True(parameter.Visible);
        foreach (var id in new[] { "NI.Documents.TypeDefinition", TypeDefinitionCommands.OpenTypeDefinitionUniqueId, VIDocumentCommandUniqueIds.OverloadGroupCommandUniqueId, "NI.Create.SharedLibraryDefinition" })
        {
            // A new parameter on each pass keeps a Visible value from the previous id from hiding
            // a failure.
            parameter = new BaseCommandParameter();
            Assert.False(CanExecute(new ShellRelayCommand(id), parameter));
            Assert.False(parameter.Visible);
        }
        // SaveAll stays executable but is hidden.
        Assert.True(CanExecute(ShellCommands.SaveAll, parameter = new BaseCommandParameter()));
        Assert.False(parameter.Visible);
        // NewDocument is refused while the active project is the default one. Replacing it with a
        // new Project, whose IsDefault is false, lets it run. _project still holds the old
        // project.
        Assert.False(CanExecute(ShellCommands.NewDocument, parameter));
        ((DocumentManager)_host.GetSharedExportedValue<IDocumentManager>()).ActiveProject = new Project();
        Assert.True(CanExecute(ShellCommands.NewDocument, parameter));
        var waveform = new DocumentEditSite { ActiveSelection = new object[] { new GetWaveformAttributeViewModel() } };
        // The behavior group command is refused when the selection holds a
        // GetWaveformAttributeViewModel and allowed with an empty selection.
        Assert.False(CanExecute(NationalInstruments.Design.ConfigurationPaneCommands.BehaviorGroupCommand, parameter = new BaseCommandParameter(), waveform));
        Assert.True(CanExecute(NationalInstruments.Design.ConfigurationPaneCommands.BehaviorGroupCommand, parameter = new BaseCommandParameter()));
        // The SCT filter toolbar command is refused but left visible.
        Assert.False(CanExecute(NationalInstruments.ComponentEditor.SourceModel.SctFilterCommandHelper.SctFilterToolBarCommand, parameter));
        Assert.True(parameter.Visible);
    }

    [Fact]
    public void ExecuteCommandHandlesItsCommands()
    {
        var handled = false;
        // handled stays true after this call and is not reset, so the SupportClick call below is
        // checked only through the URL it records. Requests is static and shared across tests, so
        // only its Last entry is read.
        _featureSet.ExecuteCommand(ShellCommands.Community, null, null, null, ref handled);
        Assert.True(handled);
        Assert.Equal("https://community.example/express", LaunchProductWebRequestHelpers.Requests.Last().ToString());
        _featureSet.ExecuteCommand(NationalInstruments.UserAccount.ClientAdapter.AvatarCommands.SupportClick, null, null, null, ref handled);
        Assert.Equal("https://support.example/express", LaunchProductWebRequestHelpers.Requests.Last().ToString());
        var storage = new StorageTypeInfo("{D0DB184B-DE37-4616-8C10-8FCB5D0F5665}");
        // AddFileToProject adds the storage type found under the "VI" key. Single requires that
        // this host's document manager has had no other document added.
        _project.StorageTypes["VI"] = storage;
        _featureSet.ExecuteCommand(ShellCommands.AddFileToProject, null, null, null, ref handled);
        Assert.Same(storage, ((DocumentManager)_host.GetSharedExportedValue<IDocumentManager>()).AddedDocuments.Single());
        // handled is reset before each of the remaining calls so the assertion reflects that call
        // alone. NewProject is handled and opens the system explorer on _project, while SaveAll is
        // left unhandled.
        handled = false;
        _featureSet.ExecuteCommand(ShellCommands.NewProject, null, null, null, ref handled);
        Assert.True(handled && _project.SystemExplorerOpen);
        handled = false;
        _featureSet.ExecuteCommand(ShellCommands.SaveAll, null, null, null, ref handled);
        Assert.False(handled);
    }
}
