/*
 * Exercises IConnectToServerModel.Connect against the local test SQL Server with a good SQL login,
 * a wrong password and empty input. Each test resolves the model from the container and runs the
 * connect inside ReportOf, which listens to OnConnectionComplete only for that call. It then
 * checks both what Connect returned or threw and the HostInformation the event carried.
 */
using System;
using GarsaTec.Exceptions;
using GarsaTec.Helper;
using GarsaTec.Interfaces.Models;
using GarsaTec.Models;
using Xunit;

namespace GarsaTec.Tests
{
    /// <summary>
    /// The connect, against the SQL Server stand-in that test.sh starts on localhost.
    /// </summary>
    public class ConnectToServerModelTests
    {
        private readonly IConnectToServerModel _model;

        public ConnectToServerModelTests()
        {
            MelretroAppContainer.RegisterTypes();
            _model = MelretroAppContainer.ResolveInstance(typeof(IConnectToServerModel)) as IConnectToServerModel;
        }

        /// <summary>
        /// Runs the connect and returns what it reported to OnConnectionComplete.
        /// </summary>
        private HostInformation ReportOf(Action connect)
        {
            HostInformation reported = null;
            // Keeps the last report; if the event is never raised, ReportOf returns null and the
            // callers' asserts fail on it.
            ConnectionCompleteEventHandler handler = info => reported = info;
            _model.OnConnectionComplete += handler;
            try
            {
                connect();
            }
            finally
            {
                // Unsubscribed in finally so that a throwing connect does not leave this handler
                // on a model instance that later tests may resolve again.
                _model.OnConnectionComplete -= handler;
            }
            return reported;
        }

        [Fact]
        public void SqlLoginConnectsAndReportsTheConnection()
        {
            bool connected = false;
            HostInformation reported = ReportOf(() => connected = _model.Connect("memcheck", "M3mCheck!", "localhost", AuthenticationType.SQLServer));

            Assert.True(connected);
            Assert.Equal(ConnectionStatus.Connected, reported.Status);
            Assert.Equal("localhost", reported.ConnectionParameters.ServerName);
            Assert.Equal("memcheck", reported.ConnectionParameters.UserName);
            Assert.Equal(AuthenticationType.SQLServer, reported.ConnectionParameters.AuthType);
            Assert.Equal("M3mCheck!", reported.ConnectionParameters.Password.ConvertToUnsecureString());
        }

        [Fact]
        public void WrongPasswordThrowsTheServersLoginMessageAndReportsFailure()
        {
            ConnectToServerException exception = null;
            // Assert.Throws catches the exception inside the lambda, so ReportOf returns normally
            // and the failure report is still captured.
            HostInformation reported = ReportOf(() => exception = Assert.Throws<ConnectToServerException>(
                () => _model.Connect("memcheck", "wrong", "localhost", AuthenticationType.SQLServer)));

            Assert.Contains("HostName:localhost UserName:memcheck", exception.Message);
            // The outer message is built from host and user, while the inner one carries the text
            // of the server's login error.
            Assert.Contains("Login failed for user 'memcheck'.", exception.InnerException.Message);
            Assert.Equal(ConnectionStatus.Failed, reported.Status);
            Assert.Null(reported.ConnectionParameters);
        }

        [Fact]
        public void EmptyPasswordOrHostReturnsFalseWithoutConnectingAndStillReportsFailure()
        {
            // Starts true so that a false afterwards can only come from Connect's result.
            bool connected = true;
            // No server answers on this port, so reaching it would throw instead.
            HostInformation reported = ReportOf(() => connected = _model.Connect("memcheck", "", "localhost,1", AuthenticationType.SQLServer));
            Assert.False(connected);
            Assert.Equal(ConnectionStatus.Failed, reported.Status);

            connected = true;
            reported = ReportOf(() => connected = _model.Connect("", AuthenticationType.SQLServer));
            Assert.False(connected);
            Assert.Equal(ConnectionStatus.Failed, reported.Status);
        }
    }
}
