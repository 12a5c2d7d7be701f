/*
 * Hosts a license activation wizard as a Windows Forms dialog and offers static helpers for
 * translating tildetext keys, checking the CodeMeter runtime and updating subscription licenses
 * from tickets. The constructor parses command-line arguments into the cl_ fields. With quiet mode
 * and a ticket it activates directly and builds no UI; otherwise it starts a background scan for
 * LAN servers that fills foundServers. On Load the pages are created and chained through
 * previous/next links, and each control whose text starts with '~' is recorded so ChangeLanguage
 * can retranslate it whenever the form becomes visible. Nearly all state sits in static fields, so
 * pages and helpers share it through the class rather than through an instance.
 */
namespace VellaZo {
    using AS_Tools;
    using CodeMeterApi_AS;
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Drawing;
    using System.IO;
    using System.Linq;
    using System.Reflection;
    using System.Security.Cryptography;
    using System.Windows.Forms;


  
	/// <summary>
	/// Because the wizard state (chosen server, license, container, counts, pages) is static, two
	/// wizards in one process would overwrite each other's choices.
	/// </summary>
	public class WizardFrame : Form {
        /// <summary>
        /// Applied in WizardFrame_Load through SetCurrentLanguage, and only when non-null;
        /// otherwise the table keeps its current language.
        /// </summary>
        public static string startLang = null;
        /// <summary>
        /// When this is null at Load time, the form's help button is hidden.
        /// </summary>
        public static HelpDelegateType helpDelegate = null;
        /// <summary>
        /// Set through the property or by the constructor when a fluidsim*.exe sits in the startup
        /// folder; GetTranslation then swaps the wizard title key.
        /// </summary>
        public static bool calledFromFluidSIM = false;
        public static string helpFile = null;
        public static string ProductName = "Zallevia FluidDrawP6";
        /// <summary>
        /// This is a tildetext key, not display text. Load records the form under this key, so
        /// ChangeLanguage first resets Text to it and then translates it in its loop.
        /// </summary>
        public static string titleText = "~LicenseActivationWizard";
        public static TranslationTable translationTable = null;
        /// <summary>
        /// Assigned only on the non-silent constructor path; WizardFrame_FormClosing sets
        /// DialogResult through it.
        /// </summary>
        public static WizardFrame frame;
		public static bool isNavigationDirNext = true;
        /// <summary>
        /// Keeps each control's original '~' key, because once Text is translated the key can no
        /// longer be read back from the control.
        /// </summary>
        static Dictionary<Control, string> controlToTildetextHT = new Dictionary<Control, string>();
        public static bool moveLicenseIntoLocalCmActContainer = false;

        public static string codemeterRuntimeUrl = null;
        /// <summary>
        /// Set from the gateways argument, from a server attribute looked up by ticket, and
        /// rewritten by the per-ticket UpdateSubscriptionsLicenses, so its value depends on which
        /// path ran last.
        /// </summary>
        public static string urlGatewayServer = null;
        public static string urlLicenseCentralForTicketDev = "https://lc.codemeter.com/<FIRM_ID>-dev/depot/get.php?id=%ID%";
        public static string urlLicenseCentralForTicket = null;

        /// <summary>
        /// The per-ticket UpdateSubscriptionsLicenses declares a local with this name, so that
        /// method does not write this field.
        /// </summary>
        public static CodeMeterWrapper.TicketInfo ticketInfo;

        /// <summary>
        /// Together with the minor value this sets 6.60 as the lowest accepted runtime; build and
        /// revision are compared as 0.
        /// </summary>
        public static int codemeterRuntime_major_min = 6;
        public static int codemeterRuntime_minor_min = 60;

        public static Server currentServer = null;
        public static CodeMeterWrapper.AggregatedLicenses currentLicense;
        public static int numOfChosenLics = 0;
        public static CmContainer currentContainer = null;

        // Variables for silent mode
        public static string cl_ticket = null;
        /// <summary>
        /// Set by /qn or /quiet in any letter case; the silent path runs only when cl_ticket is
        /// also set.
        /// </summary>
        public static bool cl_silent = false;
        public static string cl_user_gateways = null;
        public static string cl_targetIp = null;
        public static string cl_logFile = null;

        /// <summary>
        /// Replaced with a new list by the constructor and by the public
        /// UpdateSubscriptionsLicenses; the background worker adds to the list object it is given,
        /// so results appear here in place.
        /// </summary>
        public static List<Server> foundServers;

        public static WelcomePage welcomePage;
        public static LicensesPage licensesPage;
        public static BorrowOrDeactivatePage borrowOrDeactivatePage;
        public static NumOfLicsPage numOfLicsToActivatePage;
        public static NumOfLicsPage numOfLicsToDeActivatePage;
        public static LocalOrLanPage localOrLanPage;
        public static ActOrDonglePage actOrDonglePage;
        public static ActivationPage activationPage;
        public static DeActivationPage deActivationPage;
        public static ContinueActivationPage confirmActivationPage;

        /// <summary>
        /// Static alias of the instance worker, assigned in the constructor, so static code can
        /// reach it.
        /// </summary>
        public static BackgroundWorker findServersWorker;

        private IContainer components;
        /// <summary>
        /// Created in InitializeComponent, so the constructor has to call InitializeComponent
        /// before RunWorkerAsync.
        /// </summary>
        public BackgroundWorker findServersWorkerNonStatic;

        public delegate void HelpDelegateType(string lang, string helpId);

        /// <summary>
        /// These write-only properties forward to static fields, so setting them on any instance
        /// changes the value for all.
        /// </summary>
        public HelpDelegateType HelpDelegate {
            set {
                helpDelegate = value;
            }
        }

        public string StartLang {
            set {
                startLang = value;
            }
        }

        public bool CalledFromFluidSIM {
            set {
                calledFromFluidSIM = value;
            }
        }

        /// <summary>
        /// Either a remote server given by IP and name, or the local machine marker whose IP and
        /// name are null.
        /// </summary>
        public class Server {
            public readonly string ipAddress;
            public readonly string name;
            public readonly bool local; // denotes the local server (on the machine from which this code is executed) Works regardless of having any CodeMeter server started.

            public Server( string ipAddress, string name) {
                this.ipAddress = ipAddress;
                this.name = name;
                local = false;
            }

            /// <summary>
            /// A local Server has a null ipAddress, which the per-ticket
            /// UpdateSubscriptionsLicenses turns into an empty host string.
            /// </summary>
            public Server() {
                this.ipAddress = null;
                this.name = null;
                local = true;
            }

            public override string ToString() {
                string serverString;
                if( local) {
                    serverString = GetLocalComputerString();
                }
                else {
                    if( name != null && name != "")
                        serverString = name + " (" + ipAddress + ")";
                    else
                        serverString = ipAddress;
                }
                return serverString;
            }
        }

        /// <summary>
        /// Pairs a container serial with its server; a null server means the local machine.
        /// </summary>
        public class CmContainer {
            public string serial;
            public Server server;
            public CmContainer( string serial, Server server ) {
                this.serial = serial; this.server = server;
            }
            public override string ToString() {
                string cmContainerString;
                if( this.server == null) {
                    cmContainerString = serial + " / " + GetLocalComputerString();
                }
                else {
                    // The concatenation calls Server.ToString, so a local Server object also
                    // renders as the local computer string.
                    cmContainerString = serial + " / " + this.server;
                }
                return cmContainerString;
            }
        }

		/// <summary>
		/// Each value maps to a message in showErrorDialog; Ok and UnknownError have no branch
		/// there, so both show the unknown-error text.
		/// </summary>
		public enum ErrorCode {
			Ok = 0,
			CannotDownloadLif = 1,
			CannotImportLif = 2,
			CannotImportLifInVM = 3,
			CannotReadRac = 4,
			ActivationOnServerFailed = 5,
			CannotDownloadRau = 6,
			CannotImportRau = 7,
			CannotReadReceiptAsRac = 8,
			CannotUploadReceiptAsRac = 9,
			NoCompatibleContainerFound = 10,
			DeActivationOnServerFailed = 11,
			UnknownError = 12
		}

		public class ActivationProgressData {
			public CmContainer container;
			/// <summary>
			/// Starts at -1, which matches none of the STATE_ constants; the constants jump from 3
			/// to 5.
			/// </summary>
			public int state = -1;
			public const int STATE_RAC = 0, STATE_RAU = 1, STATE_UPLOAD = 2, STATE_RECEIPT = 3, STATE_CREATE_CONTAINER = 5;
			public ErrorCode errorCode;

			public ActivationProgressData() { }
		}

        /// <summary>
        /// Returns the sum of per-ticket update counts, or a negative code. Once any ticket returns
        /// a negative value, later positive results are no longer added and a later negative result
        /// replaces it. Example: "A,B;A" splits into A, B, A and is deduplicated to A and B; if A
        /// yields 2 and B yields 1 the result is 3, and if B yields -2 the result is -2. Any
        /// exception, including a null tickets string failing in Split, gives -1.
        /// </summary>
        public static int UpdateSubscriptionsLicenses(string tickets, Form parentForm, string lang)
        {

            int success = 0;
            // The table has to exist before SetCurrentLanguage; InitTranslationTable does nothing
            // when it is already built.
            InitTranslationTable();
            if (String.IsNullOrWhiteSpace(lang))
            {
                translationTable.SetCurrentLanguage("ENUS");
            }
            else
            {
                translationTable.SetCurrentLanguage(lang);
            }
            // Run after the language is chosen so the proxy credential prompt appears in that
            // language.
            SetProxyDialogTexts();


            string[] ticketsArray;
            try
            {
                ticketsArray = tickets.Split(new char[] { ' ', ',', ';', '\t' }, StringSplitOptions.RemoveEmptyEntries);
                // An input made only of separators gives no tickets and returns 0 before any
                // network call.
                if (ticketsArray.Length == 0)
                {
                    return 0;
                }
                // Makes proxy prompts raised during the gateway calls below owned by the caller's
                // form.
                CodeMeterWrapper.proxyDialogParentWindow = parentForm;
                foundServers = new List<Server>();
                string[] foundServersIPs;
                string[] foundServersNames;
                // The scan runs synchronously here, unlike the constructor's background scan; a
                // zero or negative count leaves the list empty.
                int found_servers_count = CodeMeterWrapper.GetNonLocalLanServers(out foundServersIPs, out foundServersNames);
                if (found_servers_count > 0)
                {
                    for (int i = 0; i < found_servers_count; ++i)
                    {
                        foundServers.Add(new WizardFrame.Server(foundServersIPs[i], foundServersNames[i]));
                    }
                }
                // Each distinct ticket is processed once, even if it is listed several times.
                HashSet<string> ticketHashSet = new HashSet<string>();
                foreach(string ticket in ticketsArray)
                {
                    if (!ticketHashSet.Contains(ticket))
                    {
                        ticketHashSet.Add(ticket);
                        int res = UpdateSubscriptionsLicenses(ticket);
                        if (res < 0)
                        {
                            success = res;
                        }
                        else if (success >= 0)
                        {
                            success += res;
                        }
                    }

                }
            }
            catch
            {
                success = -1;
            }
            return success;
        }

		/// <summary>
		/// A null key gives a visible marker text, and before the table exists the key comes back
		/// unchanged.
		/// </summary>
		public static string GetTranslation(string tildeText)
        {
			if (tildeText == null)
            {
				return "* Missing tildetext *";
			}
			if (translationTable == null) {
				return tildeText;
			}
            if (calledFromFluidSIM)
            {
                if (tildeText == "~LicenseActivationWizard")
                {
                    tildeText = "~LicensesTransferWizard";
                }
            }
			return translationTable.GetTranslation(tildeText);
		}

		/// <summary>
		/// Any language code other than DE, ES or FR falls back to the US attribute. Requires
		/// translationTable to be set, since its current language is read without a null check.
		/// </summary>
		public static void FindCodemeterRuntimeUrl() {
			string attributeName = "CodemeterRuntimeUrl_US";
			if( translationTable.currentLanguage.langXmlCode == "DE") {
				attributeName = "CodemeterRuntimeUrl_DE";
			}
			else if( translationTable.currentLanguage.langXmlCode == "ES") {
				attributeName = "CodemeterRuntimeUrl_ES";
			}
			else if( translationTable.currentLanguage.langXmlCode == "FR") {
				attributeName = "CodemeterRuntimeUrl_FR";
			}
			// Passes 30 * 1000 as the timeout argument and no ticket; the result goes straight
			// into the static codemeterRuntimeUrl.
			GatewayCall.GetAttributeValueFromAS_Server(attributeName, 30 * 1000, null, out codemeterRuntimeUrl);
		}

		/// <summary>
		/// False when the version can't be read, the service isn't running, or the version is below
		/// the minimum; for example 6.59 fails and 6.60 or 7.0 passes.
		/// </summary>
		public static bool isMinimumCodemeterRuntimeInstalled( string serverIpAddress ) {
			int major;
			int minor;
			int build;
			int revision;
			bool serviceRunning;
			if( !CodeMeterWrapper.GetRunningCodemeterVersion( serverIpAddress, out major, out minor, out build, out revision, out serviceRunning ) || !serviceRunning) {
				return false;
			}
			if( !CodeMeterWrapper.IsVersion1GreaterOrEqualVersion2( major, minor, 0, 0, codemeterRuntime_major_min, codemeterRuntime_minor_min, 0, 0) ) {
				return false;
			}
			return true;
		}

        /// <summary>
        /// Keys match case-insensitively by prefix, then the argument is split on '='; a value that
        /// itself contains '=' gives more than two parts and the argument is ignored. Unknown
        /// arguments are skipped, and a later argument of the same kind overwrites an earlier one.
        /// </summary>
        private static void ParseCommandLine(string[] args)
        {
            if (args==null)
            {
                return;
            }
            int argsCount = args.Length;
            int i = 0;
            while (i<argsCount)
            {
                string arg = args[i++];
                string argLower = arg.ToLower();
                if (argLower=="/qn" || argLower=="/quiet")
                {
                    cl_silent = true;
                }
                else if (argLower.StartsWith("ticket"))
                {
                    // The whole argument is upper-cased, so the key is compared against "TICKET"
                    // and the stored ticket is upper case too, e.g. "ticket=ab-cd" gives "AB-CD".
                    string[] ticketArray = arg.ToUpper().Split('=');
                    if (ticketArray != null && ticketArray.Length == 2 && ticketArray[0].Trim() == "TICKET" && ticketArray[1]!=null)
                    {
                        cl_ticket = ticketArray[1].Trim();
                    }
                }
                else if (argLower.StartsWith("gateways"))
                {
                    string[] gatewayArray = arg.Split('=');
                    if (gatewayArray != null && gatewayArray.Length == 2 && gatewayArray[0].ToLower().Trim() == "gateways")
                    {
                        // Trailing slashes are collapsed to exactly one, e.g. "gw//" becomes
                        // "gw/"; an empty value becomes "/", which still counts as a gateway
                        // override.
                        cl_user_gateways = gatewayArray[1].Trim().TrimEnd(new char[] { '/' }) + "/";
                    }
                }
                else if (argLower.StartsWith("targetip"))
                {
                    string[] targetIpArray = arg.Split('=');
                    if (targetIpArray != null && targetIpArray.Length == 2 && targetIpArray[0].ToLower().Trim() == "targetip" && !String.IsNullOrWhiteSpace(targetIpArray[1]))
                    {
                        cl_targetIp = targetIpArray[1].Trim();
                    }
                }
                else if (argLower.StartsWith("logfile"))
                {
                    // Split from the argument as given, so the log file path keeps its case.
                    string[] logFileArray = arg.Split('=');
                    if (logFileArray != null && logFileArray.Length == 2 && logFileArray[0].ToLower().Trim() == "logfile" && !String.IsNullOrWhiteSpace(logFileArray[1]))
                    {
                        cl_logFile = logFileArray[1].Trim();
                    }
                }
            }
        }

        /// <summary>
        /// Null arguments make ParseCommandLine return at once, so the UI path runs unless static
        /// cl_ fields were already set by an earlier instance.
        /// </summary>
        public WizardFrame(): this(null) { }

        /// <summary>
        /// Builds the table once. Each entry has five ';' fields; the trailing ';' adds an empty
        /// sixth field that is not used.
        /// </summary>
        private static void InitTranslationTable() {
            if (translationTable != null)
            {
                return;
            }
			string[] availableLanguages = new string[] { "Deutsch;German;de;;DE;", "English (US);English (US);en;;ENUS;", "English (GB);English (GB);en;;ENGB;","Español;Spanish;es;;ES;", "Français;French;fr;;FR;", "Italiano;Italian;it;;IT;", "česky;Czech;cs;;CS;", "Polski;Polish;pl;;PL;", "中文 (GB);Chinese (GB);zh;;ZHCN;" };
			List<Language> languages = new List<Language>();
			foreach (string line in availableLanguages) {
				string[] fields = line.Split( new char[] { ';' } );
				Language lang = new Language(fields[0], fields[1], fields[2], fields[3], fields[4]);
				languages.Add(lang);
			}
			translationTable = new TranslationTable(languages.ToArray(), 1);
			// The embedded resource stream is disposed as soon as the translations have been read
			// from it.
			using (Stream xmlStream = Tools.GetEmbeddedFileStream("stripped_lang.xml", "VellaZo")) {
				translationTable.InitTranslations(xmlStream);
			}
		}

		public WizardFrame(string[] args) {
            ParseCommandLine(args);
            InitTranslationTable();
            // On the silent path the form is never initialized and frame is left unset, so the
            // caller gets an empty form object.
            if (cl_silent && cl_ticket!=null) {
                if (!String.IsNullOrWhiteSpace(cl_user_gateways))
                {
                    urlGatewayServer = cl_user_gateways;
                }
                else
                {
                    // Without an override, the gateway URL is looked up by ticket, with the same
                    // 30 * 1000 timeout argument.
                    GatewayCall.GetAttributeValueFromAS_Server("CodemeterGateways", 30 * 1000, cl_ticket, out urlGatewayServer);
                }
                CodeMeterWrapper.ActivateFirstCmActLicense(urlGatewayServer, cl_ticket, cl_targetIp, cl_logFile);
            }
            else
            {
                frame = this;

                InitializeComponent();
                // With a gateway override the title shows that value instead of the wizard title;
                // ChangeLanguage repeats the same choice.
                if (String.IsNullOrWhiteSpace(cl_user_gateways))
                {
                    this.Text = titleText;
                }
                else
                {
                    this.Text = cl_user_gateways;
                }

                try
                {
                    // Exceptions from listing the folder are swallowed, leaving calledFromFluidSIM
                    // as it was.
                    string[] files = Directory.GetFiles(Application.StartupPath, "fluidsim*.exe");
                    if (files != null && files.Length > 0)
                    {
                        calledFromFluidSIM = true; // wenn der Wizard vom FluidSIM aufgerufen wurde, werden in den Dialogen ein paar Worte anders eingesetzt.
                    }
                }
                catch
                {

                }

                findServersWorker = findServersWorkerNonStatic;
                foundServers = new List<Server>();
                // The worker gets the same list object that foundServers refers to, so servers
                // land in foundServers even though e.Result is not read here.
                findServersWorkerNonStatic.RunWorkerAsync(foundServers);
            }
           
        }

        /// <summary>
        /// Setting TopLevel to false is needed before a Form can be added as a child control. Only
        /// the navigation links are set here; showing pages is up to them.
        /// </summary>
        private void addPage(WizardPage page, WizardPage previousPage, WizardPage nextPage)
        {
			page.TopLevel = false;
			Controls.Add(page);
            page.previousPage = previousPage;
            page.nextPage = nextPage;
        }

		/// <summary>
		/// Codes without a branch (Ok, UnknownError) and empty translations both fall back to the
		/// unknown-error message.
		/// </summary>
		public static void showErrorDialog( ErrorCode code ) {
			string title = GetTranslation("~LicenseActivationWizard");
            string msg = null;

			if( code == ErrorCode.CannotDownloadLif) {
				msg = GetTranslation("~CannotDownloadEmptyCodemeterContainer");
			}
			else if( code == ErrorCode.CannotImportLif) {
				msg = GetTranslation("~CannotImportEmptyCodemeterContainer");
			}
			else if( code == ErrorCode.CannotImportLifInVM) {
				msg = GetTranslation("~CannotImportEmptyCodemeterContainerInVM");
			}
			else if( code == ErrorCode.CannotReadRac) {
				msg = GetTranslation("~CannotGetCodemeterContainerRac");
			}
			else if( code == ErrorCode.ActivationOnServerFailed) {
				msg = GetTranslation("~CodemeterActivationOnServerFailed");
			}
			else if( code == ErrorCode.CannotImportRau) {
				msg = GetTranslation("~CodemeterCannotImportUpdate");
			}
			else if( code == ErrorCode.CannotReadReceiptAsRac) {
				msg = GetTranslation("~CannotGetCodemeterContainerReceipt");
			}
			else if( code == ErrorCode.CannotUploadReceiptAsRac) {
				msg = GetTranslation("~CodemeterReceiptUploadFailed");
			}
			else if( code == ErrorCode.NoCompatibleContainerFound) {
				msg = GetTranslation("~NoCompatibleCodemeterContainerFound");
			}
			else if( code == ErrorCode.CannotDownloadRau) {
				msg = GetTranslation("~CodemeterCannotDownloadRau");
			}
			else if( code == ErrorCode.DeActivationOnServerFailed) {
				msg = GetTranslation("~CodemeterDeActivationOnServerFailed");
			}

			if (string.IsNullOrEmpty(msg)) {
				msg = GetTranslation("~MessageAnUnknownErrorHasOccurred");
			}
			MessageBox.Show(msg, title, MessageBoxButtons.OK, MessageBoxIcon.Error);
		}
		


		/// <summary>
		/// Pages are built here rather than in the constructor, so startLang is applied before any
		/// page exists.
		/// </summary>
		private void WizardFrame_Load(object sender, EventArgs e) {
            if (helpDelegate == null) {
                this.HelpButton = false;
            }

            if ( startLang != null)
            {
                translationTable.SetCurrentLanguage(startLang);
            }


            welcomePage = new WelcomePage();
            licensesPage = new LicensesPage();
            numOfLicsToActivatePage = new NumOfLicsPage();
            numOfLicsToActivatePage.helpId = "activation-wizard-act-lic-num";
            numOfLicsToDeActivatePage = new NumOfLicsPage();
            // The deactivation copy reuses NumOfLicsPage with its keys overwritten before
            // FillControlToTildetextHT runs, so the replacement keys are the ones recorded and
            // translated.
            numOfLicsToDeActivatePage.infoLabel.Text = "~NumberOfLicensesToDeactivateInfo";
            numOfLicsToDeActivatePage.licensesToActivateTitleLabel.Text = "~TitleNumberOfLicensesToBeDeactivated";
            numOfLicsToDeActivatePage.helpId = "activation-wizard-deact-lic-num";
            borrowOrDeactivatePage = new BorrowOrDeactivatePage();
            localOrLanPage = new LocalOrLanPage();
            actOrDonglePage = new ActOrDonglePage();
            activationPage = new ActivationPage();
            deActivationPage = new DeActivationPage();
            confirmActivationPage = new ContinueActivationPage();

            // Two branches leave licensesPage: welcome, licenses, activate count, local/LAN,
            // act/dongle, activation; and borrow/deactivate, deactivate count, deactivation.
            // licensesPage gets no next page here, and the activation, deactivation and confirm
            // pages are set as their own next page.
            addPage(welcomePage, null, licensesPage);
            addPage(licensesPage, welcomePage, null);
            addPage(numOfLicsToActivatePage, licensesPage, localOrLanPage);
            addPage(localOrLanPage, numOfLicsToActivatePage, actOrDonglePage);
			addPage(actOrDonglePage, localOrLanPage, activationPage);
			addPage(activationPage, actOrDonglePage, activationPage);

            addPage(borrowOrDeactivatePage, licensesPage, numOfLicsToDeActivatePage);
            addPage(numOfLicsToDeActivatePage, borrowOrDeactivatePage, deActivationPage);
            addPage(deActivationPage, numOfLicsToDeActivatePage, deActivationPage);

            addPage(confirmActivationPage, licensesPage, confirmActivationPage);

            // Must follow all addPage calls so every page's controls are recorded; VisibleChanged,
            // which comes after Load, then translates them.
            FillControlToTildetextHT(this);
            welcomePage.Show();
		}

        /// <summary>
        /// Leaves e.Result null both on error and when no servers are found; only a positive count
        /// sets it to the list. Exceptions are swallowed, and servers already added stay in the
        /// list.
        /// </summary>
        private void findServersWorker_DoWork( object sender, DoWorkEventArgs e) {
            BackgroundWorker worker = sender as BackgroundWorker;
            if( worker == null)
                return;
            List<WizardFrame.Server> list = e.Argument as List<Server>;
            if( list == null)
                return;
            try {
                string[] foundServersIPs;
                string[] foundServersNames;
                int found_servers_count = CodeMeterWrapper.GetNonLocalLanServers(out foundServersIPs, out foundServersNames );
                if( found_servers_count < 0) { // Error occurred
                    e.Result = null; // Error indicator
                }
                else if( found_servers_count >0) {
                    for( int j = 0; j < found_servers_count; j++) {
                        list.Add(new WizardFrame.Server(foundServersIPs[j], foundServersNames[j]));
                    }
                    e.Result = list;
                }
            }
            catch {
            }
        }

		private void WizardFrame_VisibleChanged(object sender, EventArgs e) {
			Form s = sender as Form;
			// Only becoming visible retranslates; hiding the form does nothing.
			if( s != null && s.Visible) {
				ChangeLanguage();
			}
		}

		private void downloadAttributesWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            
        }

		/// <summary>
		/// Every close request asks for confirmation; answering No cancels the close. Yes sets
		/// frame.DialogResult, and any exception from that is swallowed.
		/// </summary>
		private void WizardFrame_FormClosing(object sender, FormClosingEventArgs e) {
			string title = GetTranslation("~LicenseActivationWizard");
            if (MessageBox.Show(GetTranslation("~QuestionExitActivationWizard"), title, MessageBoxButtons.YesNo, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button2) == DialogResult.Yes)
            {
                try {
                    frame.DialogResult = DialogResult.OK;
                }
                catch {
                }
            }
            else
            {
                e.Cancel = true;

            }
        }

		private void WizardFrame_HelpButtonClicked(object sender, CancelEventArgs e) {
			try {
				// Cancelling keeps the form from entering its default help mode; instead, help is
				// forwarded to the first visible WizardPage.
				e.Cancel = true;
				foreach (Control control in Controls) {
					WizardPage page = control as WizardPage;
					if (page != null && page.Visible) {
						page.helpButton_Click(sender, null);
						return;
					}
				}
			}
			catch {

			}
		}

		/// <summary>
		/// Walks the control tree recursively and records only texts that start with '~'; keying by
		/// control means a repeated walk overwrites entries instead of duplicating them.
		/// </summary>
		private void FillControlToTildetextHT(Control c) {
			if (c.Text.StartsWith("~")) {
				controlToTildetextHT[c] = c.Text;
			}
			foreach (Control subC in c.Controls) {
				FillControlToTildetextHT(subC);
			}
		}

		/// <summary>
		/// Pushes translated texts into CodeMeterWrapper's shared proxy dialog settings; has to be
		/// called again after each language change.
		/// </summary>
		private static void SetProxyDialogTexts() {
			CodeMeterWrapper.proxyDialogTexts.DialogTitle = GetTranslation("~ProxyCredentials");
			CodeMeterWrapper.proxyDialogTexts.Message = GetTranslation("~MessagePleaseEnterYourProxyCredentials");
			CodeMeterWrapper.proxyDialogTexts.LabelUserName = GetTranslation("~LabelUserName");
			CodeMeterWrapper.proxyDialogTexts.LabelPassword = GetTranslation("~LabelPassword");
			CodeMeterWrapper.proxyDialogTexts.RememberCredentials = GetTranslation("~RememberCredentials");
			CodeMeterWrapper.proxyDialogTexts.ButtonOK = GetTranslation("~ButtonOK");
			CodeMeterWrapper.proxyDialogTexts.ButtonCancel = GetTranslation("~ButtonCancel");
		}

		/// <summary>
		/// Retranslates from the stored keys, not from current Text, so switching languages
		/// repeatedly works.
		/// </summary>
		public void ChangeLanguage() {
            if (String.IsNullOrWhiteSpace(cl_user_gateways))
            {
                this.Text = titleText;
            }
            else
            {
                this.Text = cl_user_gateways;
            }
            foreach (KeyValuePair<Control, string> kv in controlToTildetextHT) {
				kv.Key.Text = GetTranslation( kv.Value);
			}
			SetProxyDialogTexts();
		}

		/// <summary>
		/// For machine "PC1" this returns "PC1 (" plus the translated local computer text plus ")";
		/// without a machine name only the translated text is returned.
		/// </summary>
		public static string GetLocalComputerString() {
            if (String.IsNullOrWhiteSpace(Environment.MachineName))
            {
                return GetTranslation("~LocalComputer");
            }
            else
            {
                return (Environment.MachineName + " (" + GetTranslation("~LocalComputer") + ")" );
            }
		}

        /// <summary>
        /// Returns -1 when the gateway lookup fails, -2 when ticket info can't be read from either
        /// URL, 0 when there are no replacement licenses, otherwise the count of licenses fully
        /// updated. A failed step sets -3, -4 or -5 and moves to the next license; once negative,
        /// the count is not incremented again.
        /// </summary>
        private static int UpdateSubscriptionsLicenses(string ticket) {
            int localSuccsess = 0;
            if (GatewayCall.GetAttributeValueFromAS_Server("CodemeterGateways", 30 * 1000, ticket, out urlGatewayServer) < 0) {
                return -1;
            }
            CodeMeterWrapper.TicketInfo ticketInfo;
            string errorMessage;
            if (CodeMeterWrapper.GetTicketInfo(WizardFrame.urlGatewayServer, ticket, out ticketInfo, out errorMessage) != 0 || ticketInfo==null) {
                // Retries once with "-prod/" replaced by "-qa/"; the static urlGatewayServer keeps
                // the replaced value for all later calls.
                WizardFrame.urlGatewayServer = WizardFrame.urlGatewayServer.Replace("-prod/", "-qa/");
                if (CodeMeterWrapper.GetTicketInfo(WizardFrame.urlGatewayServer, ticket, out ticketInfo, out errorMessage) != 0 || ticketInfo==null) {
                    return -2;
                }
            }
            if (ticketInfo.replacementLicenses.Count==0)
            {
                return 0;
            }
        
            foreach (CodeMeterWrapper.AggregatedLicenses aggregatedLicense in ticketInfo.replacementLicenses)
            {
                string containerSN = aggregatedLicense.referenceLicense.cmcontainer;
                // Licenses without a container serial, or whose server is not found, are skipped
                // without changing the result.
                if (String.IsNullOrWhiteSpace(containerSN))
                {
                    continue;
                }
                Server container = LicensesPage.FindServerOfLicense(aggregatedLicense);
                if (container != null)
                {                    
                    string target_host = (container != null ? container.ipAddress : null) ?? "";
                    string cmactContext = null;
                    uint firmCode = 0;
                    string cmactId = "";
                    // Tries each container type's firm code until a remote context is obtained,
                    // keeping that index's firmCode and cmactId for activation; if none yields a
                    // context, the license is skipped.
                    for (int containerIdx = 0; containerIdx < aggregatedLicense.numOfcontainerTypes; ++containerIdx)
                    {
                        firmCode = aggregatedLicense.GetFirmCode(containerIdx);
                        cmactId = aggregatedLicense.GetCmActId(containerIdx);

                        cmactContext = CodeMeterWrapper.GetRemoteContext(target_host, containerSN, (uint)firmCode);
                        if (cmactContext != null)
                        {
                            break;
                        }
                    }
                    string cmDNG;

                    // Activation counts only when it returns 0 and also delivers update data in
                    // cmDNG.
                    if (cmactContext != null && (CodeMeterWrapper.DoActivation2(urlGatewayServer, ticket, firmCode, cmactContext, aggregatedLicense.licenseIds, cmactId, containerSN, out cmDNG) == 0) && cmDNG!=null)
                    {
                        // SetRemoteUpdate can replace containerSN through its out parameter, and
                        // that serial is used for the context read and the confirmation below.
                        if (!CodeMeterWrapper.SetRemoteUpdate(target_host, cmDNG, out containerSN))
                        {
                            localSuccsess = -3;
                            continue;
                        }
                        // The context is read again after the update is applied, and this fresh
                        // context is what gets confirmed to the gateway.
                        cmactContext = CodeMeterWrapper.GetRemoteContext(target_host, containerSN, firmCode);
                        if (cmactContext==null)
                        {
                            localSuccsess = -4;
                            continue;
                        }

                        if (CodeMeterWrapper.ConfirmLicenseUpdate(urlGatewayServer, cmactContext, ticket, containerSN) != 0)
                        {
                            localSuccsess = -5;
                            continue;
                        }
                        if (localSuccsess >= 0)
                        {
                            ++localSuccsess;
                        }
                    }
                }
            }

            return localSuccsess;
        }

        protected override void Dispose( bool disposing) {
            // components is disposed only when disposing is true.
            if( disposing && (components != null)) {
                components.Dispose();
            }
            base.Dispose( disposing );
        }
        /// <summary>
        /// Creates the scan worker and hooks the form's four event handlers; the placeholder Text
        /// set here is replaced by the constructor right after this call.
        /// </summary>
        private void InitializeComponent() {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(WizardFrame));
            this.findServersWorkerNonStatic = new BackgroundWorker();
            this.SuspendLayout();
            // 
            // findServersWorkerNonStatic
            // 
            this.findServersWorkerNonStatic.DoWork += new DoWorkEventHandler(this.findServersWorker_DoWork);
            // 
            // WizardFrame
            // 
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.AutoSize = true;
            this.ClientSize = new Size(608, 405);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.HelpButton = true;
            this.Icon = ((Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "WizardFrame";
            this.StartPosition = FormStartPosition.CenterScreen;
            this.Text = "* Wizard Frame *";
            this.HelpButtonClicked += new System.ComponentModel.CancelEventHandler(this.WizardFrame_HelpButtonClicked);
            this.FormClosing += new FormClosingEventHandler(this.WizardFrame_FormClosing);
            this.Load += new System.EventHandler(this.WizardFrame_Load);
            this.VisibleChanged += new System.EventHandler(this.WizardFrame_VisibleChanged);
            this.ResumeLayout(false);

        }
    }
}
