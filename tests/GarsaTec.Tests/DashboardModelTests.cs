/*
 * Checks the dashboard model's database list and its memory and index figures against the test SQL
 * Servers. Each test first logs in through the connect model to get the ConnectionInfo the event
 * reports, then picks a Database from PopulateDatabases by name. It passes both to the calculation
 * methods and compares their results, turned into strings, with fixed text. The thread culture is
 * pinned first because several results come back as already formatted numbers.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Threading;
using GarsaTec.Helper;
using GarsaTec.Interfaces.Models;
using GarsaTec.Models;
using Xunit;

namespace GarsaTec.Tests
{
    /// <summary>
    /// The databases, table memory, index statistics and charts' figures, against the SQL Server
    /// stand-ins that test.sh starts: the figures come from stubs/SqlServer/server.sql, the older
    /// server from older-server.sql.
    /// </summary>
    public class DashboardModelTests
    {
        private readonly IConnectToServerModel _connectModel;
        private readonly IDashboardModel _model;

        public DashboardModelTests()
        {
            // Without this, a culture with other separators would turn the expected 12,281.00 or
            // 1.5 into different text.
            Thread.CurrentThread.CurrentCulture = CultureInfo.InvariantCulture;
            MelretroAppContainer.RegisterTypes();
            _connectModel = MelretroAppContainer.ResolveInstance(typeof(IConnectToServerModel)) as IConnectToServerModel;
            _model = MelretroAppContainer.ResolveInstance(typeof(IDashboardModel)) as IDashboardModel;
        }

        /// <summary>
        /// The login the program keeps after a successful connect.
        /// </summary>
        private ConnectionInfo Connect(string hostName)
        {
            HostInformation reported = null;
            ConnectionCompleteEventHandler handler = info => reported = info;
            _connectModel.OnConnectionComplete += handler;
            try
            {
                _connectModel.Connect("memcheck", "M3mCheck!", hostName, AuthenticationType.SQLServer);
            }
            finally
            {
                _connectModel.OnConnectionComplete -= handler;
            }
            // Connect's return value is ignored; a failed login reports null parameters, so later
            // calls would get a null host.
            return reported.ConnectionParameters;
        }

        [Fact]
        public void PopulateDatabasesListsEveryDatabaseWithItsStateAndWhetherItIsOptimized()
        {
            var databases = _model.PopulateDatabases(Connect("localhost"));

            // Assert.Equal compares the sequences in order, so the databases must come back in
            // this order, with IsOptimized printed as True or False.
            Assert.Equal(
                new[]
                {
                    "master ONLINE False", "tempdb ONLINE False", "InMemSales ONLINE True",
                    "InMemOrders ONLINE True", "Archive ONLINE False", "LegacyStore OFFLINE False"
                },
                databases.Select(d => string.Format("{0} {1} {2}", d.Name, d.StateDescription, d.IsOptimized)));
        }

        [Fact]
        public void AnOptimizedDatabaseGivesItsMemoryFiguresAndCharts()
        {
            ConnectionInfo host = Connect("localhost");
            Database database = _model.PopulateDatabases(host).Single(d => d.Name == "InMemSales");

            // 11 matches the allocated table figures below plus the allocated index figures: 2 + 4
            // + 1.5 + 1 + 2 + 0.5.
            Assert.Equal("11.00 MB", _model.CalculateTotalMemoryConsumption(host, database));

            Assert.Equal(
                new[] { "Customers 2 1.5 1 0.5", "SalesOrders 4 3 2 1", "System Tables 1.5 1 0.5 0.25" },
                _model.CalculateTableMemoryConsumption(host, database).Select(t =>
                    string.Format("{0} {1} {2} {3} {4}", t.Name, t.TableAllocated, t.TableUsed, t.IndexAllocated, t.IndexUsed)));

            DatabaseMemoryOptimized optimized = _model.CalculateDatabaseMemoryOptimization(host, database);
            // These match the used figures below: 4.50 is the user tables' 1.5 + 3, 1.50 is their
            // index 0.5 + 1, and 1.00 is the system tables' 1.
            Assert.Equal("1.00", optimized.OptimizedSystemObjectsSpace);
            Assert.Equal("4.50", optimized.OptimizedTableSpace);
            Assert.Equal("1.50", optimized.OptimizedIndexSpace);

            // 16384 MB in all, 4096 MB available, 7 MB of memory-optimized objects.
            ServerMemoryUsage usage = _model.CalculateServerMemoryUsage(host, database, optimized);
            // The expected figure agrees with the total less what is available and what
            // memory-optimized objects take: 16384 - 4096 - 7 = 12281, where 7.00 is the sum of
            // the three optimized figures above.
            Assert.Equal("12,281.00", usage.ServerUsed);
            Assert.Equal("7.00", usage.MemoryOptimizedObjects);
            Assert.Equal("4,096.00", usage.MemoryAvailable);
        }

        [Fact]
        public void ADatabaseWithoutMemoryOptimizedTablesGivesEmptyResults()
        {
            ConnectionInfo host = Connect("localhost");
            Database database = _model.PopulateDatabases(host).Single(d => d.Name == "Archive");

            // Without memory-optimized tables, the model gives an empty string, an empty list and
            // null fields rather than throwing.
            Assert.Equal(string.Empty, _model.CalculateTotalMemoryConsumption(host, database));
            Assert.Empty(_model.CalculateTableMemoryConsumption(host, database));
            DatabaseMemoryOptimized optimized = _model.CalculateDatabaseMemoryOptimization(host, database);
            Assert.Null(optimized.OptimizedTableSpace);
            Assert.Null(_model.CalculateServerMemoryUsage(host, database, optimized).ServerUsed);
        }

        [Fact]
        public void IndexStatisticsAreThoseOfTheSelectedTableOnly()
        {
            ConnectionInfo host = Connect("localhost");
            Database database = _model.PopulateDatabases(host).Single(d => d.Name == "InMemSales");
            // The table comes from the model's own list, so the index queries get a Table as the
            // model itself builds it.
            Table customers = _model.CalculateTableMemoryConsumption(host, database).Single(t => t.Name == "Customers");

            // EmptyBucketPercent agrees with the share of empty buckets: 256 of 1024 gives 25, and
            // 1536 of 2048 gives 75.
            Assert.Equal(
                new[] { "PK_Customers 1024 256 25 2 5", "IX_Customers_Email 2048 1536 75 1 3" },
                _model.CalculateTableIndexHashStatistics(host, database, customers).Select(i =>
                    string.Format("{0} {1} {2} {3} {4} {5}", i.Index, i.TotalBucketSize, i.EmptyBucketSize, i.EmptyBucketPercent, i.AverageChainLength, i.MaximumChainLength)));

            // The general statistics list three indexes, while the hash statistics above list only
            // two.
            Assert.Equal(
                new[] { "PK_Customers 120 0 1000 1200", "IX_Customers_Email 45 1 300 350", "IX_Customers_Name 80 2 640 700" },
                _model.CalculateTableIndexStatistics(host, database, customers).Select(i =>
                    string.Format("{0} {1} {2} {3} {4}", i.Index, i.ScansStarted, i.ScansRetries, i.RowsReturned, i.RowsTouched)));
        }

        [Fact]
        public void AServerWithoutMemoryOptimizedTablesIsReported()
        {
            // Host and port after a comma reach the older server, whose schema lacks the column
            // that the database query reads.
            ConnectionInfo host = Connect("localhost,14330");

            // ThrowsAny accepts any exception type, including derived ones; only the text of the
            // server's error must appear in the message.
            Exception exception = Assert.ThrowsAny<Exception>(() => _model.PopulateDatabases(host));
            Assert.Contains("Invalid column name 'is_memory_optimized'.", exception.Message);
        }
    }
}
