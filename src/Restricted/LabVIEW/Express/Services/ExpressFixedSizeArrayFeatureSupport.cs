/*
 * Exports, through its own export attribute, one shared instance whose property is always false,
 * which turns fixed-size arrays off for this product.
 */
using System.ComponentModel.Composition;
using NationalInstruments.PanelCommon.SourceModel;

namespace NationalInstruments.Restricted.LabVIEW.Express.Services
{
    [ExportFixedSizeArrayFeatureSupport]
    [PartCreationPolicy(CreationPolicy.Shared)]
    public class ExpressFixedSizeArrayFeatureSupport : IFixedSizeArrayFeatureSupport
    {
        public bool AreFixedSizeArraysSupported
        {
            get { return false; }
        }
    }
}
