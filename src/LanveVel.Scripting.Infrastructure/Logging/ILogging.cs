/*
 * A logging contract whose caller-info parameters are filled by the compiler with the calling
 * member, file and line. Error takes up to four format arguments as separate optional parameters,
 * because a params array would have to come last.
 */
using System;
using System.Runtime.CompilerServices;

namespace LanveVel.Scripting.Infrastructure.Logging
{
    public interface ILogging
    {
        void Trace(string message,
           [CallerMemberName] string memberName = "",
           [CallerFilePath] string sourceFilePath = "",
           [CallerLineNumber] int sourceLineNumber = 0);

        void Error(Exception exception, string message, object object1 = null, object object2 = null, object object3 = null, object object4 = null, [CallerMemberName] string memberName = "",
            [CallerFilePath] string sourceFilePath = "",
            [CallerLineNumber] int sourceLineNumber = 0);
    }
}
