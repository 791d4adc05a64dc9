/*
 * Exports one shared instance telling the Native target that automatic error handling starts
 * switched on for this product.
 */
using System.ComponentModel.Composition;
using NationalInstruments.NativeTarget.Runtime;

namespace NationalInstruments.Restricted.LabVIEW.Express.Services
{
    /// <summary>
    ///     This class exports the default value of the feature for the Native target.
    /// </summary>
    [Export(typeof(IAutomaticErrorHandlingProductDefault))]
    [PartCreationPolicy(CreationPolicy.Shared)]
    public class ExpressAutomaticErrorHandlingFeatureDefault : IAutomaticErrorHandlingProductDefault
    {
        public bool AutomaticErrorHandlingProductDefault
        {
            get
            {
                // A constant, so the default does not vary with settings or projects.
                return true;
            }
        }
    }
}
