/*
 * Defines the request and reply shapes exchanged with the server as JSON through Newtonsoft.Json.
 * Each send query passes a fixed event name to the JsonEventQuery base, so the subclass that is
 * constructed decides which server event runs. JsonSendChatAttachmentQuery extends the chat query
 * with the attachment name and size. JsonGetMessagesReply mirrors the reply to a message poll,
 * with nested types for each message and its attachments.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using RLACommon;

namespace RLAChat
{
	public class JsonSendMessageQuery : JsonEventQuery
	{
		/// <summary>
		/// With Ignore, a null list leaves the key out of the JSON rather than writing null;
		/// SenderName below follows the same rule.
		/// </summary>
		[JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
		public List<string> Users { get; set; }
		[JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
		public string SenderName { get; set; }
		public string Message { get; set; }

		/// <summary>
		/// Protected so that only the subclasses below, each naming its own event, can build one.
		/// </summary>
		protected JsonSendMessageQuery(string event_, List<string> guids, string senderName, string message) : base(event_)
		{
			this.Users = guids;
			this.SenderName = senderName;
			this.Message = message;
		}
	}

	public class JsonSendMessageToUsersQuery : JsonSendMessageQuery
	{
		public JsonSendMessageToUsersQuery(List<string> guids, string senderName, string message)
			: base("SendMessageToUsers", guids, senderName, message)
		{
		}
	}

	public class JsonSendChatQuery : JsonSendMessageQuery
	{
		public JsonSendChatQuery(List<string> guids, string senderName, string message)
			: base("SendChatMessage", guids, senderName, message)
		{
		}
	}

	public class JsonSendChatAttachmentQuery : JsonSendChatQuery
	{
		public string FileAttachment { get; set; }
		public long FileSize { get; set; }
		/// <summary>
		/// Kept out of the JSON, so the local path stays on the client and only the name and size
		/// are sent.
		/// </summary>
		[JsonIgnore]
		public string FilePath { get; set; }

		public JsonSendChatAttachmentQuery(List<string> guids, string senderName, string message, string fileName, string filePath, long fileSize)
			: base(guids, senderName, message)
		{
			this.FileAttachment = fileName;
			this.FileSize = fileSize;
			this.FilePath = filePath;
		}
	}

	public class JsonGetMessagesQuery : JsonEventQuery
	{
		public int MessageCount { get; set; }

		public JsonGetMessagesQuery() : base("GetMessages")
		{
			this.MessageCount = 0;
		}
	}

	public class JsonGetMessagesReply : JsonReply
	{
		/// <summary>
		/// A number rather than a flag; MessageMonitor treats any value above zero as online.
		/// </summary>
		public int AdminOnline { get; set; }
		public List<Message> Messages { get; set; }

		#region Nested Types

		public class FileAttachment
		{
			public string ID { get; set; }
			public string Server { get; set; }
			public string Name { get; set; }
			public long Size { get; set; }

			public FileAttachment()
			{
			}
		}

		public class Message
		{
			public string Sender { get; set; }

			public string SenderName { get; set; }
			public string MessageBox { get; set; }
			public string ChatMessage { get; set; }
			public List<FileAttachment> FileAttachments { get; set; }

			public Message()
			{
			}
		}
		
		#endregion
	}
}
