/*
 * Defines the edition's single error message and the provider of its text. A descriptor pairs the
 * dictionary name "ExpressError" with the key NodeNotSupportedInMeasure and is wrapped in an
 * error-severity DfirMessage in the disallowed-node category. The provider is exported with that
 * dictionary name as metadata and hands out the ExpressErrors resource manager for descriptions,
 * with no attribute titles or value translator.
 */
using NationalInstruments.Compiler.SemanticAnalysis;
using NationalInstruments.Dfir;
using NationalInstruments.SourceModel;
using System;
using System.ComponentModel.Composition;
using Res = NationalInstruments.LabVIEW.Express.ExpressErrors;

namespace NationalInstruments.Compiler
{
    static class ExpressUserMessage
    {
        #region Constants

        /// <summary>
        /// Used by both the descriptors and the provider's export metadata, which keeps the two
        /// tied to one name.
        /// </summary>
        public const string ResourceDictionaryName = "ExpressError";

        #endregion

        static MessageDescriptor CreateMessageDescriptor(string messageKey)
        {
            return new MessageDescriptor(ResourceDictionaryName, messageKey);
        }

        public static readonly MessageDescriptor NodeNotSupportedInMeasure = CreateMessageDescriptor("NodeNotSupportedInMeasure");

        /// <summary>
        /// Static fields initialize in text order, so this must stay below
        /// NodeNotSupportedInMeasure or it would be built with a null descriptor.
        /// </summary>
        public static readonly DfirMessage NodeNotSupportedInMeasureDfirMessage = new DfirMessage(MessageSeverity.Error, BuiltInMessageCategory.DisallowedNodeError, NodeNotSupportedInMeasure);
    }

    /// <summary>
    /// User message string resource provider for Express
    /// </summary>
    [Export(typeof(CommonModel.IStringResourceProvider))]
    [ExportMetadata("ResourceDictionary", ExpressUserMessage.ResourceDictionaryName)]
    public sealed class ExpressUserMessageProvider : CommonModel.IStringResourceProvider
    {
        #region Localization

        public System.Resources.ResourceManager Descriptions
        {
            get
            {
                return Res.ResourceManager;
            }
        }

        public System.Resources.ResourceManager AttributeTitles
        {
            get
            {
                return null;
            }
        }

        public Func<string, object, string> AttributeValuesTranslator
        {
            get
            {
                return null;
            }
        }

        #endregion
    }
}
