/*
 * Holds an event name together with the executing assembly's version string, which is read once
 * and cached in a static field shared by all instances.
 */
using System;
using System.Diagnostics;
using System.Reflection;

namespace RLACommon
{
    public class JsonEventQuery
    {
        protected static string _appVersion;
        public string AppVersion {
            get {
                try {
                    // The cache is filled on the first successful read. If reading throws, the
                    // exception is traced, null is returned and the next access tries again.
                    return _appVersion = string.IsNullOrEmpty(_appVersion) ? Assembly.GetExecutingAssembly().GetName().Version.ToString() : _appVersion;
                }
                catch(Exception exception) {
                    Trace.WriteLine("Exception in JsonEventQuery.AppVersion: " + exception.Message);
                }
                return null;
            }
        }

        public string Event { get; set; }

        public JsonEventQuery(string event_)
        {
            Event = event_;
        }
    }
}
