using NationalInstruments.Shell;
using NationalInstruments.LabVIEW.Express.Resources;
using NationalInstruments.PlatformFramework.Resources;

namespace NationalInstruments.LabVIEW.Express
{
    [ExportUserPreferences(Weight = 1.0)]
    public class ExpressAboutPageProvider : UserPreferencesProvider
    {
        public override string PreferencesPageName
        {
            get { return LocalizedStrings.AboutOptionsControlPage_PreferencesPageName; }
        }

        public override IUserPreferencesPage CreatePage()
        {
            // The nested AboutOptionsControl initializer has no new, so it sets properties on the
            // control the page already owns rather than assigning a new control.
            return new AboutOptionsControlPage
                        {
                            FeatureSet = Host.GetSharedExportedValue<NationalInstruments.Core.IApplicationFeatureSet>(),
                            AboutOptionsControl =
                                {
                                    Copyright = ProductDefinitionStrings.Copyright,
                                    CustomText = ProductDefinitionStrings.ExpressAboutPageProvider_CreatePage_CustomText
                                }
                        };
        }
    }
}
