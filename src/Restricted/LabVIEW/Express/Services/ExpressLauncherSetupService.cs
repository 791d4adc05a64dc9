/*
 * Brands the launcher start screen with the product's images, colour and page texts, handling only
 * a few cases and passing every other request to the base setup service. ShowNetworkSystemsPage is
 * a get-only auto-property with no initializer, so it stays false.
 */
using NationalInstruments.Core;
using NationalInstruments.LabVIEW.Express;
using NationalInstruments.LabVIEW.Express.Resources;
using NationalInstruments.Shell.Launcher;
using NationalInstruments.Shell.Launcher.View;
using NationalInstruments.SystemDiagram.Launcher;
using NationalInstruments.Compiler;
namespace NationalInstruments.Restricted.LabVIEW.Express.Services
{
    [ExportSetupService(0.5)]
    public class ExpressLauncherSetupService : BaseLauncherSetupService
    {
        /// <inheritdoc />
        public override PlatformImage GetApplicationSpecificImage(LauncherApplicationSpecificImage kind)
        {
            switch (kind)
            {
                // An ApplicationImagePicker picks the header image from the images in the
                // Images/ApplicationWelcomeImages folder of the assembly holding
                // ExpressFeatureSet. A new retriever and picker are built on each call.
                case LauncherApplicationSpecificImage.ApplicationHeaderImage:
                    OrderedImageRetriever imageRetriever = new ResourceFolderImageRetriever(typeof(ExpressFeatureSet), "Images/ApplicationWelcomeImages");
                    ApplicationImagePicker applicationImagePicker = new ApplicationImagePicker(imageRetriever);

                    return applicationImagePicker.Image;
                case LauncherApplicationSpecificImage.ApplicationLogoMonochromeImage:
                    // The bitmap loads from a fixed resource path and converts to PlatformImage.
                    return ResourceHelpers.LoadBitmapImage(typeof(ExpressFeatureSet), "Images/LabVIEW Logo White Express.png");
                default:
                    return base.GetApplicationSpecificImage(kind);
            }

        }

        /// <summary>
        /// Parsed once, when the instance is created, from an ARGB hex string marked as not
        /// localized.
        /// </summary>
        public override PlatformBrush ApplicationColor { get; } = PlatformBrush.Parse(LocalizationHelpers.NotLocalized("#FF914E91"));


        /// <inheritdoc />
        public override string GetLauncherString(System.Guid pageId, LauncherStringType stringType)
        {
            // Only known page ids get product text; the rest break out to the base. For example,
            // TileLongTitle for the discovered-system welcome card returns its own title, but
            // PageDescription for that card falls through to the base.
            switch (stringType)
            {
                case LauncherStringType.TileLongTitle:
                    if (pageId == CommonPageIdentifiers.LearningPageId)
                        return ProductDefinitionStrings.LearningPageLongTitle;
                    if (pageId == CommonPageIdentifiers.ProjectsPageId)
                        return ProductDefinitionStrings.ProjectsPageLongTitle;
                    if (pageId == WelcomeCardIdentifiers.CreateDiscoveredSystemWelcomeCardId)
                        return ProductDefinitionStrings.CreateDiscoveredSystemLongTitle;
                    break;
                case LauncherStringType.PageDescription:
                    if (pageId == CommonPageIdentifiers.LearningPageId)
                        return ProductDefinitionStrings.LearningPageDescription;
                    if (pageId == CommonPageIdentifiers.ProjectsPageId)
                        return ProductDefinitionStrings.ProjectsPageDescription;
                    break;
            }
            return base.GetLauncherString(pageId, stringType);
        }

        /// <inheritdoc />
        public override bool ShowNetworkSystemsPage { get; }
    }
}
