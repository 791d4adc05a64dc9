/*
 * Exports one shared instance reporting that feedback nodes are unavailable; the property is a
 * constant false and never changes at run time.
 */
using System.ComponentModel.Composition;
using NationalInstruments.Compiler;

namespace NationalInstruments.Restricted.LabVIEW.Express.Services
{
    [Export(typeof(IFeedbackNodeSupport))]
    [PartCreationPolicy(CreationPolicy.Shared)]
    public class ExpressFeedbackNodeSupport : IFeedbackNodeSupport
    {
        public bool IsFeedbackNodeSupported
        {
            get { return false; }
        }
    }
}
