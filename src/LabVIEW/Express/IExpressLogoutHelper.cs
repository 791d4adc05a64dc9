using System.Threading.Tasks;

namespace NationalInstruments.LabVIEW.Express
{
    /// <summary>
    /// Lets a logout close the current project without offering the user a cancel.
    /// </summary>
    public interface IExpressLogoutHelper
    {
        /// <summary>
        /// Gets whether a cancel prompt raised now must not offer cancel.
        /// </summary>
        bool DisableCancel { get; }

        /// <summary>
        /// Closes the current project without allowing the user to cancel.
        /// </summary>
        Task BeginCloseProjectWithoutCancel();
    }
}
