namespace RLAChat
{
    partial class ChatWindow
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ChatWindow));
            this.tabControl = new System.Windows.Forms.TabControl();
            this.menuStrip1 = new System.Windows.Forms.MenuStrip();
            this.editToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.cutMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.copyMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.pasteMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator4 = new System.Windows.Forms.ToolStripSeparator();
            this.selectAllMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.menuItemViewToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.zoomInMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.zoomOutMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.defaultZoomMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.helpToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.contentsMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.menuStrip1.SuspendLayout();
            this.SuspendLayout();
            //
            // tabControl
            //
            this.tabControl.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tabControl.Location = new System.Drawing.Point(0, 24);
            this.tabControl.Margin = new System.Windows.Forms.Padding(0);
            this.tabControl.Name = "tabControl";
            this.tabControl.SelectedIndex = 0;
            this.tabControl.Size = new System.Drawing.Size(584, 338);
            this.tabControl.TabIndex = 999;
            this.tabControl.Selected += new System.Windows.Forms.TabControlEventHandler(this.tabControl_Selected);
            //
            // menuStrip1
            //
            this.menuStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.editToolStripMenuItem,
            this.menuItemViewToolStripMenuItem,
            this.helpToolStripMenuItem});
            this.menuStrip1.Location = new System.Drawing.Point(0, 0);
            this.menuStrip1.Name = "menuStrip1";
            this.menuStrip1.Size = new System.Drawing.Size(584, 24);
            this.menuStrip1.TabIndex = 1000;
            this.menuStrip1.Text = "menuStrip1";
            //
            // editToolStripMenuItem
            //
            this.editToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.cutMenuItem,
            this.copyMenuItem,
            this.pasteMenuItem,
            this.toolStripSeparator4,
            this.selectAllMenuItem});
            this.editToolStripMenuItem.Name = "editToolStripMenuItem";
            this.editToolStripMenuItem.Size = new System.Drawing.Size(102, 20);
            this.editToolStripMenuItem.Text = "~MenuItemEdit";
            this.editToolStripMenuItem.DropDownOpening += new System.EventHandler(this.editToolStripMenuItem_DropDownOpening);
            //
            // cutMenuItem
            //
            this.cutMenuItem.Image = global::RLAChat.Properties.Resources.cutMenuItem;
            this.cutMenuItem.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.cutMenuItem.Name = "cutMenuItem";
            this.cutMenuItem.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.X)));
            this.cutMenuItem.Size = new System.Drawing.Size(224, 22);
            this.cutMenuItem.Text = "~MenuItemCut";
            this.cutMenuItem.Click += new System.EventHandler(this.cutToolStripMenuItem_Click);
            //
            // copyMenuItem
            //
            this.copyMenuItem.Image = global::RLAChat.Properties.Resources.copyMenuItem;
            this.copyMenuItem.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.copyMenuItem.Name = "copyMenuItem";
            this.copyMenuItem.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.C)));
            this.copyMenuItem.Size = new System.Drawing.Size(224, 22);
            this.copyMenuItem.Text = "~MenuItemCopy";
            this.copyMenuItem.Click += new System.EventHandler(this.copyToolStripMenuItem_Click);
            //
            // pasteMenuItem
            //
            this.pasteMenuItem.Image = global::RLAChat.Properties.Resources.pasteMenuItem;
            this.pasteMenuItem.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.pasteMenuItem.Name = "pasteMenuItem";
            this.pasteMenuItem.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.V)));
            this.pasteMenuItem.Size = new System.Drawing.Size(224, 22);
            this.pasteMenuItem.Text = "~MenuItemPaste";
            this.pasteMenuItem.Click += new System.EventHandler(this.pasteToolStripMenuItem_Click);
            //
            // toolStripSeparator4
            //
            this.toolStripSeparator4.Name = "toolStripSeparator4";
            this.toolStripSeparator4.Size = new System.Drawing.Size(221, 6);
            //
            // selectAllMenuItem
            //
            this.selectAllMenuItem.Name = "selectAllMenuItem";
            this.selectAllMenuItem.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.A)));
            this.selectAllMenuItem.Size = new System.Drawing.Size(224, 22);
            this.selectAllMenuItem.Text = "~MenuItemSelectAll";
            this.selectAllMenuItem.Click += new System.EventHandler(this.selectAllToolStripMenuItem_Click);
            //
            // menuItemViewToolStripMenuItem
            //
            this.menuItemViewToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.zoomInMenuItem,
            this.zoomOutMenuItem,
            this.defaultZoomMenuItem});
            this.menuItemViewToolStripMenuItem.Name = "menuItemViewToolStripMenuItem";
            this.menuItemViewToolStripMenuItem.Size = new System.Drawing.Size(107, 20);
            this.menuItemViewToolStripMenuItem.Text = "~MenuItemView";
            //
            // zoomInMenuItem
            //
            this.zoomInMenuItem.Image = global::RLAChat.Properties.Resources.ZoomIn_16x16;
            this.zoomInMenuItem.Name = "zoomInMenuItem";
            this.zoomInMenuItem.ShortcutKeyDisplayString = "Ctrl++";
            this.zoomInMenuItem.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.Add)));
            this.zoomInMenuItem.Size = new System.Drawing.Size(268, 22);
            this.zoomInMenuItem.Text = "~MenuItemTextZoomIn";
            this.zoomInMenuItem.Click += new System.EventHandler(this.menuItemTextZoomInToolStripMenuItem_Click);
            //
            // zoomOutMenuItem
            //
            this.zoomOutMenuItem.Image = global::RLAChat.Properties.Resources.ZoomOut_16x16;
            this.zoomOutMenuItem.Name = "zoomOutMenuItem";
            this.zoomOutMenuItem.ShortcutKeyDisplayString = "Ctrl+-";
            this.zoomOutMenuItem.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.Subtract)));
            this.zoomOutMenuItem.Size = new System.Drawing.Size(268, 22);
            this.zoomOutMenuItem.Text = "~MenuItemTextZoomOut";
            this.zoomOutMenuItem.Click += new System.EventHandler(this.menuItemTextZoomOutToolStripMenuItem_Click);
            //
            // defaultZoomMenuItem
            //
            this.defaultZoomMenuItem.Name = "defaultZoomMenuItem";
            this.defaultZoomMenuItem.ShortcutKeys = ((System.Windows.Forms.Keys)(((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.Space)
                        | System.Windows.Forms.Keys.ShiftKey)));
            this.defaultZoomMenuItem.Size = new System.Drawing.Size(268, 22);
            this.defaultZoomMenuItem.Text = "~MenuItemTextDefaultZoom";
            this.defaultZoomMenuItem.Click += new System.EventHandler(this.menuItemTextDefaultZoomToolStripMenuItem_Click);
            //
            // helpToolStripMenuItem
            //
            this.helpToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.contentsMenuItem});
            this.helpToolStripMenuItem.Name = "helpToolStripMenuItem";
            this.helpToolStripMenuItem.Size = new System.Drawing.Size(107, 20);
            this.helpToolStripMenuItem.Text = "~MenuItemHelp";
            //
            // contentsMenuItem
            //
            this.contentsMenuItem.Name = "contentsMenuItem";
            this.contentsMenuItem.ShortcutKeys = System.Windows.Forms.Keys.F1;
            this.contentsMenuItem.Size = new System.Drawing.Size(229, 22);
            this.contentsMenuItem.Text = "~MenuItemHelpContents";
            this.contentsMenuItem.Click += new System.EventHandler(this.contentsToolStripMenuItem_Click);
            //
            // ChatWindow
            //
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(584, 362);
            this.Controls.Add(this.tabControl);
            this.Controls.Add(this.menuStrip1);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MainMenuStrip = this.menuStrip1;
            this.MinimumSize = new System.Drawing.Size(400, 300);
            this.Name = "ChatWindow";
            this.Text = "~FluidSIM_Chat";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.ChatWindow_FormClosing);
            this.menuStrip1.ResumeLayout(false);
            this.menuStrip1.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.TabControl tabControl;
        private System.Windows.Forms.MenuStrip menuStrip1;
        private System.Windows.Forms.ToolStripMenuItem editToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem cutMenuItem;
        private System.Windows.Forms.ToolStripMenuItem copyMenuItem;
        private System.Windows.Forms.ToolStripMenuItem pasteMenuItem;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator4;
        private System.Windows.Forms.ToolStripMenuItem selectAllMenuItem;
        private System.Windows.Forms.ToolStripMenuItem helpToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem contentsMenuItem;
        private System.Windows.Forms.ToolStripMenuItem menuItemViewToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem zoomInMenuItem;
        private System.Windows.Forms.ToolStripMenuItem zoomOutMenuItem;
        private System.Windows.Forms.ToolStripMenuItem defaultZoomMenuItem;
    }
}
