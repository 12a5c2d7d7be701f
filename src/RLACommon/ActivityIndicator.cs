/*
 * Shows a modal-style progress box and runs caller-supplied work on a BackgroundWorker once the
 * form loads. The work receives this form and reports through ActivityMessage, ActivityIcon,
 * CancelButtonEnabled and ServerResponse, each marshalled to the UI thread. It signals success by
 * setting DialogResult to OK. On completion, any other result shows an error icon, and when a
 * ServerResponse was set, a details button that opens a viewer.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing;
using RLACommon;
using System.Diagnostics;

namespace RLACommon
{
  public sealed partial class ActivityIndicator : Form
  {
    /// <summary>
    /// The work gets the indicator itself so it can update the display and set DialogResult and
    /// ServerResponse from the worker thread.
    /// </summary>
    public delegate void BackgroundWork(ActivityIndicator indicator);

    private BackgroundWork fWork;
    private System.ComponentModel.BackgroundWorker fBackgroundWorker;

    private System.ComponentModel.IContainer components;
    private System.Windows.Forms.Label messageLabel;
    private System.Windows.Forms.PictureBox activityPictureBox;
    private System.Windows.Forms.Button cancelButton;
    private System.Windows.Forms.Panel panel2;
    private Button buttonShowDetails;

    public string ActivityMessage 
    { 
      get { return messageLabel.Text; }
      set 
      {
        try
        {
          // Invoke runs the update on the UI thread, so the work can call this from its own
          // thread. Errors such as a missing or destroyed window handle are swallowed.
          Invoke((MethodInvoker)delegate {messageLabel.Text = value;});
        }
        catch {}
      }
    }

    /// <summary>
    /// Set by the work; a non-null value on failure reveals the details button.
    /// </summary>
    public ServerResponse ServerResponse { get; set; }

    public Icon ActivityIcon 
    { 
      set 
      {
        try
        {
          // A null icon throws inside the delegate; Invoke rethrows it, and the catch swallows it.
          Invoke((MethodInvoker)delegate {activityPictureBox.Image = value.ToBitmap();});
        }
        catch {}
      }
    }

    public bool CancelButtonEnabled
    {
      set
      {
        try
        {
          // The setter also marshals through Invoke, and it silently does nothing if the form
          // cannot receive the call.
          this.Invoke((MethodInvoker) delegate {this.cancelButton.Enabled = value;});
         
        }
        catch {}
      }
    }

		public ActivityIndicator(string message, BackgroundWork work)
		{
			InitializeComponent();
      ASLang.Translate(this);
      
      fWork = work;
      fBackgroundWorker = new BackgroundWorker();
      // Without this flag, CancelAsync would throw InvalidOperationException.
      fBackgroundWorker.WorkerSupportsCancellation = true;
      
      // This is set directly, not through Invoke, because Invoke needs a window handle, which may
      // not exist yet during construction.
      messageLabel.Text = message;
		}
    
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
        if (fBackgroundWorker!=null)
        {
          fBackgroundWorker.Dispose();
        }
        
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

    private void ActivityIndicator_Load(object sender, EventArgs e)
    {
      buttonShowDetails.Visible = false;
      NativeMethods.SetForegroundWindow(Handle);
      // The handlers are attached on Load, so the work starts only after the form is shown and has
      // a handle.
      fBackgroundWorker.DoWork += new DoWorkEventHandler
      (
        delegate
        {
          // Do the job!
          fWork(this);
        }
      );
 
      fBackgroundWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler
      (
         (object o, RunWorkerCompletedEventArgs args) =>
         {
               // Any result other than OK counts as failure, so the work must set DialogResult to
               // OK to succeed. An exception thrown by the work is traced, not rethrown here.
               if (args.Error != null)
                  Trace.WriteLine("Exception in ActivityIndicator work: " + args.Error.Message);
               // For example, a work that leaves DialogResult at None ends here and shows the
               // error icon.
               if (DialogResult != DialogResult.OK)
               {
                  activityPictureBox.Image = SystemIcons.Error.ToBitmap();
                  if (ServerResponse != null)
                  {
                     // The window is brought forward so the failure and the details button are
                     // seen.
                     NativeMethods.SetForegroundWindow(Handle);
                     buttonShowDetails.Visible = true;
                  }
               }
         }
      );

      fBackgroundWorker.RunWorkerAsync();
    }

    private void cancelButton_Click(object sender, EventArgs e)
    {
      try
      {
        // CancelAsync only sets CancellationPending; it does not stop fWork. Because this is the
        // form's CancelButton with DialogResult.Cancel, a click also sets the form's result.
        fBackgroundWorker.CancelAsync();
      }
      catch (InvalidOperationException)
      {
      }
    }

    private void buttonShowDetails_Click(object sender, EventArgs e)
    {
      try
      {
        // The details button is hidden unless ServerResponse was set, but this check still guards
        // a null value.
        if (ServerResponse == null)
        {
          return;
        }
        // This handler already runs on the UI thread, so Invoke runs the delegate immediately and
        // waits for it.
        this.Invoke((MethodInvoker) delegate
        {
          // The using block disposes the viewer after its dialog closes.
          using (ServerResponseViewer viewer = new ServerResponseViewer(ServerResponse, this.Text, ActivityMessage))
          {
            viewer.ShowDialog(this);
          }
        });
      }
      catch (Exception ex)
      {
        // Failures while opening the viewer are traced, not shown to the user.
        Trace.WriteLine("Exception in ActivityIndicator.buttonShowDetails_Click: " + ex.Message);
      }
    }
  }
}
