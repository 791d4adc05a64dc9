/*
 * Test product definition built on ExpressFeatureSet. It allows one extra tool window, creates no
 * dev system, shows no launcher, always permits the overload-group command and gives the
 * application a test name.
 */
using NationalInstruments.Core;
using NationalInstruments.Shell;
using System;
using NationalInstruments.SourceModel;
using NationalInstruments.SourceModel.Envoys;

namespace NationalInstruments.Restricted.LabVIEW.Express.ProductDefinition
{
    /// <summary>
    /// This is product definition for QA tests.
    /// </summary>
    public class ExpressTestFeatureSet : NationalInstruments.LabVIEW.Express.ExpressFeatureSet
    {

        public ExpressTestFeatureSet()
            : base()
        {
            // This runs after the base constructor has run, so the GUID is added to whatever list
            // the base set up.
            AllowedToolWindows.Add(new Guid("{7B4ED3BC-CF75-4994-9D5E-26A4BA71DB06}"));
        }

        
        protected override ITargetScopeService CreateDevSystem(Project project)
        {
            return null;
        }

        public override PlatformVisual CreateLauncherControl()
        {
            return PlatformVisual.NullVisual;
        }

        public override bool CanExecuteCommand(ICommandEx command, object sender, object commandParameter, DocumentEditSite editSite, ref bool handled)
        {

            // This command is allowed without consulting the base or setting handled; every other
            // command goes to the base check.
            if (command.UniqueId == VI.Design.VIDocumentCommandUniqueIds.OverloadGroupCommandUniqueId)
            {
                return true;
            }

            return base.CanExecuteCommand(command, sender, commandParameter, editSite, ref handled);

        }

        public override string ApplicationShortName {
            get
            {
                return LocalizationHelpers.NotLocalized("DAQExpress Test Application");
            }
        }
    }
}
