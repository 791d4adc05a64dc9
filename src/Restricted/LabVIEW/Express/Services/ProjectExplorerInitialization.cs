/*
 * Exported under both the concrete class and the interface, it leaves the project explorer as
 * created: both callbacks do nothing and no hidden files or folders are listed.
 */
using System.Collections.Generic;
using System.ComponentModel.Composition;
using NationalInstruments.Core;
using NationalInstruments.ProjectExplorer;
using NationalInstruments.ProjectExplorer.Design;
using NationalInstruments.Shell;

namespace NationalInstruments.Restricted.LabVIEW.Express.Services
{
    [Export(typeof(ProjectExplorerInitialization))]
    [Export(typeof(IProjectExplorerInitialization))]
    public class ProjectExplorerInitialization : IProjectExplorerInitialization
    {
        public void OnProjectExplorerCreated(ProjectExplorerViewModel projectExplorerViewModel)
        {
            // no-op by design
        }

        public IList<string> HiddenFilesAndFolders
        {
            // Returns null rather than an empty list, on every call.
            get { return null; }
        }

        public void OnValidateStateChanged(ProjectExplorerViewModel projectExplorerViewModel)
        {
            // no-op by design
        }
    }
}
