// Stand-in for Fabric's Answers analytics: each event is written as one line to standard error.
using System;
using System.Collections.Generic;

namespace Fabric.Answers
{
    public class Answers
    {
        public static void LogLogin(string method = null, bool? success = null, Dictionary<string, object> customAttributes = null)
        {
            // success is not written to the line.
            Log("Login", method, customAttributes);
        }

        public static void LogContentView(string contentName = null, string contentType = null, string contentId = null, Dictionary<string, object> customAttributes = null)
        {
            // contentId is not written; a contentType follows the name in brackets.
            Log("ContentView", contentName + (contentType != null ? " (" + contentType + ")" : string.Empty), customAttributes);
        }

        public static void LogCustom(string eventName, Dictionary<string, object> customAttributes = null)
        {
            Log("Custom", eventName, customAttributes);
        }

        public static void LogLevelStart(string level = null, Dictionary<string, object> customAttributes = null)
        {
            Log("LevelStart", level, customAttributes);
        }

        public static void LogLevelEnd(string level = null, double? score = null, bool? success = null, Dictionary<string, object> customAttributes = null)
        {
            // success is not written; without a score only the level appears.
            Log("LevelEnd", level + (score.HasValue ? " score " + score.Value : string.Empty), customAttributes);
        }

        private static void Log(string kind, string what, Dictionary<string, object> customAttributes)
        {
            string attributes = string.Empty;
            if (customAttributes != null && customAttributes.Count > 0)
            {
                List<string> pairs = new List<string>();
                foreach (KeyValuePair<string, object> pair in customAttributes)
                {
                    pairs.Add(pair.Key + "=" + pair.Value);
                }
                attributes = " {" + string.Join(", ", pairs) + "}";
            }
            Console.Error.WriteLine("[Answers] " + kind + ": " + what + attributes);
        }
    }
}
