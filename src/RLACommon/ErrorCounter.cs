/*
 * Counts errors, possibly from several threads, and raises MaxErrorsReached each time the count
 * reaches MaxErrors, then restarts from zero. The count changes under a lock, and the event is
 * raised outside it, on the supplied control's UI thread when one is given.
 */
using System;

namespace RLACommon
{
	public class ErrorCounter
	{
		private readonly object fLock = new object();
		private System.Windows.Forms.Control fSyncObj;
		private bool fPaused;

		public event EventHandler MaxErrorsReached;

		public uint MaxErrors { get; set; }
		public uint ErrorCount { get; private set; }
		public bool Paused
		{
			get { return fPaused; }
			set 
			{ 
				lock(fLock)
					fPaused = value;
			}
		}

		public ErrorCounter(uint maxErrors, System.Windows.Forms.Control syncObj)
		{
			MaxErrors = maxErrors;
			fSyncObj = syncObj;
		}

		public void Increment()
		{
			bool fire_event = false;

			lock (fLock)
			{
				// Errors reported while paused are dropped, not counted later.
				if (fPaused)
					return;
				// A MaxErrors of 0 or 1 fires on every call.
				if (++ErrorCount >= MaxErrors)
				{
					fire_event = true;
					ErrorCount = 0;
				}
			}

			if (!fire_event)
				return;

			// Invoke blocks the calling thread until the handler has run on the control's thread.
			if (fSyncObj != null)
				fSyncObj.Invoke(
					(System.Windows.Forms.MethodInvoker)(() =>
						MaxErrorsReached?.Invoke(this, new EventArgs()))
				);
			else
				MaxErrorsReached?.Invoke(this, new EventArgs());
		}

		public void Reset()
		{
			lock (fLock)
				ErrorCount = 0;
		}
	}
}
