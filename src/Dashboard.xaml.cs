/*
 * Shows two stacked horizontal OxyPlot bar charts, one for memory held by memory-optimized
 * database objects and one for server memory, each with three text readouts beside it. The view
 * model comes from MelretroAppContainer and becomes the DataContext, and its begin and end process
 * events switch the cursor between wait and arrow. UpdateDatabaseMemoryOptimization and
 * UpdateServerMemoryUsage each build a fresh PlotModel on the UI thread through Dispatcher.Invoke
 * and replace the chart that is shown. ResetAll clears both charts and all readouts, and
 * exceptions raised inside the dispatched blocks are written to the resolved Logger.
 */
using System;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using GarsaTec.Helper;
using GarsaTec.Interfaces.ViewModels;
using GarsaTec.Interfaces.Views;
using GarsaTec.Models;
using OxyPlot;
using OxyPlot.Axes;
using OxyPlot.Series;
using OxyPlot.Wpf;
using TracerX;
using System.Windows.Input;

namespace GarsaTec
{
    /// <summary>
    /// Interaction logic for Dashboard.xaml
    /// </summary>
    public partial class Dashboard : UserControl, IDashboardView
    {
        public PlotModel _plotModel { get; private set; }
        public PlotModel _plotModelDiskIO { get; private set; }
        private Func<double, double, double, double> Function { get; set; }

        private readonly Stopwatch _watch = new Stopwatch();

        private Logger _log;

        /// <summary>
        /// Initializes a new instance of the <see cref="Dashboard"/> class.
        /// </summary>
        public Dashboard()
        {
            // Must run first, because it creates the named plot views and text blocks that the
            // other methods write to.
            InitializeComponent();
            // The object is cast with as, and both event subscriptions below cast DataContext
            // again, so they need the container to return an IDashboardViewModel.
            // Dispatcher.Invoke in each handler moves the cursor change onto this control's UI
            // thread, so the view model can raise the events from any thread; begin shows the wait
            // cursor and end restores the arrow.
            DataContext = MelretroAppContainer.ResolveInstance(typeof (IDashboardViewModel)) as IDashboardViewModel;
            ((IDashboardViewModel) DataContext).OnBeginProcess += new ProcessInformer(()=>

                Dispatcher.Invoke(()=>Cursor=Cursors.Wait)
                );

            ((IDashboardViewModel)DataContext).OnEndProcess += new ProcessInformer(() =>
                Dispatcher.Invoke(() => Cursor = Cursors.Arrow)
            );

            // The catch blocks of the two update methods and ResetAll use this logger to record
            // the message and stack trace of a failed UI update.
            _log = MelretroAppContainer.ResolveInstance(typeof(Logger)) as Logger;
        }


        /// <summary>
        /// Draws one horizontal bar with three stacked segments for system tables, tables and
        /// indexes, and copies the three raw strings into their text blocks. For example, 12, 40
        /// and 8 give a bar from 0 to 60 that is split at 12 and 52.
        /// </summary>
        public void UpdateDatabaseMemoryOptimization(DatabaseMemoryOptimized databaseMemoryOptimized)
        {

                #region PlotMemoryOptimizedObjects

                var Items = new Collection<BarChartItem>
                    {
                        new BarChartItem
                        {
                            // One item with an empty label gives a single unlabeled category, so
                            // the chart is one bar.
                            Label = string.Empty,
                            SystemTables = Convert.ToDouble(databaseMemoryOptimized.OptimizedSystemObjectsSpace),
                            Tables = Convert.ToDouble(databaseMemoryOptimized.OptimizedTableSpace),
                            Indexes = Convert.ToDouble(databaseMemoryOptimized.OptimizedIndexSpace),
                        }
                    };

                try
                {
                    // Invoke blocks until the UI thread has run the delegate, and an exception
                    // thrown inside the delegate is rethrown here, where the catch logs it.
                    Dispatcher.Invoke(() =>
                        {

                            // Every call creates a new model and replaces the previous one, so
                            // nothing from an earlier update carries over.
                            var model = new PlotModel
                            {
                                Title = "Memory Used by Memory Optimized Objects (MB)", TitleFont = "Arial", LegendPlacement = LegendPlacement.Outside, LegendPosition = LegendPosition.BottomCenter, LegendOrientation = LegendOrientation.Horizontal,TitleFontSize = 12
                            };

                            // With the category axis on the left, the BarSeries below are drawn
                            // horizontally; the axis and all series read the same Items
                            // collection.
                            model.Axes.Add(new CategoryAxis { Position = AxisPosition.Left, ItemsSource = Items, LabelField = "Label" });
                            // MinimumPadding 0 starts the bars flush at the origin, and
                            // AbsoluteMinimum 0 keeps panning or zooming from going below zero.
                            model.Axes.Add(new LinearAxis { Position = AxisPosition.Bottom, MinimumPadding = 0, AbsoluteMinimum = 0 });

                            // IsStacked on all three series places each value after the previous
                            // one on the same bar, in the order the series are added, so this
                            // series is the leftmost segment.
                            model.Series.Add(new BarSeries
                            {
                                Title = "System Tables",
                                Font = "Arial",
                                ItemsSource = Items,
                                ValueField = "SystemTables",
                                IsStacked = true,
                                FillColor = OxyColors.DarkCyan,
                                StrokeColor = OxyColors.DarkCyan,
                                StrokeThickness = 1
                            });
                            model.Series.Add(new BarSeries
                            {
                                Title = "Tables",
                                Font = "Arial",
                                ItemsSource = Items,
                                ValueField = "Tables",
                                IsStacked = true,
                                FillColor = OxyColors.OrangeRed,
                                StrokeColor = OxyColors.OrangeRed,
                                StrokeThickness = 1
                            });
                            model.Series.Add(new BarSeries
                            {
                                Title = "Indexes",
                                Font = "Arial",
                                ItemsSource = Items,
                                ValueField = "Indexes",
                                IsStacked = true,
                                FillColor = OxyColors.Gray,
                                StrokeColor = OxyColors.Gray,
                                StrokeThickness = 1
                            });

                            memoryOptimizedPlotView.Model = model;
                            // Marks every mouse move on the model as handled, so the plot does not
                            // handle it any further.
                            model.MouseMove += (s, e) => { e.Handled = true; };
                            // The readouts show the original strings, not the converted doubles,
                            // so their formatting is whatever the model supplies.
                            SystemTablesValue.Text = databaseMemoryOptimized.OptimizedSystemObjectsSpace;
                            TablesValue.Text = databaseMemoryOptimized.OptimizedTableSpace;
                            IndexesValue.Text = databaseMemoryOptimized.OptimizedIndexSpace;

                        });
                }
                catch (Exception exception)
                {
                    // Logs the error and swallows it, so the caller is not told that the update
                    // failed.
                    _log.Error(exception.Message,exception.StackTrace);
                }

            #endregion


        }


        /// <summary>
        /// Builds the server chart the same way as UpdateDatabaseMemoryOptimization, stacking
        /// memory used by the server, memory held by memory-optimized objects and available memory
        /// in that order. For example, 2048, 512 and 1536 give a bar that reaches 4096, with
        /// boundaries at 2048 and 2560.
        /// </summary>
        public void UpdateServerMemoryUsage(ServerMemoryUsage serverMemoryUsage)
        {

                #region PlotServerMemoryUsage

                // This conversion happens before the try, so a non-numeric string throws to the
                // caller instead of being logged.
                var Items = new Collection<BarChartItem>
                    {
                        new BarChartItem
                        {
                            Label = string.Empty,
                            Server = Convert.ToDouble(serverMemoryUsage.ServerUsed),
                            MemoryOptimizedObjects = Convert.ToDouble(serverMemoryUsage.MemoryOptimizedObjects),
                            MemoryAvail = Convert.ToDouble(serverMemoryUsage.MemoryAvailable),
                        }
                    };

                try
                {

                    Dispatcher.Invoke(() =>
                        {

                            var model = new PlotModel
                            {
                                Title = "Server Memory Usage (MB)",
                                TitleFont = "Arial",
                                LegendPlacement = LegendPlacement.Outside,
                                LegendPosition = LegendPosition.BottomCenter,
                                LegendOrientation = LegendOrientation.Horizontal,TitleFontSize = 12
                            };

                            model.Axes.Add(new CategoryAxis { Position = AxisPosition.Left, ItemsSource = Items, LabelField = "Label" });
                            model.Axes.Add(new LinearAxis { Position = AxisPosition.Bottom, MinimumPadding = 0, AbsoluteMinimum = 0 });


                            // The first series added forms the leftmost segment of the bar.
                            model.Series.Add(new BarSeries
                            {
                                Title = "Server",
                                ItemsSource = Items,
                                ValueField = "Server",
                                Font = "Arial",
                                IsStacked = true,
                                FillColor = OxyColors.Cyan,
                                StrokeColor = OxyColors.Cyan,
                                StrokeThickness = 1
                            });
                            model.Series.Add(new BarSeries
                            {
                                Title = "Memory Optimized Objects",
                                Font = "Arial",
                                ItemsSource = Items,
                                ValueField = "MemoryOptimizedObjects",
                                IsStacked = true,
                                FillColor = OxyColors.OrangeRed,
                                StrokeColor = OxyColors.OrangeRed,
                                StrokeThickness = 1
                            });
                            model.Series.Add(new BarSeries
                            {
                                Title = "Memory Avail",
                                Font = "Arial",
                                ItemsSource = Items,
                                ValueField = "MemoryAvail",
                                IsStacked = true,
                                FillColor = OxyColors.DarkGoldenrod,
                                StrokeColor = OxyColors.DarkGoldenrod,
                                StrokeThickness = 1
                            });

                            serverMemoryUsagePlotView.Model = model;
                            model.MouseMove += (s, e) => { e.Handled = true; };
                            // Like the other chart, the readouts keep the raw strings rather than
                            // the parsed values.
                            ServerValue.Text = serverMemoryUsage.ServerUsed;
                            MemoryOptimizedObjectsValue.Text = serverMemoryUsage.MemoryOptimizedObjects;
                            MemoryAvailValue.Text = serverMemoryUsage.MemoryAvailable;
                        });


                }
                catch (Exception exception)
                {
                   _log.Error(exception.Message,exception.StackTrace);
                }

                #endregion

        }

        /// <summary>
        /// Clears both charts and all six readouts in one dispatched block, which returns the
        /// control to its state before any update; the update methods can be called again
        /// afterwards.
        /// </summary>
        public void ResetAll()
        {
            try
            {
                #region ClearPlots

                // Setting Model to null empties a plot view until the next update assigns a new
                // model.
                Dispatcher.Invoke(() =>
                    {
                        //memory optimized
                        memoryOptimizedPlotView.Model = null;
                        SystemTablesValue.Text = string.Empty;
                        TablesValue.Text = string.Empty;
                        IndexesValue.Text = string.Empty;

                        //server memory usage
                        serverMemoryUsagePlotView.Model = null;
                        ServerValue.Text = string.Empty;
                        MemoryOptimizedObjectsValue.Text = string.Empty;
                        MemoryAvailValue.Text = string.Empty;

                    });

                #endregion
            }
            catch (Exception exception)
            {
                _log.Error(exception.Message,exception.StackTrace);
            }
        }

        private bool _makeVisible;
        /// <summary>
        /// Collapsed, unlike Hidden, also gives up the layout space the dashboard takes. The getter
        /// returns the stored flag, not the current Visibility.
        /// </summary>
        public bool MakeVisible
        {
            get
            {
                return _makeVisible;
            }
            set
            {
                _makeVisible = value;
                Visibility = _makeVisible ? Visibility.Visible : Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Removes every occurrence of String from the column's sort member path, so a column bound
        /// to, for example, SizeString sorts on Size. The new path is written back to the column,
        /// so later sorts find it already stripped and leave it unchanged.
        /// </summary>
        private void DataGrid_Sorting(object sender, DataGridSortingEventArgs e)
        {
            // Columns with no sort member path are left untouched.
            if (e != null && !string.IsNullOrEmpty(e.Column.SortMemberPath))
            {

                if (e.Column.SortMemberPath.Contains("String"))
                {
                    e.Column.SortMemberPath = e.Column.SortMemberPath.Replace("String", string.Empty);
                }
            }
        }
      
      
    }
}
