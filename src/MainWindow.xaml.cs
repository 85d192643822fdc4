/*
 * Hosts the application's tabbed shell and keeps the window chrome in step with the window state.
 * The constructor builds the XAML, hooks title dragging and a window message hook, and caps the
 * height. InitSpecificData then resolves the four tab views, the view model and the logger from
 * MelretroAppContainer and opens the Dashboard tab. ShowTab resets every tab button and view flag,
 * highlights the requested tab, places its view alone in UserControlGrid and clears that tab's
 * notification flag on the view model. Size changes, title double clicks and MaximizeWindow each
 * set WindowState together with the max button tooltip.
 */
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Interop;
using GarsaTec.Helper;
using GarsaTec.Interfaces.ViewModels;
using GarsaTec.Interfaces.Views;
using GarsaTec.Models;
using TracerX;

namespace GarsaTec
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window, IMainWindowView
    {
        #region Private Members

        /// <summary>
        /// Bound as DataContext; it holds the tab notification flags and the max button image path
        /// that this window writes.
        /// </summary>
        private IMainWindowViewModel _mainWindowViewModel;
        /// <summary>
        /// Used by the catch block in ShowTab, so it must be assigned before the first ShowTab
        /// call.
        /// </summary>
        private Logger _log;
        /// <summary>
        /// Each tab view is resolved once and reused; ShowTab moves the same instance in and out of
        /// UserControlGrid rather than creating a new one.
        /// </summary>
        private IDashboardView _dashboardView;
        private ILevelUpView _levelUpView;
        private IResourcesView _resourcesView;
        private IMoreFreeToolsView _moreFreeToolsView;

        #endregion

        #region Constructor
        /// <summary>
        /// Constructor for MainWindow
        /// </summary>
        public MainWindow()
        {
            InitializeComponent();
            // Pressing the left mouse button on the title grid starts a window drag.
            melretroTitle.MouseLeftButtonDown += (sender, args) => this.DragMove();
            // WndProc receives the window's messages once the handle exists, so a second start's
            // WM_SHOWFIRSTINSTANCE reaches it.
            this.SourceInitialized += (sender, args) => HwndSource.FromHwnd(new WindowInteropHelper(this).Handle).AddHook(WndProc);
            // Caps the height at that of a maximized window on the primary screen, which is also
            // the threshold Window_SizeChanged compares against.
            this.MaxHeight = System.Windows.SystemParameters.MaximizedPrimaryScreenHeight;
            // Runs after InitializeComponent because it ends with ShowTab, which styles named
            // buttons and fills UserControlGrid.
            this.InitSpecificData();
        }

        /// <summary>
        /// Any exception while switching tabs is logged with its stack trace and swallowed, so the
        /// window stays in whatever partial state was reached.
        /// </summary>
        public void ShowTab(MainTabs maintab)
        {
            try
            {
                //Set the default state of the page
                Style styleWithImage = this.SetDefaultState();
                //Call to activate Content control
                this.ActivateContentControl(maintab, styleWithImage);
                // Runs last, so a tab's notification flag is cleared only after its view was
                // placed without an exception.
                this.NotifyToOffNotificationSymbol(maintab);
            }
            catch (Exception ex)
            {
                this._log.Error(string.Format("Failed to Show Tab. {0}", ex.Message), ex.StackTrace);
            }            
        }

        /// <summary>
        /// The grid is cleared before each add, so it holds one view at a time. A MainTabs value
        /// with no case leaves the grid untouched, although SetDefaultState has already reset every
        /// button.
        /// </summary>
        private void ActivateContentControl(MainTabs maintab, Style styleWithImage)
        {
            switch (maintab)
            {
                case MainTabs.Dashboard:
                    btnDashboard.Style = styleWithImage;
                    this._dashboardView.MakeVisible = true;
                    this.UserControlGrid.Children.Clear();
                    // The view is added through a UserControl cast, so a tab view appears only if
                    // its resolved instance is a UserControl.
                    this.UserControlGrid.Children.Add(this._dashboardView as System.Windows.Controls.UserControl);
                    break;
                case MainTabs.LevelUp:
                    btnLevelUp.Style = styleWithImage;
                    this._levelUpView.MakeVisible = true;
                    this.UserControlGrid.Children.Clear();
                    this.UserControlGrid.Children.Add(this._levelUpView as System.Windows.Controls.UserControl);
                    break;
                case MainTabs.Resources:
                    btnResources.Style = styleWithImage;
                    this._resourcesView.MakeVisible = true;
                    this.UserControlGrid.Children.Clear();
                    this.UserControlGrid.Children.Add(this._resourcesView as System.Windows.Controls.UserControl);
                    break;
                case MainTabs.MoreFreeTools:
                    btnMoreFreeTools.Style = styleWithImage;
                    this._moreFreeToolsView.MakeVisible = true;
                    this.UserControlGrid.Children.Clear();
                    this.UserControlGrid.Children.Add(this._moreFreeToolsView as System.Windows.Controls.UserControl);
                    break;
            }
        }

        public void ShowWindow()
        {
            this.Show();
        }

        public void MinimizeWindow()
        {
            this.WindowState = WindowState.Minimized;
        }

        /// <summary>
        /// Toggles through ChangeWindowState and returns the image path for the new state; for
        /// example, going from Normal yields the restore icon path.
        /// </summary>
        public string MaximizeWindow(bool isRestore)
        {
            return this.ChangeWindowState();
        }

        public void ExitWindow()
        {
            this.Close();
        }

        #endregion

        #region Private Methods
        /// <summary>
        /// Used to instatiate classes and initial data to be presented in the view
        /// </summary>
        private void InitSpecificData()
        {
            // Resolution uses as-casts, so a type the container cannot supply becomes null here
            // instead of throwing.
            this._dashboardView = MelretroAppContainer.ResolveInstance(typeof(IDashboardView)) as IDashboardView;
            this._levelUpView = MelretroAppContainer.ResolveInstance(typeof(ILevelUpView)) as ILevelUpView;
            this._resourcesView = MelretroAppContainer.ResolveInstance(typeof(IResourcesView)) as IResourcesView;
            this._moreFreeToolsView = MelretroAppContainer.ResolveInstance(typeof(IMoreFreeToolsView)) as IMoreFreeToolsView;
            
            this._mainWindowViewModel = MelretroAppContainer.ResolveInstance(typeof(IMainWindowViewModel)) as IMainWindowViewModel;
            this._log = MelretroAppContainer.ResolveInstance(typeof(Logger)) as Logger;
            // The view model becomes DataContext only when it resolved; otherwise the bindings
            // have no source.
            if (this._mainWindowViewModel != null)
            {
                this.DataContext = this._mainWindowViewModel;
            }

            // Opens on Dashboard. This must follow the assignments above because ShowTab and its
            // helpers use the views, the view model and the logger.
            this.ShowTab(MainTabs.Dashboard);
            this.Closed += (sender, args) => this.Close();
        }

        /// <summary>
        /// Every button first gets the plain style. Dashboard's view is flagged visible and the
        /// other three are hidden, and ActivateContentControl then flags the chosen tab's view
        /// visible. The highlighted style is returned for ActivateContentControl to put on the
        /// chosen button.
        /// </summary>
        private Style SetDefaultState()
        {
            var styleWithImage = this.FindResource("WindowButtonStyleWithImage") as Style;
            var styleWithOutImage = this.FindResource("WindowButtonStyle") as Style;

            btnDashboard.Style = styleWithOutImage;
            btnLevelUp.Style = styleWithOutImage;
            btnResources.Style = styleWithOutImage;
            btnMoreFreeTools.Style = styleWithOutImage;

            this._dashboardView.MakeVisible = true;
            this._levelUpView.MakeVisible = false;
            this._resourcesView.MakeVisible = false;
            this._moreFreeToolsView.MakeVisible = false;
            
            return styleWithImage;
        }

        private void NotifyToOffNotificationSymbol(MainTabs maintab)
        {
            // Dashboard has no notification flag, so only the three other tabs are checked.
            if (maintab != MainTabs.Dashboard)
            {
                // Each flag is written only while it is true, so selecting a tab whose flag is
                // already off sets nothing on the view model.
                if (maintab == MainTabs.LevelUp && this._mainWindowViewModel.LevelUpNotification)
                {
                    this._mainWindowViewModel.LevelUpNotification = false;
                }
                else if (maintab == MainTabs.MoreFreeTools && this._mainWindowViewModel.MoreFreeToolsNotification)
                {
                    this._mainWindowViewModel.MoreFreeToolsNotification = false;
                }
                else if (maintab == MainTabs.Resources && this._mainWindowViewModel.ResourcesNotification)
                {
                    this._mainWindowViewModel.ResourcesNotification = false;
                }
            }
        }

        /// <summary>
        /// Used to notify when the window size is changed.
        /// When max height is reached the window state is changed to Maximized or Normal and parallel the max button is updated. 
        /// </summary>
        /// <param name="sender">MainWindow object</param>
        /// <param name="e">Size changed event</param>
        private void Window_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // The window counts as maximized only when both dimensions reach the primary screen
            // limits. On a 1920-wide screen, a full-height window 1920 wide becomes Maximized,
            // while one 1919 wide falls through to Normal. Because MaxHeight equals this height,
            // the height can reach the threshold but not pass it.
            if (e.NewSize.Height >= System.Windows.SystemParameters.MaximizedPrimaryScreenHeight)
            {
                if (e.NewSize.Width >= System.Windows.SystemParameters.FullPrimaryScreenWidth)
                {
                    this.WindowState = WindowState.Maximized;
                    _mainWindowViewModel.MaxButtonImagePath = "../Assets/Restore-Icon-Orange.png";
                    maxRestBtn.ToolTip = "Restore";
                    return;
                }
            }

            // Any other size returns the window to Normal with the maximize tooltip and image.
            this.WindowState = WindowState.Normal;
            maxRestBtn.ToolTip = "Maximize";
            _mainWindowViewModel.MaxButtonImagePath = "../Assets/Maximize-Melretro.png";
        }

        /// <summary>
        /// Used to notify when "melretroTitle" or "MelretroImage" controls are double clicked. 
        /// The behavior is to change the window state (Normal or Maximized) and parallel update the max button image (path) too.
        /// The window cannot be resized when maximized.
        /// </summary>
        /// <param name="sender">MainWindow object</param>
        /// <param name="e">Mouse button event</param>
        private void Window_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // The state toggles only when the double-click target is the app border, the title
            // grid, the title image or one of the three title text blocks. Targets are matched by
            // type name and element name, and a double click whose target is any other element
            // does nothing.
            if (e.MouseDevice.Target != null && e.MouseDevice.Target.GetType().Name == "Border" && ((System.Windows.Controls.Border)e.MouseDevice.Target).Name == "appBorder" ||
                e.MouseDevice.Target != null && e.MouseDevice.Target.GetType().Name == "Grid" && ((System.Windows.Controls.Grid)e.MouseDevice.Target).Name == "melretroTitle" ||
                e.MouseDevice.Target != null && e.MouseDevice.Target.GetType().Name == "Image" && ((System.Windows.Controls.Image)e.MouseDevice.Target).Name == "melretroImage" ||
                e.MouseDevice.Target != null && e.MouseDevice.Target.GetType().Name == "TextBlock" && (((System.Windows.Controls.TextBlock)e.MouseDevice.Target).Name == "melretroText1" || ((System.Windows.Controls.TextBlock)e.MouseDevice.Target).Name == "melretroText2") ||
                e.MouseDevice.Target != null && e.MouseDevice.Target.GetType().Name == "TextBlock" && ((System.Windows.Controls.TextBlock)e.MouseDevice.Target).Name == "melretroVersion")
            {
                // The returned image path is discarded here, so on this route only WindowState and
                // the tooltip change.
                ChangeWindowState();
            }
        }

        /// <summary>
        /// Used to change the state of the window (from Normal to Maximized)
        /// </summary>
        /// <returns>The path of the max button image "Maximize-Icon-Orange.png" by default</returns>
        private string ChangeWindowState()
        {
            // Replaced in both branches, so the empty string is never returned.
            string maxButtonImagePath = string.Empty;

            // Maximized goes to Normal with the maximize image; any other state, Minimized
            // included, goes to Maximized with the restore image.
            if (this.WindowState == WindowState.Maximized)
            {
                this.WindowState = WindowState.Normal;
                maxButtonImagePath = "../Assets/Maximize-Melretro.png";
                maxRestBtn.ToolTip = "Maximize";
            }
            else
            {
                this.WindowState = WindowState.Maximized;
                maxButtonImagePath = "../Assets/Restore-Icon-Orange.png";
                maxRestBtn.ToolTip = "Restore";
            }

            return maxButtonImagePath;
        }
        #endregion

        #region Public Methods

        /// <summary>
        /// Used to call "ShowToFront" from "WinApi"
        /// </summary>
        /// <param name="hwnd">Window handle</param>
        /// <param name="msg">Message code</param>
        /// <param name="wParam">Identify first message</param>
        /// <param name="lParam">Identify second message</param>
        /// <param name="handled">Message has been process successfully or fail</param>
        /// <returns>IntPtr.Zero by default</returns>
        private IntPtr WndProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            // When this message arrives, the window is raised to the front.
            if (msg == SingleInstance.WM_SHOWFIRSTINSTANCE)
            {
                WinApi.ShowToFront(hwnd);
            }

            // handled is left unchanged and zero is returned, so every message, this one included,
            // still reaches further processing.
            return IntPtr.Zero;
        }

        #endregion
    }
}
