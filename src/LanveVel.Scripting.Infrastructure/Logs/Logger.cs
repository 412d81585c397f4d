/*
 * Sends each message to an NLog logger and to System.Diagnostics trace listeners. Trace passes the
 * text through unchanged and ignores its caller arguments. Error fills placeholders from up to
 * four values, and only the NLog copy gets the exception and a file(line):member prefix.
 */
using LanveVel.Scripting.Infrastructure.Logging;
using System;
using System.Diagnostics;
using System.Runtime.CompilerServices;

namespace LanveVel.Scripting.Infrastructure.Logs
{
    public class Logger : ILogging
    {
        private readonly NLog.Logger _logger;

        public Logger()
        {
            _logger = NLog.LogManager.GetCurrentClassLogger();
        }

        private static string GetCallerInfoString(
            string memberName, string sourceFilePath, int sourceLineNumber)
        {
            return $"{sourceFilePath}({sourceLineNumber}):{memberName}";
        }

        public void Trace(string message,
           [CallerMemberName] string memberName = "",
           [CallerFilePath] string sourceFilePath = "",
           [CallerLineNumber] int sourceLineNumber = 0)
        {
            _logger.Trace(message);
            System.Diagnostics.Trace.WriteLine(message);
        }

        public void Error(Exception exception, string message, object object1 = null, object object2 = null, object object3 = null, object object4 = null, [CallerMemberName] string memberName = "",
            [CallerFilePath] string sourceFilePath = "",
            [CallerLineNumber] int sourceLineNumber = 0)
        {
            // Placeholders {0} to {3} take the four values, and null values become empty text; a
            // higher index makes string.Format throw.
            var result = string.Format(message, object1, object2, object3, object4);
            _logger.Error(exception, $"{GetCallerInfoString(memberName, sourceFilePath, sourceLineNumber)}:{result}");
            System.Diagnostics.Trace.WriteLine(result);
        }
    }
}
