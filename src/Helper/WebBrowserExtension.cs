using System;
using System.Diagnostics;
using System.Windows.Controls;
using System.Windows.Navigation;
using GarsaTec.Models;

namespace GarsaTec.Helper
{
    /// <summary>
    /// Shows a configured page in a browser control. The page stays in the control, while any other
    /// address that the user follows opens in the system browser.
    /// </summary>
    public class WebBrowserExtension
    {
        private bool _isLoadingPage;

        /// <summary>
        /// Navigates the browser to the address stored in the settings under the key's name
        /// </summary>
        public void LoadDynamicPage(WebBrowser webBrowser, DynamicServerPageKeysEnum key)
        {
            _isLoadingPage = true;
            webBrowser.Navigate(new Uri(Utility.ReadFromConfig(key.ToString())));
        }

        /// <summary>
        /// Lets the configured page load; any later navigation is cancelled here and sent to the
        /// system browser.
        /// </summary>
        public void WebBrowser_Navigating(WebBrowser webBrowser, object sender, NavigatingCancelEventArgs e)
        {
            if (!_isLoadingPage && e.Uri != null)
            {
                e.Cancel = true;
                Process.Start(e.Uri.ToString());
            }
        }

        /// <summary>
        /// Nothing is needed once the page has been reached; the load ends in LoadCompleted.
        /// </summary>
        public void WebBrowser_Navigated(WebBrowser webBrowser, object sender, NavigationEventArgs e)
        {
        }

        /// <summary>
        /// The configured page has loaded, so the next navigation is the user's.
        /// </summary>
        public void WebBrowser_LoadCompleted(WebBrowser webBrowser, object sender, NavigationEventArgs e)
        {
            _isLoadingPage = false;
        }
    }
}
