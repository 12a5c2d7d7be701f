/*
 * Lets the administrator set the chat display name, the application language and the chat options
 * of the given chat window. The form is translated on construction, filled from the registry
 * settings on load, and writes them back only when OK is clicked. Choosing a language in the
 * drop-down retranslates the dialog as a preview but restores the global language at once, so
 * Cancel leaves it unchanged. OK applies the selected language for real, stores it, applies the
 * chat control's settings and saves.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using RLACommon;
using RLAChat;

namespace AdminTool
{
    internal class ConfigDialog
        : Form
    {
        /// <summary>
        /// Source of the name shown on load, and target of the name and language written on OK.
        /// </summary>
        private RegistrySettings fRegSettings;

        public ConfigDialog(RegistrySettings regSettings, ChatWindow chatWindow)
        {
            // Controls are built before Translate is given the form, so their texts are in place
            // to translate.
            InitializeComponent();
            ASLang.Translate(this);
            this.fRegSettings = regSettings;
            this.chatConfigControl.MainChatWindow = chatWindow;
        }

        #region Cleanup
        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose( bool disposing )
        {
            if( disposing )
            {
                if( components != null )
                    components.Dispose();
            }
            base.Dispose( disposing );
        }
        #endregion

        #region Windows Event Handlers
        private void ConfigDialog_Load(object sender, EventArgs e)
        {
            this.adminNameTextBox.Text = this.fRegSettings.AdminName;
            // OK stays disabled while the stored name is empty or only white space; the
            // TextChanged handler keeps this rule afterwards.
            this.okButton.Enabled = (this.adminNameTextBox.Text.Trim().Length > 0);

            this.langComboBox.Items.Clear();
            ASLang.LanguageItem enItem = new ASLang.LanguageItem("~P_LANGUAGE_ISO_ENUS");
            ASLang.LanguageItem deItem = new ASLang.LanguageItem("~P_LANGUAGE_ISO_DE");
            ASLang.LanguageItem esItem = new ASLang.LanguageItem("~P_LANGUAGE_ISO_ES");
            ASLang.LanguageItem frItem = new ASLang.LanguageItem("~P_LANGUAGE_ISO_FR");

            this.langComboBox.Items.Add(enItem);
            this.langComboBox.Items.Add(deItem);
            this.langComboBox.Items.Add(esItem);
            this.langComboBox.Items.Add(frItem);

            // Any stored language other than DE, ES or FR, including ENUS, selects the English
            // item.
            if (ASLang.TargetLanguage == "DE")
            {
                this.langComboBox.SelectedItem = deItem;
            }
            else if (ASLang.TargetLanguage == "ES")
            {
                this.langComboBox.SelectedItem = esItem;
            }
            else if (ASLang.TargetLanguage == "FR")
            {
                this.langComboBox.SelectedItem = frItem;
            }
            else
            {
                this.langComboBox.SelectedItem = enItem;
            }
        }

        private void okButton_Click(object sender, EventArgs e)
        {
            // Must run before the next line, which stores the language this call has just made
            // global.
            this.fChangeLanguage();
            this.fRegSettings.Language = ASLang.TargetLanguage;

            // Stored trimmed: "  Admin " is saved as "Admin".
            this.fRegSettings.AdminName = this.adminNameTextBox.Text.Trim();
            this.chatConfigControl.ApplySettings();
            this.fRegSettings.Save();
            // Setting DialogResult closes the modal dialog and reports OK to the caller.
            this.DialogResult = DialogResult.OK;
        }

        private void adminNameTextBox_TextChanged(object sender, EventArgs e)
        {
            this.okButton.Enabled = (this.adminNameTextBox.Text.Trim().Length > 0);
        }

        private void fChangeLanguage()
        {
            // Maps the selected item's key to a language code, sets both the help and UI language,
            // then retranslates the form; any item not matching DE, ES or FR falls back to ENUS.
            if (((ASLang.LanguageItem)this.langComboBox.SelectedItem).ISO_lang == "~P_LANGUAGE_ISO_DE")
            {
                string lang = "DE";
                ASHtmlHelp.HelpLanguage = lang;
                ASLang.TargetLanguage = lang;
            }
            else if (((ASLang.LanguageItem)this.langComboBox.SelectedItem).ISO_lang == "~P_LANGUAGE_ISO_ES")
            {
                string lang = "ES";
                ASHtmlHelp.HelpLanguage = lang;
                ASLang.TargetLanguage = lang;
            }
            else if (((ASLang.LanguageItem)this.langComboBox.SelectedItem).ISO_lang == "~P_LANGUAGE_ISO_FR")
            {
                string lang = "FR";
                ASHtmlHelp.HelpLanguage = lang;
                ASLang.TargetLanguage = lang;
            }
            else
            {
                string lang = "ENUS";
                ASHtmlHelp.HelpLanguage = lang;
                ASLang.TargetLanguage = lang;
            }
            ASLang.Translate(this);
        }

        private void langComboBox_SelectionChangeCommitted(object sender, EventArgs e)
        {
            // Previews the choice by retranslating the dialog, then puts the global languages back
            // so nothing changes until OK; the form keeps the previewed texts.
            string oldLang = ASLang.TargetLanguage;
            this.fChangeLanguage();
            ASHtmlHelp.HelpLanguage = oldLang;
            ASLang.TargetLanguage = oldLang;
        }

        private void ConfigDialog_HelpRequested(object sender, HelpEventArgs hlpevent)
        {
            ASHtmlHelp.OpenHelp(this, "preferences", true);
        }

        private void ConfigDialog_HelpButtonClicked(object sender, CancelEventArgs e)
        {
            // Cancelling stops the help button's default context-help mode, so only the
            // preferences topic opens.
            e.Cancel = true;
            ASHtmlHelp.OpenHelp(this, "preferences", true);
        }
        #endregion

        #region Windows Forms Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ConfigDialog));
            this.okButton = new System.Windows.Forms.Button();
            this.cancelButton = new System.Windows.Forms.Button();
            this.label1 = new System.Windows.Forms.Label();
            this.adminNameTextBox = new System.Windows.Forms.TextBox();
            this.label2 = new System.Windows.Forms.Label();
            this.langComboBox = new System.Windows.Forms.ComboBox();
            this.chatConfigControl = new RLAChat.ChatConfigControl();
            this.SuspendLayout();
            // 
            // okButton
            // 
            this.okButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.okButton.Location = new System.Drawing.Point(150, 212);
            this.okButton.Margin = new System.Windows.Forms.Padding(8, 3, 3, 5);
            this.okButton.Name = "okButton";
            this.okButton.Size = new System.Drawing.Size(75, 23);
            this.okButton.TabIndex = 6;
            this.okButton.Text = "~ButtonOK";
            this.okButton.UseVisualStyleBackColor = true;
            this.okButton.Click += new System.EventHandler(this.okButton_Click);
            // 
            // cancelButton
            // 
            this.cancelButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.cancelButton.Location = new System.Drawing.Point(231, 212);
            this.cancelButton.Margin = new System.Windows.Forms.Padding(3, 3, 3, 5);
            this.cancelButton.Name = "cancelButton";
            this.cancelButton.Size = new System.Drawing.Size(75, 23);
            this.cancelButton.TabIndex = 7;
            this.cancelButton.Text = "~ButtonCancel";
            this.cancelButton.UseVisualStyleBackColor = true;
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(12, 61);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(174, 13);
            this.label1.TabIndex = 0;
            this.label1.Text = "~DisplayNameInChatConversations";
            // 
            // adminNameTextBox
            // 
            this.adminNameTextBox.Location = new System.Drawing.Point(15, 77);
            this.adminNameTextBox.MaxLength = 40;
            this.adminNameTextBox.Name = "adminNameTextBox";
            this.adminNameTextBox.Size = new System.Drawing.Size(165, 20);
            this.adminNameTextBox.TabIndex = 1;
            this.adminNameTextBox.TextChanged += new System.EventHandler(this.adminNameTextBox_TextChanged);
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(12, 9);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(116, 13);
            this.label2.TabIndex = 2;
            this.label2.Text = "~Application_language";
            // 
            // langComboBox
            // 
            this.langComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.langComboBox.FormattingEnabled = true;
            this.langComboBox.Location = new System.Drawing.Point(15, 25);
            this.langComboBox.Name = "langComboBox";
            this.langComboBox.Size = new System.Drawing.Size(162, 21);
            this.langComboBox.TabIndex = 3;
            this.langComboBox.SelectionChangeCommitted += new System.EventHandler(this.langComboBox_SelectionChangeCommitted);
            // 
            // chatConfigControl
            // 
            this.chatConfigControl.AutoSize = true;
            this.chatConfigControl.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.chatConfigControl.Location = new System.Drawing.Point(12, 107);
            this.chatConfigControl.MainChatWindow = null;
            this.chatConfigControl.Name = "chatConfigControl";
            this.chatConfigControl.Size = new System.Drawing.Size(295, 94);
            this.chatConfigControl.TabIndex = 4;
            // 
            // ConfigDialog
            // 
            this.AcceptButton = this.okButton;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            // Mono shrinks a GrowAndShrink form below its bottom-right anchored buttons; there it keeps the designed size.
            this.AutoSize = Type.GetType("Mono.Runtime") == null;
            this.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.CancelButton = this.cancelButton;
            this.ClientSize = new System.Drawing.Size(318, 249);
            this.Controls.Add(this.chatConfigControl);
            this.Controls.Add(this.langComboBox);
            this.Controls.Add(this.adminNameTextBox);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.okButton);
            this.Controls.Add(this.cancelButton);
            this.HelpButton = true;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "ConfigDialog";
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "~PreferencesDialogTitle";
            this.HelpButtonClicked += new System.ComponentModel.CancelEventHandler(this.ConfigDialog_HelpButtonClicked);
            this.Load += new System.EventHandler(this.ConfigDialog_Load);
            this.HelpRequested += new System.Windows.Forms.HelpEventHandler(this.ConfigDialog_HelpRequested);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
        #endregion

        #region Windows Form Designer generated fields

        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        private Button cancelButton;
        private Button okButton;
        private Label label1;
        private TextBox adminNameTextBox;
        private Label label2;
        private ComboBox langComboBox;
        private ChatConfigControl chatConfigControl;
        #endregion
    }
}
