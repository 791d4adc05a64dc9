/*
 * Exports the Diagram palette for the NativeTarget keyword as one shared part, tagged with product
 * level Elemental.
 */
using System.ComponentModel.Composition;
using NationalInstruments.Core;
using NationalInstruments.SourceModel;


namespace NationalInstruments.LabVIEW.Express
{
    /// <summary>
    /// Exports a palette.
    /// </summary>
    [ExportPaletteLoader("Diagram")]
    [PartCreationPolicy(CreationPolicy.Shared)]
    [BindsToKeyword("NativeTarget")]
    [PartMetadata("ExportIdentifier", "ProductLevel:Elemental")]
    public class MeasurePaletteLoader : ResourcePaletteLoader
    {
        /// <inheritdoc />
        protected override string ResourcePath
        {
            get
            {
                // This is a resource name, not user text, so it is marked not localized. Renaming
                // or moving the XML file in the assembly changes the name it needs.
                return LocalizationHelpers.NotLocalized("NationalInstruments.LabVIEW.Express.Resources.MeasureElementalVIPalette.xml");
            }
        }
    }
}
