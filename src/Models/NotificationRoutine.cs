/*
 * Decides whether a server page has new content and reports the answer through OnUpdateReceived.
 * CheckServerDataStatus reads the page URL from config, and CheckInternetConnectivity downloads
 * the page into _webData. CheckWithServerWebPage then has ReadDataFromSite take a date from the
 * page's date meta tag, and CompareContent checks that date against the one stored in config. The
 * fields carry the page text, the config name and the first-run flag between these steps, so the
 * steps must run in this order within one call.
 */
using System;
using System.Globalization;
using System.Net;
using System.Net.NetworkInformation;
using TracerX;
using GarsaTec.Exceptions;
using GarsaTec.Interfaces.Models;
using GarsaTec.Helper;

namespace GarsaTec.Models
{
    public class NotificationRoutine : INotificationRoutine
    {
        #region Data Members

        private Logger _log;
        /// <summary>
        /// Page text from the last download. ReadDataFromSite parses it, so
        /// CheckInternetConnectivity must fill it first.
        /// </summary>
        private string _webData = string.Empty;
        /// <summary>
        /// Config name for the stored date, for example ResourcesPageDateTimeKey for ResourcesPage.
        /// It is set just before CheckWithServerWebPage runs.
        /// </summary>
        private string DateTimeKey = string.Empty;
        /// <summary>
        /// True when no date was stored yet. Only CompareContent sets it, so a call that never
        /// reaches CompareContent passes on the value from an earlier call.
        /// </summary>
        private bool isFirstRun;

        #endregion

        #region Constructor

        public NotificationRoutine()
        {
            _log = MelretroAppContainer.ResolveInstance(typeof (Logger)) as Logger;
        }
        #endregion

        #region Events

         public event NotifyUpdate OnUpdateReceived;

        #endregion Events                        

        #region Public Methods

        public void CheckServerDataStatus(DynamicServerPageKeysEnum key)
        {
            try
            {
                // The key's name is also the config setting that holds the page URL.
                string urlValue = Utility.ReadFromConfig(key.ToString());

                bool bNotify = CheckInternetConnectivity(urlValue);
                // The page is compared only when the download gave non-empty text; otherwise
                // bNotify stays false.
                if (bNotify)
                {
                    DateTimeKey = String.Format("{0}DateTimeKey", key);
                    bNotify = CheckWithServerWebPage();
                }

                // The event is raised even when there was no connection or no new content, with
                // bNotify false in those cases.
                if (OnUpdateReceived != null)
                {
                    // ResourcesPage maps to Resources and LevelUpPage to LevelUp. Any other key
                    // maps to MoreFreeTools.
                    OnUpdateReceived(bNotify, isFirstRun,key == DynamicServerPageKeysEnum.ResourcesPage
                        ? MainTabs.Resources
                        : key == DynamicServerPageKeysEnum.LevelUpPage
                            ? MainTabs.LevelUp
                            : MainTabs.MoreFreeTools);
                }               
            }
            catch (Exception ex)
            {                
                new NotificationRoutineException(String.Format("Failed to Check Server Data Status for key {0}", key), ex);
            }
        }

        #endregion Public Methods

        #region Private

        /// <summary>
        /// Returns true only when a network is available and the URL returns a non-empty string.
        /// Any exception leaves the result false.
        /// </summary>
        private bool CheckInternetConnectivity(string url)
        {
            bool bSuccess = false;
            try
            {
                if (NetworkInterface.GetIsNetworkAvailable())
                {
                    using (WebClient client = new WebClient())
                    {
                        _webData = client.DownloadString(url);
                    }

                    if (!string.IsNullOrEmpty(_webData))
                    {
                        bSuccess = true;
                    }
                }
            }
            catch (Exception exception)
            {
                new NotificationRoutineException(string.Format("Unable to reach to site {0} due to {1}", url, exception.Message), exception);
            }

            return bSuccess;
        }

        private bool CheckWithServerWebPage()
        {
            bool bNewContentExist = false;
            try
            {
                DateTime serverLastUpdatedTime = ReadDataFromSite();
                bNewContentExist = CompareContent(DateTimeKey, serverLastUpdatedTime);
            }
            catch (Exception exception)
            {
                _log.Error(exception.Message, exception.StackTrace);
            }

            return bNewContentExist;
        }

        private DateTime ReadDataFromSite()
        {
            DateTime dateContent = new DateTime();

            try
            {
                // Finds the tag case-insensitively. The search needs name before content,
                // separated by single spaces, exactly as written here.
                int index = _webData.IndexOf("<meta name=\"date\" content=\"",
                    StringComparison.InvariantCultureIgnoreCase);
                if (index < 0)
                {
                    throw new ApplicationException("Date meta tag not found in the html page.");
                }
                // Cuts the tag from its start up to, but not including, the closing '>', so its
                // attributes can be split on spaces.
                int indexLast = _webData.IndexOf(">", index, StringComparison.InvariantCultureIgnoreCase);
                string metaTagContent = _webData.Substring(index, indexLast - index);

                string[] splitWordsArray = metaTagContent.Split(' ');

                string dateFormat = "";
                string dateValue = "";

                foreach (string splitWord in splitWordsArray)
                {
                    // A token starting with content or scheme gives its value with the attribute
                    // name and quotes removed, for example scheme="YYYY-mm-DD" gives YYYY-mm-DD.
                    if (splitWord.Trim().StartsWith("content", StringComparison.InvariantCultureIgnoreCase))
                    {
                        dateValue = splitWord.Replace("content=\"", "").Replace("\"", "");
                    }

                    if (splitWord.Trim().StartsWith("scheme", StringComparison.InvariantCultureIgnoreCase))
                    {
                        dateFormat = splitWord.Replace("scheme=\"", "").Replace("\"", "");
                    }
                }


                // The general parse in the current culture is tried first; the scheme is used only
                // if that fails.
                if (!DateTime.TryParse(dateValue, out dateContent))
                {
                    // Turns the scheme into .NET format letters, so YYYY-mm-DD becomes yyyy-MM-dd.
                    dateFormat = dateFormat.Replace("YYYY", "yyyy").Replace("DD", "dd").Replace("mm", "MM");

                    if (DateTime.TryParseExact(dateValue,
                        dateFormat,
                        CultureInfo.CurrentUICulture,
                        DateTimeStyles.None,
                        out dateContent))
                    {
                        Console.WriteLine(dateContent);
                    }
                    else
                    {
                        throw new ApplicationException("Unable to parse date from the web page.");
                    }
                }
            }
            catch (Exception)
            {
                // A page without a readable date has nothing to compare, so the failure goes on to
                // CheckWithServerWebPage, which logs it and reports no new content.
                throw;
            }

            return dateContent;
        }

        /// <summary>
        /// Returns true and stores the server's day when no date was stored or the stored day
        /// differs. Different times within the same day count as no change.
        /// </summary>
        private bool CompareContent(string key, DateTime value)
        {
            bool bContentUpdated = false;

            string lastCheckedDate = Utility.ReadFromConfig(key);

            isFirstRun = string.IsNullOrEmpty(lastCheckedDate);

            // Convert.ToDateTime reads the stored text in the current culture, the same culture
            // ToShortDateString wrote it in.
            if ((string.IsNullOrEmpty(lastCheckedDate)) || value.Date != Convert.ToDateTime(lastCheckedDate).Date)
            {
                // Writes under DateTimeKey, which CheckWithServerWebPage also passes in as key, so
                // the read and the write use the same setting.
                Utility.WriteToConfig(DateTimeKey, value.ToShortDateString());
                bContentUpdated = true;
            }

            return bContentUpdated;
        }

        #endregion Private
    }
}
