/*
 * Exports one shared instance that reports object-oriented programming as unsupported, through a
 * property that always returns false.
 */
using System.ComponentModel.Composition;
using NationalInstruments.MocCommon.SourceModel;

namespace NationalInstruments.Restricted.LabVIEW.Express.Services
{
    [Export(typeof(IObjectOrientedFeatureSupport))]
    [PartCreationPolicy(CreationPolicy.Shared)]
    public class ExpressObjectOrientedFeatureSupport : IObjectOrientedFeatureSupport
    {
        public bool IsObjectOrientedProgrammingSupported
        {
            get { return false; }
        }
    }
}
