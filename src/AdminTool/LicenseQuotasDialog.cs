/*
 * Modal dialog for a minimum license quota and an optional maximum. The constructor clamps the
 * starting values and sets the spin-box limits while _initializing holds back the maximum's change
 * handler. After that, the two handlers keep MinUpDown.Maximum equal to the maximum quota, or to
 * fMaximum when there is none. A maximum of 0, or an initialMax of -1, means there is no maximum
 * and ticks NoMaxCheckBox.
 */
using System;
using System.Windows.Forms;
using System.ComponentModel;
using RLACommon;

namespace AdminTool
{
    public sealed class LicenseQuotasDialog : Form
    {
        private IContainer components;
        public NumericUpDown MinUpDown;
        public NumericUpDown MaxUpDown;
        /// <summary>
        /// Upper bound for both spin boxes, taken from the constructor and given back to the
        /// minimum as its ceiling whenever no maximum is set.
        /// </summary>
        private decimal fMaximum;
        private Button cancelButton;
        private Button okButton;
        private Label label1;
        private Label label2;
        public CheckBox NoMaxCheckBox;
        /// <summary>
        /// Stays true until the constructor finishes. It blocks only MaxUpDown_ValueChanged, so
        /// ticking NoMaxCheckBox in the constructor still runs that box's handler.
        /// </summary>
        private bool _initializing = true;

        public LicenseQuotasDialog(decimal initialMin, decimal initialMax, decimal maximum, decimal minimum,
            bool singleQuota)
        {
            InitializeComponent();
            ASLang.Translate(this);

            // The clamping below is needed because NumericUpDown throws when Value is set outside
            // Minimum and Maximum. For example, with maximum 50, an initialMin of 70 becomes 50
            // and an initialMax of -5 becomes -1.
            fMaximum = MinUpDown.Maximum = MaxUpDown.Maximum = maximum;
            if (initialMin < 0)
            {
                initialMin = 0;
            }
            else if (initialMin > maximum)
            {
                initialMin = maximum;
            }
            if (initialMax < -1)
            {
                initialMax = -1;
            }
            else if (initialMax > maximum)
            {
                initialMax = maximum;
            }
            MinUpDown.Value = initialMin;
            if (initialMax > -1)
            {
                MaxUpDown.Value = initialMax;
                // As in MaxUpDown_ValueChanged, a maximum above 0 is the minimum's ceiling.
                MinUpDown.Maximum = initialMax > 0 ? initialMax : maximum;
            }
            else
            {
                // This raises NoMaxCheckBox_CheckedChanged, which disables MaxUpDown and sets the
                // minimum's ceiling back to fMaximum.
                NoMaxCheckBox.Checked = true;
            }
            MinUpDown.Minimum = MaxUpDown.Minimum = minimum;
            if (singleQuota)
            {
                label2.Visible = false;
                MaxUpDown.Visible = false;
                NoMaxCheckBox.Visible = false;
            }

            _initializing = false;
        }

        private void LicenseQuotasDialog_HelpButtonClicked(object sender, CancelEventArgs e)
        {
            // Cancelling keeps the form from entering its question-mark help mode and opens the
            // help topic straight away instead.
            e.Cancel = true;
            ASHtmlHelp.OpenHelp(this, "set-license-quotas", true);
        }

        private void LicenseQuotasDialog_HelpRequested(object sender, HelpEventArgs hlpevent)
        {
            ASHtmlHelp.OpenHelp(this, "set-license-quotas", true);
        }


        private void MaxUpDown_ValueChanged(object sender, EventArgs e)
        {
            if (_initializing)
            {
                return;
            }
            // A maximum of 0 counts as no maximum: ticking the box disables MaxUpDown and sets
            // fMaximum back as the minimum's ceiling.
            if (MaxUpDown.Value > 0)
            {
                MinUpDown.Maximum = MaxUpDown.Value;
            }
            else
            {
                NoMaxCheckBox.Checked = true;
            }
        }

        private void NoMaxCheckBox_CheckedChanged(object sender, EventArgs e)
        {
            MaxUpDown.Enabled = !NoMaxCheckBox.Checked;
            // A maximum below the minimum is first raised to it, so unchecking keeps the minimum.
            if (!NoMaxCheckBox.Checked && MaxUpDown.Value < MinUpDown.Value)
            {
                MaxUpDown.Value = MinUpDown.Value;
            }
            // Example: with minimum 5, maximum 0 and the box unticked, the maximum is raised to 5,
            // so the minimum's ceiling becomes 5.
            MinUpDown.Maximum = NoMaxCheckBox.Checked ? fMaximum : MaxUpDown.Value;
        }

        #region Windows Form Designer generated code

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Wires MaxUpDown_ValueChanged and NoMaxCheckBox_CheckedChanged, and gives the OK and
        /// Cancel buttons their DialogResult, so Enter and Esc close the dialog.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(LicenseQuotasDialog));
            this.cancelButton = new System.Windows.Forms.Button();
            this.okButton = new System.Windows.Forms.Button();
            this.label1 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.MinUpDown = new System.Windows.Forms.NumericUpDown();
            this.MaxUpDown = new System.Windows.Forms.NumericUpDown();
            this.NoMaxCheckBox = new System.Windows.Forms.CheckBox();
            ((System.ComponentModel.ISupportInitialize)(this.MinUpDown)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.MaxUpDown)).BeginInit();
            this.SuspendLayout();
            // 
            // cancelButton
            // 
            this.cancelButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.cancelButton.Location = new System.Drawing.Point(173, 101);
            this.cancelButton.Name = "cancelButton";
            this.cancelButton.Size = new System.Drawing.Size(75, 23);
            this.cancelButton.TabIndex = 5;
            this.cancelButton.Text = "~ButtonCancel";
            this.cancelButton.UseVisualStyleBackColor = true;
            // 
            // okButton
            // 
            this.okButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.okButton.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.okButton.Location = new System.Drawing.Point(92, 101);
            this.okButton.Name = "okButton";
            this.okButton.Size = new System.Drawing.Size(75, 23);
            this.okButton.TabIndex = 4;
            this.okButton.Text = "~ButtonOK";
            this.okButton.UseVisualStyleBackColor = true;
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(12, 14);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(88, 13);
            this.label1.TabIndex = 0;
            this.label1.Text = "~Minimum_quota";
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(12, 40);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(91, 13);
            this.label2.TabIndex = 2;
            this.label2.Text = "~Maximum_quota";
            // 
            // MinUpDown
            // 
            this.MinUpDown.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.MinUpDown.Location = new System.Drawing.Point(189, 12);
            this.MinUpDown.Maximum = new decimal(new int[] {
            99999,
            0,
            0,
            0});
            this.MinUpDown.Name = "MinUpDown";
            this.MinUpDown.Size = new System.Drawing.Size(59, 20);
            this.MinUpDown.TabIndex = 1;
            // 
            // MaxUpDown
            // 
            this.MaxUpDown.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.MaxUpDown.Location = new System.Drawing.Point(189, 38);
            this.MaxUpDown.Maximum = new decimal(new int[] {
            99999,
            0,
            0,
            0});
            this.MaxUpDown.Name = "MaxUpDown";
            this.MaxUpDown.Size = new System.Drawing.Size(59, 20);
            this.MaxUpDown.TabIndex = 3;
            this.MaxUpDown.ValueChanged += new System.EventHandler(this.MaxUpDown_ValueChanged);
            // 
            // NoMaxCheckBox
            // 
            this.NoMaxCheckBox.AutoSize = true;
            this.NoMaxCheckBox.Location = new System.Drawing.Point(15, 58);
            this.NoMaxCheckBox.Name = "NoMaxCheckBox";
            this.NoMaxCheckBox.Size = new System.Drawing.Size(129, 17);
            this.NoMaxCheckBox.TabIndex = 6;
            this.NoMaxCheckBox.Text = "~No_maximum_quota";
            this.NoMaxCheckBox.UseVisualStyleBackColor = true;
            this.NoMaxCheckBox.CheckedChanged += new System.EventHandler(this.NoMaxCheckBox_CheckedChanged);
            // 
            // LicenseQuotasDialog
            // 
            this.AcceptButton = this.okButton;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            // Mono shrinks a GrowAndShrink form below its bottom-right anchored buttons; there it keeps the designed size.
            this.AutoSize = Type.GetType("Mono.Runtime") == null;
            this.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.CancelButton = this.cancelButton;
            this.ClientSize = new System.Drawing.Size(260, 136);
            this.Controls.Add(this.NoMaxCheckBox);
            this.Controls.Add(this.MaxUpDown);
            this.Controls.Add(this.MinUpDown);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.okButton);
            this.Controls.Add(this.cancelButton);
            this.HelpButton = true;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "LicenseQuotasDialog";
            this.ShowInTaskbar = false;
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "~LicenseQuotasDialogTitle";
            this.HelpButtonClicked += new System.ComponentModel.CancelEventHandler(this.LicenseQuotasDialog_HelpButtonClicked);
            this.HelpRequested += new System.Windows.Forms.HelpEventHandler(this.LicenseQuotasDialog_HelpRequested);
            ((System.ComponentModel.ISupportInitialize)(this.MinUpDown)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.MaxUpDown)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion
    }
}
