using System;

namespace BrateVo.DotRike
{
    /// <summary>
    /// A row of the option menu; rows that open a page or a document carry what they open.
    /// </summary>
    [System.Text.Json.Serialization.JsonConverter(typeof(OptionMenu.JsonConverter))]
    public class OptionMenu
    {
        public OptionMenuType Discriminator { get; private set; }

        public string Title { get; private set; }

        internal class JsonConverter : DiscriminatedJsonConverter<OptionMenu, OptionMenuType>
        {
            protected override Type GetConcreteType(OptionMenuType discriminator)
            {
                switch (discriminator)
                {
                    case OptionMenuType.PrivacyPolicy: return typeof(OptionMenuPrivacyPolicy);
                    case OptionMenuType.Support_1: return typeof(OptionMenuSupport);
                    case OptionMenuType.HowToPlay: return typeof(OptionMenuHowToPlay);
                    case OptionMenuType.Release: return typeof(OptionMenuOpenUrl);
                }
                return typeof(Plain);
            }
        }

        /// <summary>
        /// A row that opens nothing of its own.
        /// </summary>
        sealed class Plain : OptionMenu
        {
        }
    }

    public class OptionMenuPrivacyPolicy : OptionMenu
    {
        public string Url { get; private set; }
    }

    public class OptionMenuSupport : OptionMenu
    {
        public DocumentItem[] FaqItems { get; private set; }
    }

    public class OptionMenuHowToPlay : OptionMenu
    {
        public DocumentItem[] Items { get; private set; }
    }

    public class OptionMenuOpenUrl : OptionMenu
    {
        public string Url { get; private set; }
    }

    /// <summary>
    /// A paragraph of a document (how to play, FAQ): a header, a text or an illustration.
    /// </summary>
    [System.Text.Json.Serialization.JsonConverter(typeof(DocumentItem.JsonConverter))]
    public class DocumentItem
    {
        public DocumentItemType Discriminator { get; private set; }

        internal class JsonConverter : DiscriminatedJsonConverter<DocumentItem, DocumentItemType>
        {
            protected override Type GetConcreteType(DocumentItemType discriminator)
            {
                switch (discriminator)
                {
                    case DocumentItemType.Header: return typeof(DocumentItemHeader);
                    case DocumentItemType.Text: return typeof(DocumentItemText);
                }
                return typeof(Plain);
            }
        }

        /// <summary>
        /// A paragraph with nothing of its own (an illustration).
        /// </summary>
        sealed class Plain : DocumentItem
        {
        }
    }

    public class DocumentItemHeader : DocumentItem
    {
        public string Text { get; private set; }
    }

    public class DocumentItemText : DocumentItem
    {
        public string Text { get; private set; }
    }
}
