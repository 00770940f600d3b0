/*
 * Defines an attached string property named Body for WebBrowser controls; setting it through
 * SetBody or a binding runs OnBodyChanged, which points the browser at a fixed local page.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace SoMachineWebInstaller.Helper
{
    public class WebBrowserHelper
    {
        #region Body property

        public static readonly DependencyProperty BodyProperty = DependencyProperty.RegisterAttached(
            "Body",
            typeof(string),
            typeof(WebBrowserHelper),
            new PropertyMetadata(OnBodyChanged));

        public static string GetBody(DependencyObject dependencyObject)
        {
            return (string)dependencyObject.GetValue(BodyProperty);
        }

        public static void SetBody(DependencyObject dependencyObject, string body)
        {
            dependencyObject.SetValue(BodyProperty, body);
        }

        private static void OnBodyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // The cast throws if the property is attached to an element that is not a WebBrowser.
            WebBrowser webBrowser = (WebBrowser)d;
            string filePath = "file:///" + System.IO.Path.GetDirectoryName(System.Reflection.Assembly.GetEntryAssembly().Location) +
                "\\Advertisement\\AdvertisementPage.html";
            webBrowser.Source = new Uri(filePath.Replace("\\", "/"));            
        }
        #endregion

    }
}
