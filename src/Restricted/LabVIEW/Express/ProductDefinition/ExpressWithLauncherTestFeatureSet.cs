/*
 * A variant of the test feature set that puts back a working launcher control, built from the
 * host, where its base returns a null visual.
 */
using System.ComponentModel.Composition;
using NationalInstruments.Core;
using NationalInstruments.Shell;
using NationalInstruments.Shell.Launcher;

namespace NationalInstruments.Restricted.LabVIEW.Express.ProductDefinition
{
    public class ExpressWithLauncherTestFeatureSet : ExpressTestFeatureSet
    {
        /// <inheritdoc />
        public override PlatformVisual CreateLauncherControl()
        {
            return LauncherControl.Create(Host);
        }
    }
}
