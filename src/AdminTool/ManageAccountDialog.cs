/*
 * Collects a user name, a password typed twice and a ticket number, checks them as they are typed,
 * and runs a caller-supplied action on a BackgroundWorker when the action button is pressed. The
 * action receives the dialog itself: it reads the input through the getters and reports back
 * through the setters, which marshal to the UI thread with Invoke. While the action runs, the
 * inputs are locked and the message label shows a spinner. When it finishes, the dialog closes
 * with OK on success, or unlocks the inputs and may offer the server response. All input checks
 * share one validation label laid over the message label.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Linq;

namespace AdminTool
{
    public class ManageAccountDialog : Form
    {
        #region Public Properties

        /// <summary>
        /// Switches the message label between the spinner image and the last text stored through
        /// Message. The text is cleared while the spinner shows. This setter has no try/catch, so
        /// an exception from Invoke reaches the caller.
        /// </summary>
        public bool ShowActivityAnimation
        {
            set
            {
                Invoke(new MethodInvoker(() =>
                {
                    if (value)
                    {
                        labelMessage.Text = null;
                        labelMessage.Image = _progressSpinImage;
                    }
                    else
                    {
                        labelMessage.Image = null;
                        labelMessage.Text = _message;
                    }
                }));
            }
        }

        /// <summary>
        /// Also records the text in _message so that turning the animation off later restores it.
        /// Any exception thrown by Invoke is swallowed, and in that case nothing is updated.
        /// </summary>
        public string Message
        {
            set
            {
                try
                {
                    Invoke(new MethodInvoker(() =>
                    {
                        labelMessage.Image = null;
                        labelMessage.Text = value;
                        _message = value;
                    }));
                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// Shows the text in the shared validation label, highlights the user name box and selects
        /// it. The highlight stays until DoInputValidation next runs for this box.
        /// </summary>
        public string UserNameErrorMessage
        {
            set
            {
                try
                {
                    Invoke(new MethodInvoker(() =>
                    {
                        _validationLabel.Text = value;
                        _validationLabel.Visible = true;
                        textBoxUserName.BackColor = Color.LightYellow;
                        textBoxUserName.Select();
                    }));
                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// Same pattern as UserNameErrorMessage, applied to the first password box only; the second
        /// box is not highlighted.
        /// </summary>
        public string PasswordErrorMessage
        {
            set
            {
                try
                {
                    Invoke(new MethodInvoker(() =>
                    {
                        _validationLabel.Text = value;
                        _validationLabel.Visible = true;
                        textBoxPassword.BackColor = Color.LightYellow;
                        textBoxPassword.Select();
                    }));
                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// Same pattern as UserNameErrorMessage, applied to the ticket box.
        /// </summary>
        public string TicketNumberErrorMessage
        {
            set
            {
                try
                {
                    Invoke(new MethodInvoker(() =>
                    {
                        _validationLabel.Text = value;
                        _validationLabel.Visible = true;
                        textBoxTicketNumber.BackColor = Color.LightYellow;
                        textBoxTicketNumber.Select();
                    }));
                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// Set by the action. After a failed run, the completion handler checks it: HTML content
        /// opens the viewer, and other non-empty content shows the details button.
        /// </summary>
        public RLACommon.ServerResponse ServerResponse { get; set; } = null;

        public string UserName
        {
            get
            {
                return textBoxUserName.Text;
            }
        }

        public string Password
        {
            get
            {
                return textBoxPassword.Text;
            }
        }

        public string TicketNumber
        {
            get
            {
                return textBoxTicketNumber.Text;
            }
        }
        #endregion Public Properties

        /// <summary>
        /// Spinner image taken from the designer's labelMessage.Image in the constructor, before
        /// that image is cleared from the label.
        /// </summary>
        private readonly Image _progressSpinImage;
        /// <summary>
        /// Last message text, restored when the animation is switched off.
        /// </summary>
        private string _message;
        /// <summary>
        /// Runs on the worker thread; its return value decides whether the dialog closes with OK.
        /// </summary>
        private readonly Func<ManageAccountDialog, bool> _performAction;
        private bool _successful = false;
        /// <summary>
        /// Set by FormClosing. A run that completes after the dialog closed then skips the success
        /// and failure handling and only sets DialogResult to Cancel.
        /// </summary>
        private bool _dialogClosed = false;
        /// <summary>
        /// Each flag starts false, so the action button stays disabled until every box has been
        /// edited into a valid state.
        /// </summary>
        private bool _validUserName = false;
        private bool _validPassword = false;
        private bool _validPassword2 = false;
        private bool _validTicketNumber = false;
        /// <summary>
        /// Created here, but styled and attached as a child of labelMessage only in the Load
        /// handler.
        /// </summary>
        private readonly Label _validationLabel = new Label();

        private IContainer components = null;
        private Button buttonCancel;
        private Button buttonPerformAction;
        private Label labelMessage;
        private Button buttonShowDetails;
        private Label labelTicketNumber;
        private BackgroundWorker backgroundWorkerForLogin;
        private TextBox textBoxUserName;
        private TextBox textBoxPassword;
        private TextBox textBoxPassword2;
        private Label labelPassword;
        private Label labelUserName;
        private Label labelVerifyPassword;
        private TextBox textBoxTicketNumber;

        /// <summary>
        /// Order matters here. labelMessage.Text must be assigned before _message copies it, and
        /// the spinner must be captured from labelMessage.Image before that image is cleared. The
        /// colons appended to the four field labels are stripped again by DoInputValidation when it
        /// names a field in its error text.
        /// </summary>
        public ManageAccountDialog(Func<ManageAccountDialog, bool> actionToPerform, string actionButtonText, string message, string appTitle)
        {
            InitializeComponent();
            RLACommon.ASLang.Translate(this);
            Text = appTitle;
            buttonPerformAction.Text = actionButtonText;
            labelMessage.Text = message;
            _message = labelMessage.Text;
            _progressSpinImage = labelMessage.Image;
            labelMessage.Image = null;
            _performAction = actionToPerform;

            // Adjust some labels
            labelUserName.Text += ":";
            labelPassword.Text += ":";
            labelVerifyPassword.Text += ":";
            labelTicketNumber.Text += ":";

            // Only the first password box gets a mask button; its toggle is also applied to the
            // second box.
            AddPasswordMaskButton(textBoxPassword);

            SetupBackgroundWorker();
        }

        /// <summary>
        /// The worker writes only _successful. RunWorkerCompleted is raised on the UI thread,
        /// because RunWorkerAsync is called from the button's click handler; it reads the flag and
        /// updates the controls.
        /// </summary>
        private void SetupBackgroundWorker()
        {
            backgroundWorkerForLogin.DoWork += new DoWorkEventHandler((sender, e) =>
            {
                // If the action throws, _successful keeps the false set by the click handler, and
                // the exception arrives in RunWorkerCompleted as e.Error.
                _successful = _performAction(this);
            });

            backgroundWorkerForLogin.RunWorkerCompleted += new RunWorkerCompletedEventHandler((sender, e) =>
            {
                if (!_dialogClosed)
                {
                    if (_successful)
                    {
                        DialogResult = DialogResult.OK;
                        Close();
                    }
                    else
                    {
                        // Only the image is cleared; the text stays whatever the action last set
                        // through Message, or becomes the error if the action threw.
                        labelMessage.Image = null;
                        if (e.Error != null)
                        {
                            labelMessage.Text = e.Error.Message;
                        }

                        textBoxUserName.Enabled = true;
                        textBoxPassword.Enabled = true;
                        textBoxPassword2.Enabled = true;
                        textBoxTicketNumber.Enabled = true;
                        buttonPerformAction.Enabled = true;

                        // An HTML response opens the viewer at once, passing null EventArgs, which
                        // the click handler never reads. Any other non-empty content only reveals
                        // the button so the user can open the viewer.
                        if (ServerResponse != null)
                        {
                            if (ServerResponse.IsHtmlResponse())
                            {
                                buttonShowDetails_Click(this, null);
                                return;
                            }
                            else if (!string.IsNullOrEmpty(ServerResponse.Content))
                            {
                                buttonShowDetails.Visible = true;
                            }
                        }
                    }
                }
                else
                {
                    // The dialog is already closing, so only the result is set.
                    DialogResult = DialogResult.Cancel;
                }
            });
        }

        /// <summary>
        /// The validation label is styled and attached before the TextChanged handlers are
        /// subscribed, because every check shows or hides it.
        /// </summary>
        private void ManageAccountDialog_Load(object sender, EventArgs e)
        {
            CreateValidationLabel();

            textBoxUserName.TextChanged += OnTextChanged;
            textBoxPassword.TextChanged += OnTextChanged;
            textBoxPassword2.TextChanged += OnTextChanged;
            textBoxTicketNumber.TextChanged += OnTextChanged;

            ActiveControl = textBoxUserName;
        }

        /// <summary>
        /// Handles all four boxes and strips whitespace first, so the length checks see the cleaned
        /// text. Exceptions are swallowed; if one occurs before the last step, the button keeps its
        /// previous enabled state.
        /// </summary>
        private void OnTextChanged(object sender, EventArgs e)
        {
            try
            {
                if (sender == textBoxUserName)
                {
                    RemoveWhitespace(textBoxUserName);
                    // Each box is validated when its own text changes, and the second password
                    // again when the first one changes. The button enables only when all four
                    // flags are true. Minimums: user name 6, password 8, ticket 1.
                    _validUserName = DoInputValidation(textBoxUserName, labelUserName, 6);
                }
                else if (sender == textBoxPassword)
                {
                    RemoveWhitespace(textBoxPassword);
                    // The user-name comparison runs only when the length check passes, because &&
                    // short-circuits. The second box is re-checked here, so editing the first
                    // password after the second updates the match. An empty second box stays
                    // invalid without showing the mismatch text.
                    _validPassword = DoInputValidation(textBoxPassword, labelPassword, 8) && VerifyPasswordCriteria();
                    _validPassword2 = _validPassword && textBoxPassword2.TextLength > 0 && CheckThatPasswordsMatch();
                }
                else if (sender == textBoxPassword2)
                {
                    RemoveWhitespace(textBoxPassword2);
                    // Checks equality only. The first password's own validity still counts through
                    // _validPassword in the button condition.
                    _validPassword2 = CheckThatPasswordsMatch();
                }
                else if (sender == textBoxTicketNumber)
                {
                    RemoveWhitespace(textBoxTicketNumber);
                    _validTicketNumber = DoInputValidation(textBoxTicketNumber, labelTicketNumber, 1);
                }

                buttonPerformAction.Enabled = _validUserName && _validPassword && _validPassword2 && _validTicketNumber;
            }
            catch (Exception)
            {

            }
        }

        /// <summary>
        /// Locks every input for the whole run, so the text the action reads cannot change; the
        /// completion handler unlocks them on failure. _successful is reset so a previous run's
        /// success cannot carry into this one.
        /// </summary>
        private void buttonPerformAction_Click(object sender, EventArgs e)
        {
            try
            {
                ShowActivityAnimation = true;
                textBoxUserName.Enabled = false;
                textBoxPassword.Enabled = false;
                textBoxPassword2.Enabled = false;
                textBoxTicketNumber.Enabled = false;
                buttonPerformAction.Enabled = false;
                _successful = false;
                buttonShowDetails.Visible = false;
                backgroundWorkerForLogin.RunWorkerAsync();
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// The designer also makes this button the form's CancelButton, with DialogResult.Cancel
        /// set.
        /// </summary>
        private void buttonCancel_Click(object sender, EventArgs e)
        {
            DialogResult = DialogResult.Cancel;
            Close();
        }

        /// <summary>
        /// Invoke runs the delegate synchronously when called from the UI thread. The viewer
        /// receives the visible validation error if there is one, otherwise the main message, such
        /// as the error text after a failed run.
        /// </summary>
        private void buttonShowDetails_Click(object sender, EventArgs e)
        {
            try
            {
                if (ServerResponse == null)
                {
                    return;
                }

                Invoke(new MethodInvoker(() =>
                {
                    var text = _validationLabel.Visible ? _validationLabel.Text : labelMessage.Text;
                    using (var dlg = new RLACommon.ServerResponseViewer(ServerResponse, Text, text))
                    {
                        dlg.ShowDialog(this);
                    }
                }));
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Every close sets the flag: Cancel, Escape, the title bar and the success path.
        /// </summary>
        private void ManageAccountDialog_FormClosing(object sender, FormClosingEventArgs e)
        {
            _dialogClosed = true;
        }

        /// <summary>
        /// Cancelling the event stops the form from entering its click-for-help mode and opens the
        /// help page directly instead.
        /// </summary>
        private void ManageAccountDialog_HelpButtonClicked(object sender, CancelEventArgs e)
        {
            e.Cancel = true;
            ShowHelp();
        }

        private void ManageAccountDialog_HelpRequested(object sender, HelpEventArgs hlpevent)
        {
            ShowHelp();
        }

        /// <summary>
        /// KeyPreview is on, so the form sees these keys before the focused control. Keys.Enter and
        /// Keys.Return are the same value. PerformClick has no effect while the action button is
        /// disabled, and Escape closes without setting DialogResult here.
        /// </summary>
        private void ManageAccountDialog_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Escape)
            {
                Close();
            }
            else if (e.KeyCode == Keys.Enter || e.KeyCode == Keys.Return)
            {
                buttonPerformAction.PerformClick();
            }
        }

        /// <summary>
        /// Copies labelMessage's colours, alignment and spacing and fills it as a child. When
        /// visible, it covers the message with dark red error text; hiding it shows the message
        /// again.
        /// </summary>
        private void CreateValidationLabel()
        {
            _validationLabel.BackColor = labelMessage.BackColor;
            _validationLabel.TextAlign = labelMessage.TextAlign;
            _validationLabel.ForeColor = Color.DarkRed;
            _validationLabel.AutoSize = false;
            _validationLabel.Margin = labelMessage.Margin;
            _validationLabel.Padding = labelMessage.Padding;
            _validationLabel.Visible = false;
            _validationLabel.Dock = DockStyle.Fill;

            labelMessage.Controls.Add(_validationLabel);
        }

        /// <summary>
        /// TextBox and ComboBox both have SelectionStart and SelectionLength but Control does not,
        /// so these are read and written by reflection on the runtime type. Whitespace and control
        /// characters are removed, for example a pasted tab or newline. The saved selection is
        /// written back unchanged, not shifted for the removed characters: typing a space after
        /// "abc" (caret 4) leaves "abc" and requests start 4. Other control types and empty text
        /// are returned untouched.
        /// </summary>
        private void RemoveWhitespace(Control textOrComboBox)
        {
            if (!(textOrComboBox is TextBox || textOrComboBox is ComboBox) || string.IsNullOrEmpty(textOrComboBox.Text))
            {
                return;
            }

            Type type = Type.GetType(textOrComboBox.GetType().AssemblyQualifiedName, false, false);
            var selectionStart = (int)type.GetProperty("SelectionStart").GetValue(textOrComboBox, null);
            var selectionLength = (int)type.GetProperty("SelectionLength").GetValue(textOrComboBox, null);

            var sb = new System.Text.StringBuilder(textOrComboBox.Text.Length);
            var txt = textOrComboBox.Text;
            for (var i = 0; i < txt.Length; i++)
            {
                var c = txt[i];
                if (!char.IsWhiteSpace(c) && !char.IsControl(c))
                {
                    sb.Append(c);
                }
            }

            textOrComboBox.Text = sb.ToString();
            type.GetProperty("SelectionStart").SetValue(textOrComboBox, selectionStart, null);
            type.GetProperty("SelectionLength").SetValue(textOrComboBox, selectionLength, null);
        }

        /// <summary>
        /// A null box or a minLen of 0 counts as valid without touching the UI. Otherwise the
        /// trimmed length is compared: with minLen 6, "abcde" fails, and the message names the
        /// field by the label text minus its last character, so "User name:" becomes "User name".
        /// Passing clears the shared validation label, which can also hide an error another box
        /// raised earlier.
        /// </summary>
        private bool DoInputValidation(Control inputBox, Label inputLabel, int minLen)
        {
            if (inputBox == null || minLen == 0)
            {
                return true;
            }

            if (inputBox.Text.Trim().Length < minLen)
            {
                inputBox.BackColor = Color.LightYellow;

                _validationLabel.Visible = true;
                _validationLabel.Text = string.Format(RLACommon.ASLang.Translate("~The_0_should_consist_of_at_least_1_characters_"), inputLabel.Text.Substring(0, inputLabel.Text.Length - 1), minLen);
                return false;
            }

            inputBox.BackColor = SystemColors.Window;

            _validationLabel.Text = "";
            _validationLabel.Visible = false;
            labelMessage.BringToFront();

            return true;
        }

        /// <summary>
        /// Blank text fails without a message. The comparison with the user name is ordinal and
        /// case-sensitive, so "Admin123" and "admin123" count as different.
        /// </summary>
        private bool VerifyPasswordCriteria()
        {
            if (string.IsNullOrWhiteSpace(textBoxPassword.Text))
            {
                return false;
            }
            else if (string.CompareOrdinal(textBoxPassword.Text, textBoxUserName.Text) == 0)
            {
                textBoxPassword.BackColor = Color.LightYellow;

                _validationLabel.Visible = true;
                _validationLabel.Text = RLACommon.ASLang.Translate("~UsernameAndPasswordMustDiffer");
                return false;
            }

            textBoxPassword.BackColor = SystemColors.Window;

            _validationLabel.Text = "";
            _validationLabel.Visible = false;
            labelMessage.BringToFront();

            return true;
        }

        /// <summary>
        /// Ordinal, case-sensitive comparison of both boxes, so two empty boxes match. Only the
        /// second box is highlighted on a mismatch.
        /// </summary>
        private bool CheckThatPasswordsMatch()
        {
            if (string.CompareOrdinal(textBoxPassword.Text, textBoxPassword2.Text) == 0)
            {
                textBoxPassword2.BackColor = SystemColors.Window;

                _validationLabel.Text = "";
                _validationLabel.Visible = false;
                labelMessage.BringToFront();

                return true;
            }

            textBoxPassword2.BackColor = Color.LightYellow;

            _validationLabel.Visible = true;
            _validationLabel.Text = RLACommon.ASLang.Translate("~PasswordsMustMatch");

            return false;
        }

        /// <summary>
        /// Any exception from opening the help page is swallowed.
        /// </summary>
        private void ShowHelp()
        {
            try
            {
                RLACommon.ASHtmlHelp.OpenHelp(this, "create-account", true);
            }
            catch (Exception)
            {
            }
        }

        #region Masking of password input usining a button

        /// <summary>
        /// Places a 20-pixel button docked to the right inside the text box. It then sends the
        /// message with wParam 2 and the button width in the high 16 bits of lParam: 20 &lt;&lt; 16
        /// = 1310720. Each toggle flips UseSystemPasswordChar and resends the same message.
        /// </summary>
        private void AddPasswordMaskButton(TextBox textBox)
        {
            var showPasswordButton = new Button()
            {
                Name = textBox.Name + "MaskButton",
                Width = 20,
                Cursor = Cursors.Default,
                FlatStyle = FlatStyle.Flat,
                Image = Properties.Resources.password_mask.ToBitmap(),
                Dock = DockStyle.Right,
                CausesValidation = false
            };
            textBox.Controls.Add(showPasswordButton);
            SendMessage(textBox.Handle, 0xd3, (IntPtr)2, (IntPtr)(showPasswordButton.Width << 16));
            showPasswordButton.MouseUp += new MouseEventHandler((Object sender, MouseEventArgs e) =>
            {
                // Counts only a left-button release over the button while focus is outside the
                // text box; the Click handler below covers the case where focus is inside. The new
                // state is copied to the second box, so both password boxes mask or reveal
                // together.
                if (!showPasswordButton.Parent.ContainsFocus && e.Button == MouseButtons.Left && showPasswordButton.ClientRectangle.Contains(e.Location))
                {
                    textBox.UseSystemPasswordChar = !textBox.UseSystemPasswordChar;
                    SendMessage(textBox.Handle, 0xd3, (IntPtr)2, (IntPtr)(showPasswordButton.Width << 16));

                    if (textBox == textBoxPassword)
                    {
                        textBoxPassword2.UseSystemPasswordChar = textBox.UseSystemPasswordChar;
                    }
                }
            });
            showPasswordButton.Click += new EventHandler((a, b) =>
            {
                if (showPasswordButton.Parent.ContainsFocus)
                {
                    textBox.UseSystemPasswordChar = !textBox.UseSystemPasswordChar;
                    SendMessage(textBox.Handle, 0xd3, (IntPtr)2, (IntPtr)(showPasswordButton.Width << 16));

                    if (textBox == textBoxPassword)
                    {
                        textBoxPassword2.UseSystemPasswordChar = textBox.UseSystemPasswordChar;
                    }
                }
            });
        }
        #endregion Masking of password input usining a button

        #region Display popup

        /// <summary>
        /// Can be called from the action on the worker thread. Invoke blocks that thread until the
        /// box is dismissed, so the action continues only afterwards. Exceptions are swallowed.
        /// </summary>
        public void ShowSuccessMessage(string title, string text)
        {
            try
            {
                Invoke(new MethodInvoker(() =>
                {
                    MessageBox.Show(this, text, title, MessageBoxButtons.OK, MessageBoxIcon.Information);
                }));
            }
            catch (Exception)
            {
            }
        }
        #endregion Display popup

        #region Import needed external functions

        [DllImport("user32.dll", EntryPoint = "SendMessage")]
        internal static extern IntPtr SendMessage(IntPtr hWnd, int msg, IntPtr wp, IntPtr lp);   // Send Windows Message to a control
        #endregion Import needed external functions

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Designer layout. The action button starts disabled and is the AcceptButton, and
        /// buttonCancel is the CancelButton. Input lengths are capped at 30, 80, 80 and 40
        /// characters, and the ticket box converts input to upper case. The field labels have no
        /// colon here; the constructor adds it.
        /// </summary>
        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(ManageAccountDialog));
            this.buttonCancel = new Button();
            this.buttonPerformAction = new Button();
            this.labelMessage = new Label();
            this.buttonShowDetails = new Button();
            this.labelTicketNumber = new Label();
            this.backgroundWorkerForLogin = new BackgroundWorker();
            this.textBoxUserName = new TextBox();
            this.textBoxPassword = new TextBox();
            this.textBoxPassword2 = new TextBox();
            this.labelPassword = new Label();
            this.labelUserName = new Label();
            this.labelVerifyPassword = new Label();
            this.textBoxTicketNumber = new TextBox();
            this.SuspendLayout();
            // 
            // buttonCancel
            // 
            this.buttonCancel.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this.buttonCancel.DialogResult = DialogResult.Cancel;
            this.buttonCancel.Location = new Point(320, 184);
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.Size = new Size(75, 23);
            this.buttonCancel.TabIndex = 8;
            this.buttonCancel.Text = "~ButtonCancel";
            this.buttonCancel.UseVisualStyleBackColor = true;
            this.buttonCancel.Click += new EventHandler(this.buttonCancel_Click);
            // 
            // buttonPerformAction
            // 
            this.buttonPerformAction.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this.buttonPerformAction.Enabled = false;
            this.buttonPerformAction.Location = new Point(164, 184);
            this.buttonPerformAction.Name = "buttonPerformAction";
            this.buttonPerformAction.Size = new Size(150, 23);
            this.buttonPerformAction.TabIndex = 7;
            this.buttonPerformAction.Text = "~CreateNewAccount";
            this.buttonPerformAction.UseVisualStyleBackColor = true;
            this.buttonPerformAction.Click += new EventHandler(this.buttonPerformAction_Click);
            // 
            // labelMessage
            // 
            this.labelMessage.BackColor = SystemColors.Window;
            this.labelMessage.Dock = DockStyle.Top;
            this.labelMessage.Image = (Image)resources.GetObject("labelMessage.Image");
            this.labelMessage.Location = new Point(0, 0);
            this.labelMessage.Name = "labelMessage";
            this.labelMessage.Padding = new Padding(5, 3, 5, 3);
            this.labelMessage.Size = new Size(410, 56);
            this.labelMessage.TabIndex = 9;
            this.labelMessage.Text = "~CreateNewAccountInfo";
            this.labelMessage.TextAlign = ContentAlignment.MiddleLeft;
            // 
            // buttonShowDetails
            // 
            this.buttonShowDetails.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
            this.buttonShowDetails.Location = new Point(12, 184);
            this.buttonShowDetails.Name = "buttonShowDetails";
            this.buttonShowDetails.Size = new Size(75, 23);
            this.buttonShowDetails.TabIndex = 10;
            this.buttonShowDetails.Text = "~ButtonShowDetails";
            this.buttonShowDetails.UseVisualStyleBackColor = true;
            this.buttonShowDetails.Visible = false;
            this.buttonShowDetails.Click += new EventHandler(this.buttonShowDetails_Click);
            // 
            // labelTicketNumber
            // 
            this.labelTicketNumber.AutoSize = true;
            this.labelTicketNumber.Location = new Point(22, 149);
            this.labelTicketNumber.Name = "labelTicketNumber";
            this.labelTicketNumber.Size = new Size(81, 13);
            this.labelTicketNumber.TabIndex = 11;
            this.labelTicketNumber.Text = "~TicketNumber";
            // 
            // textBoxUserName
            // 
            this.textBoxUserName.Location = new Point(145, 68);
            this.textBoxUserName.MaxLength = 30;
            this.textBoxUserName.Name = "textBoxUserName";
            this.textBoxUserName.Size = new Size(183, 20);
            this.textBoxUserName.TabIndex = 13;
            // 
            // textBoxPassword
            // 
            this.textBoxPassword.Location = new Point(145, 94);
            this.textBoxPassword.MaxLength = 80;
            this.textBoxPassword.Name = "textBoxPassword";
            this.textBoxPassword.Size = new Size(183, 20);
            this.textBoxPassword.TabIndex = 14;
            this.textBoxPassword.UseSystemPasswordChar = true;
            // 
            // textBoxPassword2
            // 
            this.textBoxPassword2.Location = new Point(145, 120);
            this.textBoxPassword2.MaxLength = 80;
            this.textBoxPassword2.Name = "textBoxPassword2";
            this.textBoxPassword2.Size = new Size(183, 20);
            this.textBoxPassword2.TabIndex = 15;
            this.textBoxPassword2.UseSystemPasswordChar = true;
            // 
            // labelPassword
            // 
            this.labelPassword.AutoSize = true;
            this.labelPassword.Location = new Point(22, 97);
            this.labelPassword.Name = "labelPassword";
            this.labelPassword.Size = new Size(60, 13);
            this.labelPassword.TabIndex = 16;
            this.labelPassword.Text = "~Password";
            // 
            // labelUserName
            // 
            this.labelUserName.AutoSize = true;
            this.labelUserName.Location = new Point(22, 71);
            this.labelUserName.Name = "labelUserName";
            this.labelUserName.Size = new Size(64, 13);
            this.labelUserName.TabIndex = 17;
            this.labelUserName.Text = "~UserName";
            // 
            // labelVerifyPassword
            // 
            this.labelVerifyPassword.AutoSize = true;
            this.labelVerifyPassword.Location = new Point(22, 123);
            this.labelVerifyPassword.Name = "labelVerifyPassword";
            this.labelVerifyPassword.Size = new Size(117, 13);
            this.labelVerifyPassword.TabIndex = 18;
            this.labelVerifyPassword.Text = "~Verify_new_password";
            // 
            // textBoxTicketNumber
            // 
            this.textBoxTicketNumber.CharacterCasing = CharacterCasing.Upper;
            this.textBoxTicketNumber.Location = new Point(145, 146);
            this.textBoxTicketNumber.MaxLength = 40;
            this.textBoxTicketNumber.Name = "textBoxTicketNumber";
            this.textBoxTicketNumber.Size = new Size(249, 20);
            this.textBoxTicketNumber.TabIndex = 19;
            // 
            // ManageAccountDialog
            // 
            this.AcceptButton = this.buttonPerformAction;
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.CancelButton = this.buttonCancel;
            this.ClientSize = new Size(410, 219);
            this.Controls.Add(this.textBoxTicketNumber);
            this.Controls.Add(this.labelVerifyPassword);
            this.Controls.Add(this.labelUserName);
            this.Controls.Add(this.labelPassword);
            this.Controls.Add(this.textBoxPassword2);
            this.Controls.Add(this.textBoxPassword);
            this.Controls.Add(this.textBoxUserName);
            this.Controls.Add(this.labelTicketNumber);
            this.Controls.Add(this.buttonShowDetails);
            this.Controls.Add(this.labelMessage);
            this.Controls.Add(this.buttonCancel);
            this.Controls.Add(this.buttonPerformAction);
            this.HelpButton = true;
            this.Icon = (Icon)resources.GetObject("$this.Icon");
            this.KeyPreview = true;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.MinimumSize = new Size(350, 185);
            this.Name = "ManageAccountDialog";
            this.ShowInTaskbar = false;
            this.SizeGripStyle = SizeGripStyle.Hide;
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = "~CreateNewAccount";
            this.HelpButtonClicked += new CancelEventHandler(this.ManageAccountDialog_HelpButtonClicked);
            this.FormClosing += new FormClosingEventHandler(this.ManageAccountDialog_FormClosing);
            this.Load += new EventHandler(this.ManageAccountDialog_Load);
            this.HelpRequested += new HelpEventHandler(this.ManageAccountDialog_HelpRequested);
            this.KeyDown += new KeyEventHandler(this.ManageAccountDialog_KeyDown);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
