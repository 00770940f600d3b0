/*
 * Attached property that lets a RichTextBox bind its content as an RTF string. Setting the value
 * parses it into a new FlowDocument and replaces the box's document. The static get and set
 * accessors read and write this one property, which binds two-way by default.
 */
using System.IO;
using System.Text;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Controls;

namespace JaldeMex.Installer.Helper
{
    public class RichTextBoxHelper : DependencyObject
    {
        /// <summary>
        /// Registered under the name DocumentRtf so that GetDocumentRtf and SetDocumentRtf pair
        /// with it as attached-property accessors.
        /// </summary>
        public static readonly DependencyProperty DocumentXamlProperty = DependencyProperty.RegisterAttached(
            "DocumentRtf",
            typeof(string),
            typeof(RichTextBoxHelper),
            new FrameworkPropertyMetadata
            {
                BindsTwoWayByDefault = true,
                PropertyChangedCallback = (obj, e) =>
                {
                    var richTextBox = (RichTextBox)obj;
                    string newDocument = GetDocumentRtf(richTextBox);
                    // A null value leaves the current document in place instead of clearing it.
                    if (newDocument == null)
                        return;

                    // Parse the RTF to a document
                    var doc = new FlowDocument();
                    TextRange range = new TextRange(doc.ContentStart, doc.ContentEnd);
                    // The string is encoded as UTF-8 bytes and loaded as RTF into the empty range
                    // covering the whole new document.
                    range.Load(new MemoryStream(Encoding.UTF8.GetBytes(newDocument)), DataFormats.Rtf);

                    // Set the document
                    richTextBox.Document = doc;
                }
            }
        );

        public static string GetDocumentRtf(DependencyObject obj)
        {
            return (string)obj.GetValue(DocumentXamlProperty);
        }

        public static void SetDocumentRtf(DependencyObject obj, string value)
        {
            obj.SetValue(DocumentXamlProperty, value);
        }
    }
}
