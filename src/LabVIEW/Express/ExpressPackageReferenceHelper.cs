using System;
using System.Collections.Generic;
using NationalInstruments.Linking;

namespace NationalInstruments.LabVIEW.Express
{
    /// <summary>
    /// Names the packages whose functionality the product allows without checking the node
    /// whitelists.
    /// </summary>
    internal static class ExpressPackageReferenceHelper
    {
        private static readonly HashSet<string> _approvedPackages = new HashSet<string>(StringComparer.OrdinalIgnoreCase)
        {
            "NI-DAQmx"
        };

        /// <summary>
        /// Returns true when the package is one of the approved packages.
        /// </summary>
        public static bool IsAnApprovedFunctionality(AbstractPackageInformation package)
        {
            return _approvedPackages.Contains(package.Name);
        }
    }
}
