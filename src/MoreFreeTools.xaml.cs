/*
 * Shows the page whose address is configured under MoreFreeToolsPage in a browser control, and
 * shows or collapses itself through MakeVisible. The constructor hands the browser's navigation
 * events to a WebBrowserExtension that this control owns, then starts the load. That extension's
 * loading flag keeps the configured page in the control and sends any link the user follows to the
 * system browser.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;
using GarsaTec.Helper;
using GarsaTec.Interfaces.Views;
using GarsaTec.Models;

namespace GarsaTec
{
    /// <summary>
    /// Interaction logic for MoreFreeTools.xaml
    /// </summary>
    public partial class MoreFreeTools : UserControl, IMoreFreeToolsView, INotifyReloadPage
    {
        private bool _makeVisible;
        private WebBrowserExtension _webBrowserExtension;

        public MoreFreeTools()
        {
            InitializeComponent();
            _webBrowserExtension = new WebBrowserExtension();
            // These are attached before the first load, so LoadCompleted clears the loading flag
            // once this page has loaded.
            moreFreeToolsWebBrowser.Navigating += WebBrowser_Navigating;
            moreFreeToolsWebBrowser.LoadCompleted += WebBrowser_LoadCompleted;
            moreFreeToolsWebBrowser.Navigated += WebBrowser_Navigated;
            _webBrowserExtension.LoadDynamicPage(moreFreeToolsWebBrowser, DynamicServerPageKeysEnum.MoreFreeToolsPage);
        }

        private void WebBrowser_Navigated(object sender, NavigationEventArgs e)
        {
            _webBrowserExtension.WebBrowser_Navigated(moreFreeToolsWebBrowser,sender,e);
        }
        private void WebBrowser_LoadCompleted(object sender, NavigationEventArgs e)
        {
            _webBrowserExtension.WebBrowser_LoadCompleted(moreFreeToolsWebBrowser, sender, e);
        }
        private void WebBrowser_Navigating(object sender, NavigatingCancelEventArgs e)
        {
            _webBrowserExtension.WebBrowser_Navigating(moreFreeToolsWebBrowser, sender, e);
        }

        /// <summary>
        /// Setting the flag again lets this navigation through, and the address is read afresh from
        /// the config file.
        /// </summary>
        public void ReloadPage()
        {
            _webBrowserExtension.LoadDynamicPage(moreFreeToolsWebBrowser, DynamicServerPageKeysEnum.MoreFreeToolsPage);
        }

        public bool MakeVisible
        {
            get
            {
                return _makeVisible;
            }
            set
            {
                _makeVisible = value;
                Visibility = _makeVisible ? Visibility.Visible : Visibility.Collapsed ;
            }
        }
    }
}
