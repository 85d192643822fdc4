/*
 * Checks how the notification routine reacts to the served pages' dates. The constructor
 * subscribes Received and empties every page's stored date in the config, so each test starts from
 * a first run. Check clears the last result, runs CheckServerDataStatus and returns the event's
 * arguments as text, which relies on the event being raised before the call returns. Dispose
 * removes the handler again.
 */
using System;
using System.Globalization;
using System.Threading;
using GarsaTec.Helper;
using GarsaTec.Interfaces.Models;
using GarsaTec.Models;
using Xunit;

namespace GarsaTec.Tests
{
    /// <summary>
    /// The new-content check, against the stand-in pages that test.sh serves from stubs/pages, at
    /// the addresses in src/App.config.
    /// </summary>
    public class NotificationRoutineTests : IDisposable
    {
        private readonly INotificationRoutine _routine;
        private string _received;

        public NotificationRoutineTests()
        {
            Thread.CurrentThread.CurrentCulture = CultureInfo.InvariantCulture;
            MelretroAppContainer.RegisterTypes();
            _routine = MelretroAppContainer.ResolveInstance(typeof(INotificationRoutine)) as INotificationRoutine;
            _routine.OnUpdateReceived += Received;
            foreach (DynamicServerPageKeysEnum key in Enum.GetValues(typeof(DynamicServerPageKeysEnum)))
            {
                // Each stored date lives under the page key plus DateTimeKey, such as
                // LevelUpPageDateTimeKey, the same keys the assertions read back.
                Utility.WriteToConfig(key + "DateTimeKey", string.Empty);
            }
        }

        public void Dispose()
        {
            // Without this, the handlers of earlier test instances would stay attached if the
            // container hands out the same routine again.
            _routine.OnUpdateReceived -= Received;
        }

        private void Received(bool showNotification, bool isFirstRun, MainTabs notifyTo)
        {
            _received = string.Format("{0} {1} {2}", showNotification, isFirstRun, notifyTo);
        }

        private string Check(DynamicServerPageKeysEnum key)
        {
            // Cleared first, so a check that raises no event returns null instead of an earlier
            // result.
            _received = null;
            _routine.CheckServerDataStatus(key);
            return _received;
        }

        [Fact]
        public void TheFirstCheckOfEachPageFlagsItsOwnTabAndStoresThePagesDate()
        {
            Assert.Equal("True True LevelUp", Check(DynamicServerPageKeysEnum.LevelUpPage));
            // The stored date is written month first.
            Assert.Equal("12/01/2026", Utility.ReadFromConfig("LevelUpPageDateTimeKey"));

            // This page's date is 15.11.2026, which only its scheme DD.mm.YYYY lets the code read.
            Assert.Equal("True True Resources", Check(DynamicServerPageKeysEnum.ResourcesPage));
            Assert.Equal("11/15/2026", Utility.ReadFromConfig("ResourcesPageDateTimeKey"));

            Assert.Equal("True True MoreFreeTools", Check(DynamicServerPageKeysEnum.MoreFreeToolsPage));
            Assert.Equal("10/20/2026", Utility.ReadFromConfig("MoreFreeToolsPageDateTimeKey"));
        }

        [Fact]
        public void AnUnchangedPageIsNotFlaggedAndAChangedDateIs()
        {
            Check(DynamicServerPageKeysEnum.LevelUpPage);
            Assert.Equal("False False LevelUp", Check(DynamicServerPageKeysEnum.LevelUpPage));

            // An older stored date makes the next check flag the tab again, though no longer as a
            // first run, and replaces the stored date with the page's own.
            Utility.WriteToConfig("LevelUpPageDateTimeKey", "11/30/2026");
            Assert.Equal("True False LevelUp", Check(DynamicServerPageKeysEnum.LevelUpPage));
            Assert.Equal("12/01/2026", Utility.ReadFromConfig("LevelUpPageDateTimeKey"));
        }

        [Fact]
        public void APageWithoutTheDateTagOrAnAddressThatDoesNotAnswerIsNotFlagged()
        {
            // Saved and restored in finally, because the address is written to the config that the
            // other tests read.
            string address = Utility.ReadFromConfig("ResourcesPage");
            try
            {
                // The served folder's listing has no date meta tag.
                Utility.WriteToConfig("ResourcesPage", new Uri(new Uri(address), "/").ToString());
                Assert.StartsWith("False", Check(DynamicServerPageKeysEnum.ResourcesPage));
                Assert.Equal(string.Empty, Utility.ReadFromConfig("ResourcesPageDateTimeKey"));

                // Nothing listens on port 1, and StartsWith fails on null, so this passes only if
                // the routine still raises the event, with False, instead of throwing.
                Utility.WriteToConfig("ResourcesPage", "http://localhost:1/resources.html");
                Assert.StartsWith("False", Check(DynamicServerPageKeysEnum.ResourcesPage));
            }
            finally
            {
                Utility.WriteToConfig("ResourcesPage", address);
            }
        }
    }
}
