/*
 * Overrides the default online help settings so help lookups use the "daqexpress" namespace and
 * ExpressFeatureSet.InternalVersionString, leaving all other behaviour to
 * DefaultOnlineHelpSupport.
 */
using NationalInstruments.ContextualHelp;
using NationalInstruments.LabVIEW.Express;
namespace NationalInstruments.Restricted.LabVIEW.Express.Services
{
    [ExportOnlineHelpSupport(0.5)]
    public class ExpressOnlineHelpSupport : DefaultOnlineHelpSupport
    {
        public override string OnlineHelpVersion
        {
            get
            {
                return ExpressFeatureSet.InternalVersionString;
            }
        }

        public override string OnlineHelpNamespace
        {
            get
            {
                return "daqexpress";
            }
        }
    }
}
