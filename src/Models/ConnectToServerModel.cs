/*
 * Finds SQL Server instances visible on the network and tests whether a given server accepts a
 * connection with SQL or Windows authentication. PullHostNames turns the enumerator's table into
 * names of the form server or server\instance. Either Connect overload takes such a name, keeps
 * the text before the first space, then opens and immediately closes a SqlConnection. Each Connect
 * raises OnConnecting before any work and OnConnectionComplete from its finally block, so
 * subscribers hear the outcome whether the probe succeeds, is skipped for empty input, or throws.
 */
using GarsaTec.Exceptions;
using GarsaTec.Helper;
using GarsaTec.Interfaces.Models;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Sql;
using System.Data.SqlClient;
using System.Linq;
using System.Security.Principal;

namespace GarsaTec.Models
{
    public class ConnectToServerModel : IConnectToServerModel
    {
        #region Properties

        /// <summary>
        /// Raised with no arguments at the start of each Connect call, before any input is checked.
        /// </summary>
        public event ConnectEventHandler OnConnecting;

        /// <summary>
        /// Raised from each Connect's finally block when subscribed; Status is Connected only after
        /// a successful open, and ConnectionParameters is null otherwise.
        /// </summary>
        public event ConnectionCompleteEventHandler OnConnectionComplete;

        #endregion Properties

        #region Constructor(s)

        public ConnectToServerModel()
        {
        }

        #endregion Constructor(s)

        #region Method(s)

        /// <summary>
        /// To get list of instances available on the network
        /// </summary>
        /// <returns>List of instances</returns>
        public List<string> PullHostNames()
        {
            // Filled as rows are read, so if enumeration fails partway the caller gets the hosts
            // gathered so far, or an empty list if GetDataSources itself fails; failures inside
            // the try are not rethrown.
            List<string> hostList = new List<string>();
            try
            {
                //Check for the sql instances existing on all the hardware
                DataTable dataSources = SqlDataSourceEnumerator.Instance.GetDataSources();

                foreach (DataRow dr in dataSources.Rows)
                {
                    string serverName = dr[dataSources.Columns["ServerName"]].ToString();

                    string instanceName = dr[dataSources.Columns["InstanceName"]].ToString();

                    string availableHost = string.Empty;

                    // A null value represents the default instance.
                    if (!string.IsNullOrEmpty(instanceName))
                    {
                        // A named instance, e.g. server SRV01 with instance SQLEXPRESS, becomes
                        // SRV01\SQLEXPRESS, the form SqlClient accepts as a data source.
                        availableHost = string.Format("{0}\\{1}", serverName, instanceName);
                    }
                    else
                    {
                        // The default instance is addressed by the server name alone.
                        availableHost = string.Format("{0}", serverName, instanceName);
                    }

                    //Add host to the list
                    hostList.Add(availableHost);
                }
            }
            catch (Exception exception)
            {
                //Logging Exceptions.
                new ConnectToServerException(string.Format("Failed to Populate SQL Server Instances. Details - {0}", exception.Message), exception);
            }
            return hostList;
        }

        /// <summary>
		/// To connect to a server using SQL Authentication
		/// </summary>
		/// <param name="userName">Sql server user name</param>
		/// <param name="password">Sql server password</param>
		/// <param name="hostName">Sql server host name</param>
		/// <param name="authType">Enum</param>
		/// <returns>bool</returns>
		public bool Connect(string userName, string password, string hostName, AuthenticationType authType)
        {
            // Stays false unless Open succeeds; the finally block reads it to choose the status
            // and whether to build ConnectionInfo.
            bool result = false;
            try
            {
                OnConnecting?.Invoke();

                // Only the empty string is checked: an empty user name or password skips the probe
                // and returns false, though OnConnectionComplete still fires with Failed status.
                if (password == "" || userName == "" )
                {
                    result = false;
                }
                else
                {
                    //Check for connection
                    SqlConnectionStringBuilder csb = new SqlConnectionStringBuilder();
                    //Take the host name up to the first space
                    hostName = hostName.Split(' ')[0];
                    // Because the parameter itself was trimmed, the error messages and
                    // HostInformation below carry the trimmed name, e.g. "SRV01 extra" becomes
                    // "SRV01".
                    csb.DataSource = hostName;
                    csb.UserID = userName;
                    csb.Password = password;

                    // Windows selects integrated security; the user ID and password are still
                    // written into the connection string.
                    csb.IntegratedSecurity = authType == AuthenticationType.Windows;
                    string connectionString = csb.ToString();
                    using (SqlConnection connection = new SqlConnection(connectionString))
                    {
                        // Open is the real test: it throws on an unreachable server or rejected
                        // login, sending control to the catch blocks before result is set true;
                        // the connection is closed at once because only the outcome is needed.
                        connection.Open();
                        connection.Close();
                    }
                    result = true;
                }

            }
            catch (UnauthorizedAccessException ae)
            {
                //If UnauthorizedAccessException is catch
                result = false;
                new ConnectToServerException(string.Format("Failed to connect {0}. {1}", hostName, ae.Message), ae);
                // Rethrown as a plain Exception with a fixed access-denied text, so callers see
                // the host but not the original message.
                throw new Exception(string.Format("Failed to connect {0}. {1}", hostName, "Access is denied."));
            }
            catch (Exception e)
            {
                result = false;
                //If any other exception occurs
                if (e.Message.Contains('('))
                {
                    new ConnectToServerException(string.Format("Failed to connect {0}. {1}", hostName, e.Message), e);
                    // Only the text before the first parenthesis is kept, e.g. "Cannot open
                    // server. (provider detail)" reduces to "Cannot open server. ", dropping the
                    // trailing detail from what callers see.
                    throw new Exception(string.Format("Failed to connect {0}. {1}", hostName, e.Message.Split('(')[0]));
                }
                else
                {
                    // Messages without a parenthesis are wrapped with host, user name and
                    // authentication type, not the password, keeping the original as the inner
                    // exception.
                    throw new ConnectToServerException(string.Format("Failed to Connect. HostName:{0} UserName:{1} AuthenticationType:{2}", hostName, userName, authType), e);
                }
            }
            finally
            {
                //Trigger the event

                if (OnConnectionComplete != null)
                {
                    ConnectionInfo info = null;
                    if (result) //If connected
                    {
                        // Credentials are recorded only for a successful connection, with the
                        // password passed on as a SecureString.
                        info = new ConnectionInfo
                        {
                            AuthType = authType,
                            UserName = userName,
                            ServerName = hostName,
                            Password = password.ConvertToSecureString()
                        };
                    }

                    OnConnectionComplete(new HostInformation { HostName = hostName, ConnectionParameters = info, Status = result ? ConnectionStatus.Connected : ConnectionStatus.Failed });
                }
            }
            // Reached only when no exception escaped, so a returned false always means an empty
            // user name or password.
            return result;
        }

        /// <summary>
        /// To connect to a server without user credentials
        /// </summary>
        /// <param name="hostName">Sql server host name</param>
        /// <param name="authType">Enum</param>
        /// <returns>bool</returns>
        public bool Connect(string hostName, AuthenticationType authType)
        {
            bool result = false;

            // A separate copy is trimmed, so unlike the credential overload, messages and
            // HostInformation report hostName exactly as passed while only the connection uses the
            // trimmed value.
            string host = hostName;

            try
            {
                //Trigger an event
                OnConnecting?.Invoke();

                // Only an empty host name skips the probe; the completion event still reports
                // Failed.
                if (hostName == "")
                {
                    result = false;
                }
                else
                {
                    //Check for connection
                    SqlConnectionStringBuilder csb = new SqlConnectionStringBuilder();
                    //Take the host name up to the first space
                    host = host.Split(' ')[0];
                    csb.DataSource = host;
                    // Only the authentication flag is set here; no user ID or password is
                    // supplied.
                    csb.IntegratedSecurity = authType == AuthenticationType.Windows;
                    string connectionString = csb.ToString();
                    using (SqlConnection connection = new SqlConnection(connectionString))
                    {
                        //Check for the connection
                        connection.Open();
                        connection.Close();
                    }
                    //Update the result value
                    result = true;
                }
            }
            catch (UnauthorizedAccessException ae)
            {
                //If UnauthorizedAccessException is catch
                result = false;
                new ConnectToServerException(string.Format("Failed to connect {0}. {1}", hostName, ae.Message), ae);
                throw new Exception(string.Format("Failed to connect {0}. {1}", hostName, "Access is denied."));
            }
            catch (SystemException e)
            {
                // Only SystemException and its subclasses, which include SqlException, are
                // translated here; any other exception passes through unchanged after the finally
                // block runs.
                result = false;
                if (e.Message.Contains('('))
                {
                    //logging execption
                    new ConnectToServerException(string.Format("Failed to connect {0}. {1}", hostName, e.Message), e);
                    throw new Exception(string.Format("Failed to connect {0}. {1}", hostName, e.Message.Split('(')[0]));
                }
                else
                {
                    //For rest of the exception
                    throw new ConnectToServerException(string.Format("Failed to Connect. HostName:{0} AuthenticationType:{1}", hostName, authType), e);
                }
            }
            finally
            {
                //Call the Event ,If the handler is registered
                if (OnConnectionComplete != null)
                {
                    ConnectionInfo info = null;
                    if (result) //If connected
                    {
                        // No credentials exist to record, so ConnectionInfo holds just the
                        // authentication type and the untrimmed host name.
                        info = new ConnectionInfo
                        {
                            AuthType = authType,
                            ServerName = hostName
                        };
                    }
                    OnConnectionComplete(new HostInformation { HostName = hostName, ConnectionParameters = info, Status = result ? ConnectionStatus.Connected : ConnectionStatus.Failed });
                }
            }
            // As in the other overload, false is returned only for an empty host name; every
            // failed attempt throws instead.
            return result;
        }

        #endregion Method(s)
    }
}
