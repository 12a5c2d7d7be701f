/*
 * Reply shape holding license and chat server lists, timer intervals and an upload size limit. It
 * adds a copy made by a JSON round trip and a factory that fills fallback values.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;

namespace RLACommon
{
    class JsonServerListReply : JsonReply
    {
        public class ServerFields
        {
            /// <summary>
            /// In the factory defaults both lists start empty rather than null.
            /// </summary>
            public List<string> License { get; set; } // License server list
            public List<string> Chat { get; set; } // Chat Server list
        }

        public class TimerFields
        {
            /// <summary>
            /// Timer values are in milliseconds, e.g. TimeOut 300000 is five minutes.
            /// </summary>
            public int InactiveChat { get; set; }
            public int TimeOut { get; set; }
            public int ActiveChat { get; set; }
            public int Update { get; set; }
            public int GetActiveUsers { get; set; }
            public int GetAllUsers { get; set; }
        }

        public class UploadFields
        {
            public int MaxFileSize { get; set; }
        }

        public ServerFields ServerList { get; set; }
        public TimerFields Timers { get; set; }
        public UploadFields Upload { get; set; }

        /// <summary>
        /// Serializing and then deserializing produces new nested objects and lists, so changing
        /// the copy leaves the source untouched. JSON and argument errors yield null, and any other
        /// exception is rethrown.
        /// </summary>
        public JsonServerListReply DeepCopy()
        {
            try
            {
                return Newtonsoft.Json.JsonConvert.DeserializeObject<JsonServerListReply>(
                        Newtonsoft.Json.JsonConvert.SerializeObject(this)
                        );
            }
            catch (Exception exception)
            {
                if (exception is Newtonsoft.Json.JsonException || exception is ArgumentException) return null;
                throw;
            }
        }

        public static JsonServerListReply CreateWithDefaultValues()
        {
            try
            {
                return new JsonServerListReply()
                {
                    ServerList = new ServerFields() { License = new List<string>(), Chat = new List<string>() },
                    Timers = new TimerFields() { InactiveChat = 10000, TimeOut = 300000, ActiveChat = 2000, Update = 10000, GetActiveUsers = 10000, GetAllUsers = 120000 },
                    Upload = new UploadFields() { MaxFileSize = 10 * 1024 * 1024 }
                };
            }
            catch (Exception exception)
            {
                // Object creation here has no step that is expected to throw, so this handler only
                // traces, and null is the fallback result.
                Trace.WriteLine("Exception in JsonServerListReply.CreateWithDefaultValues: " + exception.Message);
            }
            return null;
        }
    }
}
