/*
 * Polls the server on a one-shot System.Threading.Timer and turns each reply into events.
 * Initialize stores the token, secret and interval and creates the timer idle; Start sets the
 * started flag and arms the timer. Either order works, because Initialize arms the timer when
 * Start has already run. Each firing runs fTimerCallback on a pool thread, which queries the
 * server outside the lock, updates AdminOnline, splits the reply into admin and chat lists, raises
 * the events and rearms. _lockObject guards the flags and the timer calls, and an optional control
 * moves handlers onto its thread.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using RLACommon;
using Newtonsoft.Json;


namespace RLAChat
{
	public sealed class MessageMonitor : IDisposable
	{
		#region Public Interface

		public event EventHandler<MessagesArrivedEventArgs> AdminMessagesArrived;
		public event EventHandler<MessagesArrivedEventArgs> ChatMessagesArrived;
		public event EventHandler<AdminStatusEventArgs> AdminStatusChanged;

		#endregion

		#region Internal Interface

		/// <summary>
		/// The sync control may be null, in which case handlers run on the timer thread and server
		/// queries have no owner form.
		/// </summary>
		internal MessageMonitor(RLAWebClient webClient,
                      System.Windows.Forms.Control syncObj)
		{
			if (webClient == null)
				throw new ArgumentNullException("webClient");

			fWebCl = webClient;
			fSyncObj = syncObj;
		}

		#endregion

		#region IDisposable Interface

		public void Dispose()
		{
			// A second Dispose returns here without touching the timer again.
			if (fDisposed)
				return;

			// Stop must run before fDisposed is set, because Stop does nothing once the monitor
			// counts as disposed.
			this.Stop();
			if (this.Timer != null)
			{
				this.Timer.Dispose();
				this.Timer = null;
			}

			fDisposed = true;
		}

		#endregion

		#region Internal Methods

		internal void Initialize(string token, string secret, int interval)
		{
			lock (_lockObject)
			{
				if (fDisposed)
					return;

				this.Token = token;
				this.Secret = secret;
				this.Interval = interval;

				// Created with Infinite due time and period, so it exists but does not fire until
				// fStartTimer arms it; a repeated Initialize keeps this timer and only replaces
				// the credentials and interval.
				if (this.Timer == null)
					this.Timer = new System.Threading.Timer(fTimerCallback, this,
							System.Threading.Timeout.Infinite, System.Threading.Timeout.Infinite);

				// Covers Start having run while no timer existed, when fStartTimer had nothing to
				// arm.
				if (fIsStarted)
					fStartTimer();
			}
		}

		internal void ChangeInterval(int newInterval)
		{
			lock (_lockObject)
			{
				if (fDisposed)
					return;

				// The pending due time is left alone, so the new interval takes effect at the next
				// rearm.
				this.Interval = newInterval;
			}
		}

		internal void StopMonitoring()
		{
			lock (_lockObject)
			{
				if (fDisposed)
					return;

				// The timer is disposed but fIsStarted is left as it is, so a later Initialize
				// creates a new timer and resumes polling if still started.
				this.Token = null;
				this.Secret = null;
				this.Interval = 0;

				if (this.Timer != null)
				{
					this.Timer.Dispose();
					this.Timer = null;
				}
			}
		}

		internal void Reset()
		{
			lock (_lockObject)
			{
				if (fDisposed)
					return;

				// Same steps as StopMonitoring: credentials cleared, timer disposed, started flag
				// untouched.
				this.Token = null;
				this.Secret = null;
				this.Interval = 0;

				if (this.Timer != null)
				{
					this.Timer.Dispose();
					this.Timer = null;
				}
			}
		}

		internal void Start()
		{
			lock (_lockObject)
			{
				if (fDisposed)
					return;

				// Setting the flag first lets a callback already in flight rearm when it ends;
				// with no timer yet, fStartTimer does nothing and Initialize arms it later.
				fIsStarted = true;
				fStartTimer();
			}
		}

		internal void Stop()
		{
			lock (_lockObject)
			{
				if (fDisposed)
					return;

				// Clearing the flag also keeps a callback that is running now from rearming at its
				// end, which disarming the timer alone cannot do.
				fIsStarted = false;
				fStopTimer();
			}
        }

		#endregion

		#region Private Data Types

		private	const string SRV_MESSAGE_FUNC = "getmessage.pl";

		#endregion

		/// <summary>
		/// Whether the administrator is online.
		/// </summary>
		public bool AdminOnline
		{
			get;
			set;
		}

		/// <summary>
		/// Token used by the messages get request.
		/// </summary>
		public string Token
		{
			get;
			set;
		}

		/// <summary>
		/// Secret or signature content to perform remote requests.
		/// </summary>
		public string Secret
		{
			get;
			set;
		}

		/// <summary>
		/// Timer for checking messages.
		/// </summary>
		public System.Threading.Timer Timer
		{
			get;
			set;
		}

		/// <summary>
		/// Number of milliseconds before checking messages. Zero means disabled timer.
		/// </summary>
		public int Interval
		{
			get;
			set;
		}

		#region Timer Data

		/// <summary>
		/// Guards fIsStarted, fDisposed and the Timer property between the caller's thread and the
		/// timer thread.
		/// </summary>
		private object _lockObject = new object();

		#endregion

		#region Private Methods

		/// <summary>
		/// Callback method used by the Timer.
		/// </summary>
		/// <param name="state">The current MessageMonitor object</param>
		private static void fTimerCallback(object state)
		{
			// The state is the monitor passed to the Timer constructor in Initialize.
			if (!(state is MessageMonitor))
				return;

			MessageMonitor m = (MessageMonitor)state;

			lock (m._lockObject)
			{
				// Checked under the lock so no poll starts after Stop or Dispose; the query itself
				// runs unlocked so Stop and Start need not wait for the network.
				if (m.fDisposed || !m.fIsStarted)
					return;
			}

			JsonGetMessagesQuery q = new JsonGetMessagesQuery();
			string error = null;
			List<TextMessage> messages = new List<TextMessage>();
			List<TextMessage> chatmessages = new List<TextMessage>();

			// Runs synchronously on the timer thread; a null reply or a non-zero Status skips both
			// updates below.
			JsonGetMessagesReply reply = m.fWebCl.QueryServer<JsonGetMessagesReply>(
		                                                            m.fSyncObj?.FindForm(),
		                                                            q,
		                                                            SRV_MESSAGE_FUNC,
		                                                            m.Token,
		                                                            m.Secret,
		                                                            null,
		                                                            true,
		                                                            ref error);
			if (reply != null && reply.Status == 0)
			{
				// The status event fires only on a change: starting from false, a reply with
				// AdminOnline 2 sets true and raises it once, and further replies of 2 raise
				// nothing.
				bool adminWasOnline = m.AdminOnline;
				m.AdminOnline = reply.AdminOnline > 0;
				if (adminWasOnline != (reply.AdminOnline > 0))
					fRaiseAdminStatusEvent(m, m.AdminStatusChanged, m.AdminOnline);
			}

			if (reply != null && reply.Status == 0 &&
			    reply.Messages != null && reply.Messages.Count > 0)
			{
				foreach (JsonGetMessagesReply.Message msg in reply.Messages)
				{
					if (msg == null)
						continue;

					// One server message can carry both texts and then lands in both lists.
					if (!String.IsNullOrEmpty(msg.MessageBox))
						messages.Add(new TextMessage(msg.Sender, msg.SenderName, msg.MessageBox, m.Token, m.Secret, null));
					if (!String.IsNullOrEmpty(msg.ChatMessage))
					{
						// Stays null when the message lists no attachments, rather than becoming
						// an empty list.
						List<FileAttachment> attachments = null;
						if (msg.FileAttachments != null)
						{
							attachments = new List<FileAttachment>(msg.FileAttachments.Count);
							foreach (JsonGetMessagesReply.FileAttachment att in msg.FileAttachments)
								attachments.Add(new FileAttachment(att.ID, att.Server, att.Name, att.Size));
						}

						chatmessages.Add(new TextMessage(msg.Sender, msg.SenderName, msg.ChatMessage, m.Token, m.Secret, attachments));
					}
				}
			}

			// On a failed or empty reply both lists are empty, so no message event fires, yet the
			// timer is still rearmed below.
			fRaiseMsgEvent(m, m.AdminMessagesArrived, messages);
			fRaiseMsgEvent(m, m.ChatMessagesArrived, chatmessages);

			// Finally, restart the get timer.
			lock (m._lockObject)
			{
				// Rearmed only while still started, so a Stop during this poll leaves the timer
				// idle.
				if (m.fIsStarted)
					m.fStartTimer();
			}
		}

		/// <summary>
		/// Starts the timer for the next message check.
		/// </summary>
		private void fStartTimer()
		{
			// Due in Interval milliseconds with an Infinite period, so the timer fires once and
			// the next poll is scheduled only when the callback rearms it.
			if (this.Timer != null)
				this.Timer.Change(this.Interval, System.Threading.Timeout.Infinite);
		}

		/// <summary>
		/// Stops the timer.
		/// </summary>
		private void fStopTimer()
		{
			// An Infinite due time disarms the timer without disposing it, so Start can rearm it.
			if (this.Timer != null)
				this.Timer.Change(System.Threading.Timeout.Infinite, System.Threading.Timeout.Infinite);
		}

		/// <summary>
		/// Dispatch admin status event out of the callback thread.
		/// </summary>
		private static void fRaiseAdminStatusEvent(MessageMonitor m,
		                                   EventHandler<AdminStatusEventArgs> handler,
		                                   bool adminOnline)
		{
			if (handler == null)
				return;

			// Exceptions from Invoke or the handler are swallowed so the callback still reaches
			// the rearm step; an unhandled exception on a pool thread would end the process.
			try
			{
				if (m.fSyncObj != null)
				{
					// Invoke blocks the timer thread until the handler has run on the control's
					// thread, so the rearm waits for it.
					m.fSyncObj.Invoke((MethodInvoker) delegate()
					                  {
					                  	handler.Invoke(m, new AdminStatusEventArgs(adminOnline));
					                  });
				}
				else
					handler.Invoke(m, new AdminStatusEventArgs(adminOnline));
			}
			catch
			{
			}
		}

		/// <summary>
		/// Dispatch an event out of the callback thread.
		/// </summary>
		private static void fRaiseMsgEvent(MessageMonitor m,
		                           EventHandler<MessagesArrivedEventArgs> handler,
		                           List<TextMessage> messages)
		{
			// Empty lists raise nothing, so subscribers only hear about polls that brought
			// messages.
			if (handler == null || messages == null || messages.Count == 0)
				return;

			try
			{
				if (m.fSyncObj != null)
				{
					m.fSyncObj.Invoke((MethodInvoker) delegate()
					                  {
					                  	handler.Invoke(m, new MessagesArrivedEventArgs(messages));
					                  });
				}
				else
					handler.Invoke(m, new MessagesArrivedEventArgs(messages));
			}
			catch
			{
			}
		}

		#endregion

		#region Private Data

		private RLAWebClient	fWebCl;
		private Control			fSyncObj;
		/// <summary>
		/// True between Start and Stop; the callback checks it both before querying and before
		/// rearming.
		/// </summary>
		private bool			fIsStarted;
		private bool			fDisposed;

		#endregion
	}
}
