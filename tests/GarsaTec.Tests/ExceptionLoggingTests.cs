/*
 * Checks that merely constructing a DatabaseException, without throwing it, appends an ERROR line
 * holding its message and its inner exception's message to GarsaTec.log in the program's folder.
 */
using System;
using System.IO;
using GarsaTec.Exceptions;
using GarsaTec.Helper;
using Xunit;

namespace GarsaTec.Tests
{
    public class ExceptionLoggingTests
    {
        public ExceptionLoggingTests()
        {
            MelretroAppContainer.RegisterTypes();
        }

        [Fact]
        public void AnExceptionBuiltWithoutThrowLeavesItsMessageAndCauseInTheLog()
        {
            string logFile = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "GarsaTec.log");
            // The GUID makes the message unique, so the line found can only come from this run,
            // not from older entries in the appended log.
            string message = "Failed to Populate Database List " + Guid.NewGuid();

            //Logging Exceptions, as the models do.
            new DatabaseException(message, new InvalidOperationException("server went away"));

            string line = Array.Find(File.ReadAllLines(logFile), l => l.Contains(message));
            Assert.NotNull(line);
            Assert.Contains("ERROR", line);
            Assert.Contains("server went away", line);
        }
    }
}
