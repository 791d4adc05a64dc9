/*
 * Registers, for host targets, a rule service that forbids editing one kind of document. Build
 * receives a helper and registers a private rules object under ICreateItemsInScopeRules, keyed to
 * HostTargetKind. That object answers DisallowEditDocumentType by checking only the local name of
 * the first binding keyword.
 */
using NationalInstruments.Core;
using NationalInstruments.Desktop.SourceModel.DesignInformation;
using NationalInstruments.Desktop.SystemModel;
using NationalInstruments.SourceModel;
using NationalInstruments.SourceModel.Envoys;
using System.ComponentModel.Composition;

namespace NationalInstruments.Restricted.LabVIEW.Express.SystemModel
{
    [PartCreationPolicy(CreationPolicy.Shared)]
    [ProcessServiceBuilder("http://www.ni.com/SystemDesigner/Desktop/SystemModel")]

    internal class DAQExpressSystemDiagramProcessServiceBuilder : IProcessServiceBuilder
    {
        public void Build(IProcessServiceBuilderHelper helper)
        {

            helper.RegisterService<ICreateItemsInScopeRules, HostTargetKind>(new HostCreateItemInScopeRulesService());
        
        }

        private class HostCreateItemInScopeRulesService : ICreateItemsInScopeRules
        {
            public bool DisallowEditDocumentType(BindingKeyword modelDefinitionType, BindingKeyword overridingModelDefinitionType)
            {
                // Only the MScript definition name returns true. The overriding type is ignored,
                // so any other local name falls to the default and returns false.
                switch (modelDefinitionType.LocalName)
                {
                    case "NationalInstruments.MScript.TextCodeDocument.SourceModel.MScriptDefinition":
                        return true;
                    default:
                        break;
                }

                return false;
            }
        }
    }
}
