namespace SoMachineWebInstaller.Helper
{
    using System.IO;
    using System.Text;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Documents;

    /// <summary>
    /// helper class that provide rtf file support for flow document
    /// </summary>
    public class RichTextBoxHelper : DependencyObject
    {
        /// <summary>
        /// identifies documentrtf property
        /// </summary>
        public static readonly DependencyProperty DocumentXamlProperty =
            DependencyProperty.RegisterAttached(
                        "DocumentRtf",
                        typeof(string),
                        typeof(RichTextBoxHelper),
                        new FrameworkPropertyMetadata()
                        {
                            BindsTwoWayByDefault = true,
                            PropertyChangedCallback = (obj, e) =>
                            {
                                // The cast throws if the attached property is set on anything
                                // other than a RichTextBox.
                                var richTextBox = (RichTextBox)obj;

                                var rtfStringTemplate = GetDocumentRtf(richTextBox);
                                // Null clears nothing: the box keeps its current document.
                                if (rtfStringTemplate == null)
                                {
                                    return;
                                }

                                // A new document is built on each change, so earlier content is
                                // replaced, not appended.
                                var xamlDocument = new FlowDocument();

                                // Load the RTF in to the document
                                TextRange range = new TextRange(xamlDocument.ContentStart, xamlDocument.ContentEnd);
                                // The RTF text is encoded as UTF-8 bytes before loading; RTF
                                // itself is ASCII with escapes, so plain RTF round-trips
                                // unchanged.
                                using (MemoryStream stream = new MemoryStream(Encoding.UTF8.GetBytes(rtfStringTemplate)))
                                {
                                    // Malformed RTF makes Load throw inside the property callback.
                                    range.Load(stream, DataFormats.Rtf);
                                }

                                // Set the document
                                richTextBox.Document = xamlDocument;
                            }
                        });

        /// <summary>
        /// returns document rtf for a richtxtbox
        /// </summary>
        /// <param name="obj">object value for the richtxtbox</param>
        /// <returns>string</returns>
        public static string GetDocumentRtf(DependencyObject obj)
        {
            // The registered property name is DocumentRtf, which matches these Get/Set accessor
            // names, as XAML attached-property lookup requires.
            return (string)obj.GetValue(DocumentXamlProperty);
        }

        /// <summary>
        /// set document rtf for a richtxtbox
        /// </summary>
        /// <param name="obj">object value for the richtxtbox</param>
        /// <param name="value">string value for the richtxtbox</param>
        public static void SetDocumentRtf(DependencyObject obj, string value)
        {
            obj.SetValue(DocumentXamlProperty, value);
        }
    }
}
