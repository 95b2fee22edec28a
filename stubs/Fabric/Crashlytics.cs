// Stand-in for Fabric's Crashlytics: a recorded exception is written as one line to standard
// error.
using System;

namespace Fabric.Crashlytics
{
    public class Crashlytics
    {
        public static void RecordCustomException(string name, string reason, string stackTraceString)
        {
            Console.Error.WriteLine("[Crashlytics] " + name + ": " + reason + (stackTraceString != null ? " | " + stackTraceString.Replace("\n", " | ") : string.Empty));
        }
    }
}
