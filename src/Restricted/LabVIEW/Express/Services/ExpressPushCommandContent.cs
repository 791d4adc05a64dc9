/*
 * Supplies push-command content for the StudioWindow keyword whose application-content step adds
 * nothing to the given context.
 */
using System.ComponentModel.Composition;
using NationalInstruments.Core;
using NationalInstruments.Shell;

namespace NationalInstruments.Restricted.LabVIEW.Express.Services
{
    [BindsToKeyword("StudioWindow")]
    [ExportPushCommandContent]
    public class ExpressPushCommandContent : PushCommandContent
    {
        public override void CreateApplicationContent(ICommandPresentationContext context)
        {
            // no-op
        }
    }
}
