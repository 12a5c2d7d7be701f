/*
 * Runs the wizard's first page, where the user picks the interface language and types a ticket
 * number into five boxes of five characters each. Next and the browser button both fill the one
 * shared WorkerData and start getTicketInfoWorker. Its DoWork picks a server pair with
 * DetermineWebdepotAndGatewayServer, stores the looked-up URLs in WizardFrame statics and queries
 * the ticket info. RunWorkerCompleted then opens the depot URL, moves on to the licenses page or
 * shows an error. When the runtime version check fails, a second worker looks up a download URL
 * and opens that instead.
 */
using CodeMeterApi_AS;
using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Diagnostics;
using System.ServiceProcess;
using System.IO;

namespace VellaZo
{
	public partial class WelcomePage : WizardPage
	{
		/// <summary>
		/// Set as the text of languageslabel on load, next to the language box.
		/// </summary>
		String languagesText = "Language / Sprache / Idioma / Langue";
        /// <summary>
        /// When true, the next time the page becomes visible the flag is cleared and Next is
        /// clicked once in code.
        /// </summary>
        public bool autoNext = false;

		/// <summary>
		/// One instance is reused by both buttons and handed to the worker as its argument. The
		/// IsBusy checks before each run keep a running query from having its fields overwritten.
		/// </summary>
		public WorkerData workerData;		
		/// <summary>
		/// getDepotUrl picks the browser-depot path over the ticket-info path. The worker sets
		/// returnValue, and only GetTicketInfo fills ticketInfo.
		/// </summary>
		public class WorkerData
		{
			public bool getDepotUrl;
			public String ticket;
			public CodeMeterWrapper.TicketInfo ticketInfo;
			public CodeMeterWrapper.ReturnType returnValue;
		};

		public WelcomePage()
		{
			// The tilde-prefixed texts are the same kind of keys this page passes to
			// WizardFrame.GetTranslation.
			this.headerLabel.Text = "~TabPageWelcome";
			this.helpId = "activation-wizard-welcome";
			this.infoLabel.Visible = false;

			workerData = new WorkerData();

			// Base-class controls can be set before this call, but this page's own controls exist
			// only after it, so their texts are set below.
			InitializeComponent();

			openBrowserButton.Text = "~ButtonTransferFilesManually";
			enterTicketLabel.Text = "~TicketNumber";
		}

		/// <summary>
		/// A ticket counts as complete only when every box holds exactly five characters after
		/// trimming, e.g. "AB12C" passes and "AB12" fails. The result enables or disables both Next
		/// and the browser button, and the handlers use the return value to decide whether to move
		/// focus.
		/// </summary>
		bool checkTicketTextBoxes()
		{
			if ((ticket1_tb.Text.Trim().Length == 5) &&
					(ticket2_tb.Text.Trim().Length == 5) &&
					(ticket3_tb.Text.Trim().Length == 5) &&
					(ticket4_tb.Text.Trim().Length == 5) &&
					(ticket5_tb.Text.Trim().Length == 5))
			{
				this.nextButton.Enabled = true;
				this.openBrowserButton.Enabled = true;
				this.nextButton.Focus();
				return true;
			}
			else
			{
				this.nextButton.Enabled = false;
				this.openBrowserButton.Enabled = false;
				return false;
			}
		}

		private void ticket1_tb_TextChanged(object sender, EventArgs e)
		{
			try
			{
				// Handles a whole ticket pasted into the first box. For example,
				// "AAAAA-BBBBB-CCCCC-DDDDD-EEEEE" splits on "-" into five tokens, one per box, and
				// tokens past the fifth are ignored. Filling the other boxes runs their own
				// TextChanged handlers.
				if (ticket1_tb.Text.Length > 5)
				{
					String[] separator = { "-" };
					String[] tokens = ticket1_tb.Text.Split(separator, StringSplitOptions.None);
					for (int i = 0; i < tokens.Length; ++i)
						switch (i)
						{
							case 0: ticket1_tb.Text = tokens[0].Trim(); break;
							case 1: ticket2_tb.Text = tokens[1].Trim(); break;
							case 2: ticket3_tb.Text = tokens[2].Trim(); break;
							case 3: ticket4_tb.Text = tokens[3].Trim(); break;
							case 4: ticket5_tb.Text = tokens[4].Trim(); break;
						}
				}
				// Focus jumps to box 2 only when box 1 is complete but the whole ticket is not. If
				// every box is complete, the check has already focused Next.
				if (!checkTicketTextBoxes() && ticket1_tb.Text.Trim().Length == 5)
				{
					ticket2_tb.Focus();
				}
			}
			catch
			{ }
		}
		/// <summary>
		/// Boxes 2 to 4 each re-check the whole ticket and then pass focus to the next box once
		/// they hold five characters.
		/// </summary>
		private void ticket2_tb_TextChanged(object sender, EventArgs e)
		{
			checkTicketTextBoxes();
			if (ticket2_tb.Text.Trim().Length == 5)
			{
				ticket3_tb.Focus();
			}
		}
		private void ticket3_tb_TextChanged(object sender, EventArgs e)
		{
			checkTicketTextBoxes();
			if (ticket3_tb.Text.Trim().Length == 5)
			{
				ticket4_tb.Focus();
			}
		}
		private void ticket4_tb_TextChanged(object sender, EventArgs e)
		{
			checkTicketTextBoxes();
			if (ticket4_tb.Text.Trim().Length == 5)
			{
				ticket5_tb.Focus();
			}
		}
		/// <summary>
		/// The last box has no box after it, so a complete ticket leaves focus on Next, set by the
		/// check.
		/// </summary>
		private void ticket5_tb_TextChanged(object sender, EventArgs e)
		{
			checkTicketTextBoxes();
		}
		private void WelcomePage_Load(object sender, EventArgs e)
		{
			// Without a translation table the language box stays empty.
			if (WizardFrame.translationTable != null)
			{
				// Sprachen eintragen
				String oldCode = WizardFrame.translationTable.currentLanguage != null ? WizardFrame.translationTable.currentLanguage.langXmlCode : null;
				this.languageComboBox.Items.AddRange(WizardFrame.translationTable.Languages);
				// English is selected first, and the loop then moves the selection to the language
				// that was already current, so coming back to the page keeps the earlier choice.
				// Changing SelectedIndex raises SelectedValueChanged, which applies the language.
				this.languageComboBox.SelectedIndex = WizardFrame.translationTable.IndexOfEnglish;  // standardmäßig englisch auswählen
				for (int i = 0; i < WizardFrame.translationTable.Languages.Length; ++i)
				{
					if (WizardFrame.translationTable.Languages[i].langXmlCode == oldCode)
					{
						this.languageComboBox.SelectedIndex = i;
					}
				}
			}

			// diese Seite als parent Window für etwaige Error Boxes der Codemeter Runtime Library machen
			// -> kann aber auf Grund der überdeckung durch das Hauptfenster im bedarfsfall ausgetauscht werden
			CodeMeterWrapper.proxyDialogParentWindow = this;

			if (this.languagesText != null)
			{
				this.languageslabel.Text = this.languagesText;
			}

			// A complete dashed ticket placed in the first box is spread over all five boxes by
			// the first box's handler.
			if (WizardFrame.cl_ticket != null)
			{
				this.ticket1_tb.Text = WizardFrame.cl_ticket;
			}

			// Sets Next and the browser button to match the pre-filled or empty boxes.
			checkTicketTextBoxes();
		}

		private void languageComboBox_SelectedValueChanged(object sender, EventArgs e)
		{
			// aktuelle Sprache anschalten
			try
			{
				// English is applied first, so a selection outside the list, such as -1, still
				// leaves a valid current language.
				WizardFrame.translationTable.currentLanguage = WizardFrame.translationTable.Languages[WizardFrame.translationTable.IndexOfEnglish];  // standardmäßig erstmal englisch anschalten
				if (this.languageComboBox.SelectedIndex >= 0 && this.languageComboBox.SelectedIndex < WizardFrame.translationTable.Languages.Length)
				{
					WizardFrame.translationTable.currentLanguage = WizardFrame.translationTable.Languages[this.languageComboBox.SelectedIndex];
				}
				WizardFrame.frame.ChangeLanguage();

				// The label joins two translated texts, so it is rebuilt here after the language
				// changes.
				this.enterTicketInfoLabel.Text = WizardFrame.GetTranslation("~EnterTicketInfo") + "\n\n" + WizardFrame.GetTranslation("~ManuallyLicenseTransferInfo");
			}
			catch
			{ }
		}

		/// <summary>
		/// Locks the language and ticket input during a query. Next and the browser button are
		/// enabled and disabled separately by the callers.
		/// </summary>
		private void setEnableFlagOfControls(bool flag)
		{
			this.languageComboBox.Enabled = flag;
			this.ticket1_tb.Enabled = flag;
			this.ticket2_tb.Enabled = flag;
			this.ticket3_tb.Enabled = flag;
			this.ticket4_tb.Enabled = flag;
			this.ticket5_tb.Enabled = flag;
			this.previousButton.Enabled = flag;
		}

		private String combineTicketFromTextboxes()
		{
			// The boxes' text is joined as typed, without trimming, e.g.
			// "AAAAA-BBBBB-CCCCC-DDDDD-EEEEE".
			return this.ticket1_tb.Text + "-" + this.ticket2_tb.Text + "-" + this.ticket3_tb.Text + "-" + this.ticket4_tb.Text + "-" + this.ticket5_tb.Text;
		}

		override protected void nextButton_Click(object sender, EventArgs e)
		{
			WizardFrame.isNavigationDirNext = true;	// distinguish forward or backward navigation

			try
			{
				// If the runtime is too old, the ticket is not queried. Answering Yes starts the
				// download-URL lookup, and answering No just leaves the page as it is.
				if (!WizardFrame.isMinimumCodemeterRuntimeInstalled(null))
				{
					string errorMessage = WizardFrame.GetTranslation("~WrongCodemeterRuntimeVersion");
					string title = WizardFrame.GetTranslation("~LicenseActivationWizard");
					if (MessageBox.Show(errorMessage, title, MessageBoxButtons.YesNo, MessageBoxIcon.Exclamation) == DialogResult.Yes)
					{
						// Starting a BackgroundWorker that is already running throws
						// InvalidOperationException, so a second click while the lookup runs does
						// nothing.
						if (!this.getAttributeValueFromServerWorker.IsBusy)
						{
							nextButton.Enabled = false;
							this.progressBar.Visible = true;
							this.progressBar.Enabled = true;
							this.getAttributeValueFromServerWorker.RunWorkerAsync();
						}
					}
					return;
				}

				// diese Seite erst einmal als parent Window für etwaige Error Boxes der Codemeter Runtime Library machen
				// -> kann aber auf Grund der überdeckung durch das Hauptfenster im bedarfsfall ausgetauscht werden
				CodeMeterWrapper.proxyDialogParentWindow = this;

				// A query still running keeps the shared worker data.
				if (getTicketInfoWorker.IsBusy)
					return;

				String ticket = this.combineTicketFromTextboxes();

				// The inputs stay locked until getTicketInfoWorker_RunWorkerCompleted enables them
				// again.
				setEnableFlagOfControls(false);
				// gray out dialog as background for progressBar
				this.progressBar.Visible = true;
				this.progressBar.Enabled = true;

				this.workerData.getDepotUrl = false;
				this.workerData.ticket = ticket;
				// Any path in the worker that ends before setting a result reports an unknown
				// error.
				this.workerData.returnValue = CodeMeterWrapper.ReturnType.UnknownError;

				getTicketInfoWorker.RunWorkerAsync(this.workerData);
			}
			catch { }
		}

		private void OpenBrowserButton_Click(object sender, EventArgs e)
		{
			try
			{
				// A query still running keeps the shared worker data.
				if (getTicketInfoWorker.IsBusy)
					return;

				// diese Seite erst einmal als parent Window für etwaige Error Boxes der Codemeter Runtime Library machen
				// -> kann aber auf Grund der überdeckung durch das Hauptfenster im bedarfsfall ausgetauscht werden
				CodeMeterWrapper.proxyDialogParentWindow = this;

				// gray out background for progressBar
				this.progressBar.Visible = true;
				this.progressBar.Enabled = true;
				// Only this button is disabled here. The ticket boxes stay editable, and the
				// completion handler enables the button again.
				this.openBrowserButton.Enabled = false;

				this.workerData.getDepotUrl = true;
				this.workerData.returnValue = CodeMeterWrapper.ReturnType.UnknownError;
				this.workerData.ticket = this.combineTicketFromTextboxes();

				getTicketInfoWorker.RunWorkerAsync(this.workerData);
			}
			catch { }
		}

		/// <summary>
		/// Chooses which pair of server attribute names, gateway and webdepot, the lookups use, and
		/// clears the cached URLs so this run fetches them again. With user gateways set, it
		/// returns the remembered order without probing. Otherwise it probes the first pair and
		/// switches to the other pair, without probing it, if the probe fails. The pair it ends
		/// with is written to the temp file.
		/// </summary>
		private void DetermineWebdepotAndGatewayServer(String ticket, out String as_gateways_var, out String as_webdepot_var)
		{
			String tmpFilePath = null;
			Boolean zalleviaAutomationFirst = true;

			// get name of file
			try
			{
				// The temp file remembers which server pair answered last. Only the text
				// "zallevia_didactic", compared trimmed and case-insensitively, puts the FD pair
				// first. A missing file or any other content keeps the default order.
				tmpFilePath = Path.GetTempPath() + "as_saw_try_first.txt";
				if( File.Exists(tmpFilePath) )
				{
					if(File.ReadAllText(tmpFilePath).ToLower().Trim() == "zallevia_didactic")
					{
						zalleviaAutomationFirst = false;
					}
				}
			}
			catch
			{
				// A null path turns off the file writes further down.
				tmpFilePath = null;
			}

			if( zalleviaAutomationFirst )
			{
				as_gateways_var = "CodemeterGateways";
				as_webdepot_var = "CodemeterWebdepot";
			}
			else
			{
				as_gateways_var = "CodemeterGatewaysFD";
				as_webdepot_var = "CodemeterWebdepotFD";
			}

			WizardFrame.urlLicenseCentralForTicket = null;
			WizardFrame.urlGatewayServer = null;

			if( !String.IsNullOrWhiteSpace(WizardFrame.cl_user_gateways) )
			{
				return; // zwingende check ticket URL wird nicht ermittelt (tun wir auch jetzt nicht mehr)
			}

			// test first with one
			String asValue;
			CodeMeterWrapper.TicketInfo ticketInfo;
			String extendedErrorMessage;
			// The probe succeeds only if the attribute call returns a value of zero or more and
			// GetTicketInfo against the returned address reports Ok. Any other result, including
			// an unknown ticket, switches to the other pair.
			if( GatewayCall.GetAttributeValueFromAS_Server(as_gateways_var, 30000, "0", out asValue) >= 0 && CodeMeterWrapper.GetTicketInfo(asValue, ticket, out ticketInfo, out extendedErrorMessage) == CodeMeterWrapper.ReturnType.Ok  )
			{
				// save file
				try
				{
					if(!String.IsNullOrWhiteSpace(tmpFilePath))
						File.WriteAllText(tmpFilePath, (as_gateways_var=="CodemeterGateways")?"zallevia_automation":"zallevia_didactic");
				}
				catch
				{
				}
			}
			else
			{
			    // test other server if first one does not work
				if( zalleviaAutomationFirst )
				{
					as_gateways_var = "CodemeterGatewaysFD";
					as_webdepot_var = "CodemeterWebdepotFD";
				}
				else
				{
					as_gateways_var = "CodemeterGateways";
					as_webdepot_var = "CodemeterWebdepot";
				}

				// save file
				try
				{
					if(!String.IsNullOrWhiteSpace(tmpFilePath))
						File.WriteAllText(tmpFilePath, (as_gateways_var=="CodemeterGateways")?"zallevia_automation":"zallevia_didactic");
				}
				catch
				{
				}
			}
		}

		/// <summary>
		/// Runs on the worker thread, so it reaches controls only through Invoke.
		/// </summary>
		private void GetTicketInfoWorker_DoWork(object sender, DoWorkEventArgs e)
		{
			if (!(sender is BackgroundWorker))
				return;
			BackgroundWorker worker = sender as BackgroundWorker;

			WorkerData workerData = e.Argument as WorkerData;
			if (workerData == null)
				return;

			String as_gateways_var, as_webdepot_var;
			DetermineWebdepotAndGatewayServer(workerData.ticket, out as_gateways_var, out as_webdepot_var);

			// Result is set before any early return, so the completion handler receives the data
			// even after a server error.
			e.Result = workerData;
			workerData.returnValue = CodeMeterWrapper.ReturnType.UnknownError;


			if (workerData.getDepotUrl)
			{
				openBrowserButton.Invoke((Action)(() => openBrowserButton.Enabled = false));
				workerData.returnValue = CodeMeterWrapper.ReturnType.Ok;
				if (String.IsNullOrWhiteSpace(WizardFrame.urlLicenseCentralForTicket))
				{
					// The URL lookup passes the ticket and writes its result straight into the
					// WizardFrame static. A negative return marks the run as ServerError.
					if (GatewayCall.GetAttributeValueFromAS_Server(as_webdepot_var, 30000, workerData.ticket, out WizardFrame.urlLicenseCentralForTicket) < 0)
					{
						workerData.returnValue = CodeMeterWrapper.ReturnType.ServerError;
						return;
					}
				}
				// With user gateways containing "-qa/", "-prod/" in the depot URL is replaced by
				// "-qa/", and the run ends without querying ticket info.
				if( !String.IsNullOrWhiteSpace(WizardFrame.cl_user_gateways) &&
					WizardFrame.cl_user_gateways.Contains("-qa/") )
				{
					WizardFrame.urlLicenseCentralForTicket = WizardFrame.urlLicenseCentralForTicket.Replace("-prod/", "-qa/");
					return;
				}
			}

			if (String.IsNullOrWhiteSpace(WizardFrame.urlGatewayServer))
			{
				// User-supplied gateways take the place of the server lookup for the gateway
				// address.
				if (!String.IsNullOrWhiteSpace(WizardFrame.cl_user_gateways))
				{
					WizardFrame.urlGatewayServer = WizardFrame.cl_user_gateways;
				}
				else if (GatewayCall.GetAttributeValueFromAS_Server(as_gateways_var, 30000, workerData.ticket, out WizardFrame.urlGatewayServer) < 0)
				{
					workerData.returnValue = CodeMeterWrapper.ReturnType.ServerError;
					return;
				}
			}
			String extendedErrorMessage;
			// A depot request whose URL lookup succeeded also reaches this point unless the QA
			// branch returned. Its result is ignored once a depot URL exists.
			workerData.returnValue = CodeMeterWrapper.GetTicketInfo(WizardFrame.urlGatewayServer, workerData.ticket, out workerData.ticketInfo, out extendedErrorMessage);
		}

		/// <summary>
		/// Runs on the UI thread. It hides the progress bar and enables the browser button again
		/// whatever the outcome.
		/// </summary>
		private void getTicketInfoWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
		{
			this.progressBar.Visible = false;
			this.progressBar.Enabled = false;
			this.openBrowserButton.Enabled = true;

			if (e.Cancelled)
			{
				this.setEnableFlagOfControls(true);
				return;
			}

			try
			{
				WorkerData workerData = e.Result as WorkerData;
				if (workerData == null)
					workerData.returnValue = CodeMeterWrapper.ReturnType.UnknownError;

				// Every "%ID%" in the depot URL is replaced by the typed ticket. The early return
				// skips enabling the inputs again, which the browser path never disabled.
				if (workerData.getDepotUrl && !String.IsNullOrWhiteSpace(WizardFrame.urlLicenseCentralForTicket))
				{
					String ticket = this.combineTicketFromTextboxes();

					try { Process.Start(WizardFrame.urlLicenseCentralForTicket.Replace("%ID%", ticket)); } catch { } // Mono throws when no URL handler (xdg-open) is installed
					return;
				}

				String title = WizardFrame.GetTranslation("~LicenseActivationWizard");
				if (workerData.returnValue == CodeMeterWrapper.ReturnType.Ok)
				{
					// The ticket info is stored in WizardFrame for the licenses page before the
					// page switch.
					WizardFrame.ticketInfo = workerData.ticketInfo;

					WizardFrame.licensesPage.Show();
					this.Hide();
				}
				else if (workerData.returnValue == CodeMeterWrapper.ReturnType.UnknownTicket)
				{
					MessageBox.Show(WizardFrame.GetTranslation("~MessageUnknownTicketNumberOnServer"), title, MessageBoxButtons.OK, MessageBoxIcon.Error);
				}
				else if (workerData.returnValue == CodeMeterWrapper.ReturnType.ServerError)
				{
					MessageBox.Show(WizardFrame.GetTranslation("~MessageCannotAccessLicenseServer"), title, MessageBoxButtons.OK, MessageBoxIcon.Error);
				}
				else
				{
					MessageBox.Show(WizardFrame.GetTranslation("~MessageAnUnknownErrorHasOccurred"), title, MessageBoxButtons.OK, MessageBoxIcon.Error);
				}
			}
			catch
			{
				// A worker that threw, whose result rethrows here, is reported as an unknown error.
				MessageBox.Show(WizardFrame.GetTranslation("~MessageAnUnknownErrorHasOccurred"), WizardFrame.GetTranslation("~LicenseActivationWizard"), MessageBoxButtons.OK, MessageBoxIcon.Error);
			}

			this.setEnableFlagOfControls(true);
		}

		private void WelcomePage_VisibleChanged(object sender, EventArgs e)
		{
			// Acts only when the page becomes visible, resetting it for a fresh ticket entry.
			Form form = sender as Form;
			if (form != null && form.Visible)
			{
				CodeMeterWrapper.proxyDialogParentWindow = this;

				WizardFrame.isNavigationDirNext = true; // move forward
				// Clears the selection state that later pages set.
				WizardFrame.currentLicense = null; WizardFrame.currentContainer = null; WizardFrame.currentServer = null; // not needed anymore

				this.setEnableFlagOfControls(true);

				this.enterTicketInfoLabel.Text = WizardFrame.GetTranslation("~EnterTicketInfo") + "\n\n" + WizardFrame.GetTranslation("~ManuallyLicenseTransferInfo");

				if (this.autoNext)
				{
					this.autoNext = false;
					// nextButton_Click does not read its arguments, so nulls are passed.
					this.nextButton_Click(null, null);
				}
			}
		}
		
		private void getAttributeValueFromServerWorker_DoWork(object sender, DoWorkEventArgs e)
		{
			// The completion handler reads WizardFrame.codemeterRuntimeUrl to decide what to open.
			WizardFrame.FindCodemeterRuntimeUrl();
		}

		private void getAttributeValueFromServerWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
		{
			this.progressBar.Visible = false;
			this.progressBar.Enabled = false;
			// Next is enabled again so the user can retry once the runtime is updated.
			nextButton.Enabled = true;

			// An empty URL is reported as a failure to reach the license server.
			if (String.IsNullOrWhiteSpace(WizardFrame.codemeterRuntimeUrl))
			{
				String errorMessage = WizardFrame.GetTranslation("~MessageCannotAccessLicenseServer");
				String title = WizardFrame.GetTranslation("~LicenseActivationWizard");
				MessageBox.Show(errorMessage, title, MessageBoxButtons.OK, MessageBoxIcon.Error);
				return;
			}
			try { Process.Start(WizardFrame.codemeterRuntimeUrl); } catch { } // Mono throws when no URL handler (xdg-open) is installed
		}
	}
}
