using RLAChat.Properties;
using System.ComponentModel;
using System.Windows.Forms;

namespace RLAChat {

    internal sealed partial class ChatControl {

        #region Component Designer generated code

        private IContainer components = null;
        internal SplitContainer splitContainer1;
        private Button sendButton;
        internal RLACommon.ChatRichTextBox chatEditor;
        private TableLayoutPanel tableLayoutPanel1;
        private FlowLayoutPanel buttonPanel;
        private Button sendFileButton;
        internal RLACommon.ChatRichTextBox chatOutput;
        private ContextMenuStrip contextMenu;
        private ToolStripMenuItem cutContextMenuItem;
        private ToolStripMenuItem copyContextMenuItem;
        private ToolStripMenuItem pasteContextMenuItem;
        private ToolStripSeparator toolStripSeparator1;
        private ToolStripMenuItem selectAllMenuItem;

        private void InitializeComponent() {
            components = new Container();
            splitContainer1 = new SplitContainer();
            chatOutput = new RLACommon.ChatRichTextBox();
            tableLayoutPanel1 = new TableLayoutPanel();
            chatEditor = new RLACommon.ChatRichTextBox();
            buttonPanel = new FlowLayoutPanel();
            sendButton = new Button();
            contextMenu = new ContextMenuStrip(components);
            cutContextMenuItem = new ToolStripMenuItem();
            copyContextMenuItem = new ToolStripMenuItem();
            pasteContextMenuItem = new ToolStripMenuItem();
            toolStripSeparator1 = new ToolStripSeparator();
            selectAllMenuItem = new ToolStripMenuItem();
            sendFileButton = new Button();
            splitContainer1.Panel1.SuspendLayout();
            splitContainer1.Panel2.SuspendLayout();
            splitContainer1.SuspendLayout();
            tableLayoutPanel1.SuspendLayout();
            buttonPanel.SuspendLayout();
            contextMenu.SuspendLayout();
            SuspendLayout();
            // 
            // splitContainer1
            // 
            splitContainer1.BorderStyle = BorderStyle.FixedSingle;
            splitContainer1.Dock = DockStyle.Fill;
            splitContainer1.FixedPanel = FixedPanel.Panel2;
            splitContainer1.Location = new System.Drawing.Point(0, 0);
            splitContainer1.Margin = new Padding(0);
            splitContainer1.Name = "splitContainer1";
            splitContainer1.Orientation = Orientation.Horizontal;
            // 
            // splitContainer1.Panel1
            // 
            splitContainer1.Panel1.Controls.Add(chatOutput);
            splitContainer1.Panel1.Padding = new Padding(0, 0, 0, 3);
            // 
            // splitContainer1.Panel2
            // 
            splitContainer1.Panel2.Controls.Add(tableLayoutPanel1);
            splitContainer1.Size = new System.Drawing.Size(360, 230);
            splitContainer1.SplitterDistance = 102;
            splitContainer1.TabIndex = 999;
            splitContainer1.TabStop = false;
            // 
            // chatOutput
            // 
            chatOutput.BackColor = System.Drawing.SystemColors.Window;
            chatOutput.BorderStyle = BorderStyle.None;
            chatOutput.Dock = DockStyle.Fill;
            chatOutput.HideSelection = false;
            chatOutput.Location = new System.Drawing.Point(0, 0);
            chatOutput.Margin = new Padding(0);
            chatOutput.Name = "chatOutput";
            chatOutput.ReadOnly = true;
            chatOutput.ShortcutsEnabled = false;
            chatOutput.Size = new System.Drawing.Size(358, 97);
            chatOutput.TabIndex = 1;
            chatOutput.TabStop = false;
            chatOutput.Text = "";
            chatOutput.ZoomFactor = 1.4F;
            chatOutput.LinkClicked += new LinkClickedEventHandler(fOnLinkClick);
            chatOutput.SelectionChanged += new System.EventHandler(chatOutput_SelectionChanged);
            chatOutput.MouseDown += new MouseEventHandler(chatOutput_MouseDown);
            chatOutput.MouseUp += new MouseEventHandler(chatOutput_MouseUp);
            // 
            // tableLayoutPanel1
            // 
            tableLayoutPanel1.ColumnCount = 2;
            tableLayoutPanel1.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
            tableLayoutPanel1.ColumnStyles.Add(new ColumnStyle());
            tableLayoutPanel1.Controls.Add(chatEditor, 0, 0);
            tableLayoutPanel1.Controls.Add(buttonPanel, 1, 0);
            tableLayoutPanel1.Dock = DockStyle.Fill;
            tableLayoutPanel1.Location = new System.Drawing.Point(0, 0);
            tableLayoutPanel1.Margin = new Padding(0);
            tableLayoutPanel1.Name = "tableLayoutPanel1";
            tableLayoutPanel1.RowCount = 1;
            tableLayoutPanel1.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
            tableLayoutPanel1.Size = new System.Drawing.Size(358, 122);
            tableLayoutPanel1.TabIndex = 1003;
            // 
            // chatEditor
            // 
            chatEditor.AcceptsTab = true;
            chatEditor.BorderStyle = BorderStyle.None;
            chatEditor.Dock = DockStyle.Fill;
            chatEditor.HideSelection = false;
            chatEditor.Location = new System.Drawing.Point(0, 0);
            chatEditor.Margin = new Padding(0);
            chatEditor.MaxLength = 1000;
            chatEditor.Name = "chatEditor";
            chatEditor.Size = new System.Drawing.Size(264, 122);
            chatEditor.TabIndex = 0;
            chatEditor.Text = "";
            chatEditor.ZoomFactor = 1.4F;
            chatEditor.KeyDown += new KeyEventHandler(chatEditor_KeyDown);
            chatEditor.LinkClicked += new LinkClickedEventHandler(fOnLinkClick);
            chatEditor.SelectionChanged += new System.EventHandler(chatEditor_SelectionChanged);
            chatEditor.MouseUp += new MouseEventHandler(chatEditor_MouseUp);
            // 
            // buttonPanel
            // 
            buttonPanel.AutoSize = true;
            buttonPanel.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            buttonPanel.Controls.Add(sendFileButton);
            buttonPanel.Controls.Add(sendButton);
            buttonPanel.FlowDirection = FlowDirection.TopDown;
            buttonPanel.Location = new System.Drawing.Point(264, 0);
            buttonPanel.Margin = new Padding(0);
            buttonPanel.Name = "buttonPanel";
            buttonPanel.Size = new System.Drawing.Size(94, 60);
            buttonPanel.TabIndex = 1002;
            // 
            // sendButton
            // 
            sendButton.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            sendButton.Location = new System.Drawing.Point(0, 34);
            sendButton.Margin = new Padding(0);
            sendButton.Name = "sendButton";
            sendButton.Size = new System.Drawing.Size(94, 26);
            sendButton.TabIndex = 1000;
            sendButton.Text = "~ButtonSend";
            sendButton.UseVisualStyleBackColor = true;
            sendButton.Click += new System.EventHandler(sendButton_Click);
            // 
            // contextMenu
            // 
            contextMenu.Items.AddRange(new ToolStripItem[] { cutContextMenuItem, copyContextMenuItem, pasteContextMenuItem, toolStripSeparator1, selectAllMenuItem });
            contextMenu.Name = "contextMenuStrip1";
            contextMenu.Size = new System.Drawing.Size(225, 98);
            contextMenu.Opening += new CancelEventHandler(contextMenu_Opening);
            // 
            // cutContextMenuItem
            // 
            cutContextMenuItem.Image = Resources.cutMenuItem;
            cutContextMenuItem.Name = "cutContextMenuItem";
            cutContextMenuItem.ShortcutKeys = Keys.Control | Keys.X;
            cutContextMenuItem.Size = new System.Drawing.Size(224, 22);
            cutContextMenuItem.Text = "~MenuItemCut";
            cutContextMenuItem.Click += new System.EventHandler(cutContextMenuItem_Click);
            // 
            // copyContextMenuItem
            // 
            copyContextMenuItem.Image = Resources.copyMenuItem;
            copyContextMenuItem.Name = "copyContextMenuItem";
            copyContextMenuItem.ShortcutKeys = Keys.Control | Keys.C;
            copyContextMenuItem.Size = new System.Drawing.Size(224, 22);
            copyContextMenuItem.Text = "~MenuItemCopy";
            copyContextMenuItem.Click += new System.EventHandler(copyContextMenuItem_Click);
            // 
            // pasteContextMenuItem
            // 
            pasteContextMenuItem.Image = Resources.pasteMenuItem;
            pasteContextMenuItem.Name = "pasteContextMenuItem";
            pasteContextMenuItem.ShortcutKeys = Keys.Control | Keys.V;
            pasteContextMenuItem.Size = new System.Drawing.Size(224, 22);
            pasteContextMenuItem.Text = "~MenuItemPaste";
            pasteContextMenuItem.Click += new System.EventHandler(pasteContextMenuItem_Click);
            // 
            // toolStripSeparator1
            // 
            toolStripSeparator1.Name = "toolStripSeparator1";
            toolStripSeparator1.Size = new System.Drawing.Size(221, 6);
            // 
            // selectAllMenuItem
            // 
            selectAllMenuItem.Name = "selectAllMenuItem";
            selectAllMenuItem.ShortcutKeys = Keys.Control | Keys.A;
            selectAllMenuItem.Size = new System.Drawing.Size(224, 22);
            selectAllMenuItem.Text = "~MenuItemSelectAll";
            selectAllMenuItem.Click += new System.EventHandler(selectAllMenuItem_Click);
            // 
            // sendFileButton
            // 
            sendFileButton.Anchor = AnchorStyles.Right;
            sendFileButton.AutoSize = true;
            sendFileButton.Image = Resources.attachment;
            sendFileButton.Location = new System.Drawing.Point(35, 0);
            sendFileButton.Margin = new Padding(0, 0, 0, 2);
            sendFileButton.Name = "sendFileButton";
            sendFileButton.Size = new System.Drawing.Size(59, 32);
            sendFileButton.TabIndex = 1001;
            sendFileButton.Text = "...";
            sendFileButton.TextAlign = System.Drawing.ContentAlignment.BottomRight;
            sendFileButton.UseVisualStyleBackColor = true;
            sendFileButton.Click += new System.EventHandler(sendFileButton_Click);
            // 
            // ChatControl
            // 
            AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            AutoScaleMode = AutoScaleMode.Font;
            ContextMenuStrip = contextMenu;
            Controls.Add(splitContainer1);
            Margin = new Padding(0);
            Name = "ChatControl";
            Size = new System.Drawing.Size(360, 230);
            Load += new System.EventHandler(ChatControl_Load);
            splitContainer1.Panel1.ResumeLayout(false);
            splitContainer1.Panel2.ResumeLayout(false);
            splitContainer1.ResumeLayout(false);
            tableLayoutPanel1.ResumeLayout(false);
            tableLayoutPanel1.PerformLayout();
            buttonPanel.ResumeLayout(false);
            buttonPanel.PerformLayout();
            contextMenu.ResumeLayout(false);
            ResumeLayout(false);
        }

        #endregion
    }
}
