/*
 * Base reply shape with a status code, message texts and an attached ServerResponse, plus a static
 * helper that turns a timestamp marker and pipe separators in server text into display text.
 */
using System;
using System.Diagnostics;

namespace RLACommon
{
    public class JsonReply
    {
        public int Status { get; set; }
        public string StatusMessage { get; set; }
        public string StatusIcon { get; set; }
        public string ErrorMessage { get; set; }
        public ServerResponse ServerResponse { get; set; }

        public JsonReply()
        {
            Status = -1; // ATTENTION: mandatory value -1!
        }

        /// <summary>
        /// replaces #DateTimeUTC:9999999999# with layouted local time
        /// </summary>
        public static string FormatMessage(string message, bool replacePipeWithSpaceInsteadOfNewline)
        {
            if (string.IsNullOrWhiteSpace(message)) return message;
            try
            {
                if (message.Contains("#DateTimeUTC:"))
                {
                    // 13 is the length of the marker prefix. Exactly ten characters after it are
                    // read, and only the first marker is handled: "#DateTimeUTC:1700000000#"
                    // becomes that instant in local time with the "f" pattern. If fewer than ten
                    // characters follow, Substring throws and the message is returned unchanged,
                    // with its pipes not replaced either.
                    int index = message.IndexOf("#DateTimeUTC:") + 13;
                    string numberSeconds = message.Substring(index, 10);
                    if (long.TryParse(numberSeconds, out var unix))
                    {
                        var dtLocal = DateTimeOffset.FromUnixTimeSeconds(unix);
                        message = message.Replace("#DateTimeUTC:" + numberSeconds + "#", dtLocal.LocalDateTime.ToString("f"));
                    }
                }
                // Pipes are replaced only after the timestamp step, so a pipe inside a non-numeric
                // marker is still converted.
                message = message.Replace("|", replacePipeWithSpaceInsteadOfNewline ? " " : Environment.NewLine);
                return message;
            }
            catch (Exception exception)
            {
                Trace.WriteLine("Exception in JsonReply.FormatMessage: " + exception.Message);
            }
            return message;
        }
    }
}
