/*
 * Hosts a chat control owned elsewhere in its own window, with Edit, View and Help menus. Edit
 * items act on the control's editor and output boxes, and zoom items call into the chat window.
 * Both arguments must be non-null, and the form hands the chat control back on disposal instead of
 * destroying it.
 */
using System.Windows.Forms;
using RLACommon;
using System.ComponentModel;
using System;
namespace RLAChat
{
  internal sealed class SplitChatWindow : Form
  {
    private ChatWindow fChatWindow;
    private ChatControl fChatControl;
    private IContainer components;
    private MenuStrip menuStrip1;
    private ToolStripMenuItem editToolStripMenuItem;
    private ToolStripMenuItem cutMenuItem;
    private ToolStripMenuItem copyMenuItem;
    private ToolStripMenuItem pasteMenuItem;
    private ToolStripSeparator toolStripSeparator4;
    private ToolStripMenuItem selectAllMenuItem;
    private ToolStripMenuItem helpToolStripMenuItem;
    private ToolStripMenuItem contentsMenuItem;
    private ToolStripMenuItem menuItemViewToolStripMenuItem;
    private ToolStripMenuItem zoomInMenuItem;
    private ToolStripMenuItem zoomOutMenuItem;
    private ToolStripMenuItem defaultZoomMenuItem;
    public SplitChatWindow(ChatWindow chatWindow, ChatControl chatControl)
    {
      if (chatWindow == null)
      {
        throw new ArgumentNullException("chatWindow");
      }
      if (chatControl == null)
      {
        throw new ArgumentNullException("chatControl");
      }
      // The chat control is added before InitializeComponent, so it sits in Controls ahead of the
      // menu strip.
      Controls.Add(chatControl);
      this.InitializeComponent();
      ASLang.Translate(this);
      this.fChatWindow = chatWindow;
      this.fChatControl = chatControl;
      // This must follow the field assignments, because UpdateZoomMenuItems reads fChatWindow and
      // would fail on null.
      this.UpdateZoomMenuItems();
    }
    public void EnsureVisible()
    {
      if (!base.Visible)
      {
        base.Show();
      }
      if (base.WindowState == FormWindowState.Minimized)
      {
        base.WindowState = FormWindowState.Normal;
      }
      base.BringToFront();
      // BringToFront only orders windows within the application, so the native call asks the
      // system to activate this window as well.
      NativeMethods.SetForegroundWindow(base.Handle);
    }
    public void UpdateZoomMenuItems()
    {
      // For example, with ZoomLevel equal to MaxZoomLevel, Zoom In is disabled while Zoom Out
      // stays enabled as long as the level is above MinZoomLevel.
      this.zoomInMenuItem.Enabled = (this.fChatWindow.ZoomLevel < this.fChatWindow.MaxZoomLevel);
      this.zoomOutMenuItem.Enabled = (this.fChatWindow.ZoomLevel > this.fChatWindow.MinZoomLevel);
    }
    protected override void Dispose(bool disposing)
    {
      if (disposing)
      {
        if (this.components != null)
        {
          this.components.Dispose();
        }
        // Base Dispose disposes every child control. Removing the shared chat control first keeps
        // it alive for its owner.
        base.Controls.Remove(this.fChatControl);
      }
      base.Dispose(disposing);
    }
    private void contentsToolStripMenuItem_Click(object sender, EventArgs e)
    {
      ChatWindow.OpenHelp(this);
    }
    private void cutToolStripMenuItem_Click(object sender, EventArgs e)
    {
      this.fChatControl.Cut();
    }
    private void copyToolStripMenuItem_Click(object sender, EventArgs e)
    {
      this.fChatControl.Copy();
    }
    private void pasteToolStripMenuItem_Click(object sender, EventArgs e)
    {
      this.fChatControl.Paste();
    }
    private void selectAllToolStripMenuItem_Click(object sender, EventArgs e)
    {
      this.fChatControl.SelectAll();
    }
    private void menuItemTextZoomInToolStripMenuItem_Click(object sender, EventArgs e)
    {
      this.fChatWindow.ZoomIn();
    }
    private void menuItemTextZoomOutToolStripMenuItem_Click(object sender, EventArgs e)
    {
      this.fChatWindow.ZoomOut();
    }
    private void menuItemTextDefaultZoomToolStripMenuItem_Click(object sender, EventArgs e)
    {
      this.fChatWindow.ZoomDefault();
    }
    private void editToolStripMenuItem_DropDownOpening(object sender, EventArgs e)
    {
      // Menu state is recomputed every time the Edit menu opens, so it matches the current
      // selections and clipboard.
      ChatRichTextBox chatOutput = this.fChatControl.chatOutput;
      ChatRichTextBox chatEditor = this.fChatControl.chatEditor;
      // Cut depends only on the editor's selection, while Copy is allowed from either box.
      this.cutMenuItem.Enabled = (chatEditor.SelectionLength > 0);
      this.copyMenuItem.Enabled = ((chatOutput.SelectionLength > 0) || (chatEditor.SelectionLength > 0));
      // If GetDataObject returns null, the comparison with true yields false and Paste is
      // disabled.
      this.pasteMenuItem.Enabled = Clipboard.GetDataObject()?.GetDataPresent(DataFormats.Text) == true;
    }
    /// <summary>
    /// Creates the three menus and their items and wires each Click event to the handlers above;
    /// the Edit menu's DropDownOpening event triggers the enable checks.
    /// </summary>
    private void InitializeComponent()
    {
      ComponentResourceManager resources = new ComponentResourceManager(typeof(SplitChatWindow));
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
      base.SuspendLayout();
      this.menuStrip1.Items.AddRange(new ToolStripItem[]
      {
        this.editToolStripMenuItem,
        this.menuItemViewToolStripMenuItem,
        this.helpToolStripMenuItem
      });
      this.menuStrip1.Location = new System.Drawing.Point(0, 0);
      this.menuStrip1.Name = "menuStrip1";
      this.menuStrip1.Size = new System.Drawing.Size(424, 24);
      this.menuStrip1.TabIndex = 1001;
      this.menuStrip1.Text = "menuStrip1";
      this.editToolStripMenuItem.DropDownItems.AddRange(new ToolStripItem[]
      {
        this.cutMenuItem,
        this.copyMenuItem,
        this.pasteMenuItem,
        this.toolStripSeparator4,
        this.selectAllMenuItem
      });
      this.editToolStripMenuItem.Name = "editToolStripMenuItem";
      this.editToolStripMenuItem.Size = new System.Drawing.Size(102, 20);
      this.editToolStripMenuItem.Text = "~MenuItemEdit";
      this.editToolStripMenuItem.DropDownOpening += new System.EventHandler(this.editToolStripMenuItem_DropDownOpening);
      this.cutMenuItem.Image = Properties.Resources.cutMenuItem;
      this.cutMenuItem.ImageTransparentColor = System.Drawing.Color.Magenta;
      this.cutMenuItem.Name = "cutMenuItem";
      this.cutMenuItem.ShortcutKeys = Keys.Control | Keys.X;
      this.cutMenuItem.Size = new System.Drawing.Size(224, 22);
      this.cutMenuItem.Text = "~MenuItemCut";
      this.cutMenuItem.Click += new System.EventHandler(this.cutToolStripMenuItem_Click);
      this.copyMenuItem.Image = Properties.Resources.copyMenuItem;
      this.copyMenuItem.ImageTransparentColor = System.Drawing.Color.Magenta;
      this.copyMenuItem.Name = "copyMenuItem";
      this.copyMenuItem.ShortcutKeys = Keys.Control | Keys.C;
      this.copyMenuItem.Size = new System.Drawing.Size(224, 22);
      this.copyMenuItem.Text = "~MenuItemCopy";
      this.copyMenuItem.Click += new System.EventHandler(this.copyToolStripMenuItem_Click);
      this.pasteMenuItem.Image = Properties.Resources.pasteMenuItem;
      this.pasteMenuItem.ImageTransparentColor = System.Drawing.Color.Magenta;
      this.pasteMenuItem.Name = "pasteMenuItem";
      this.pasteMenuItem.ShortcutKeys = Keys.Control | Keys.V;
      this.pasteMenuItem.Size = new System.Drawing.Size(224, 22);
      this.pasteMenuItem.Text = "~MenuItemPaste";
      this.pasteMenuItem.Click += new System.EventHandler(this.pasteToolStripMenuItem_Click);
      this.toolStripSeparator4.Name = "toolStripSeparator4";
      this.toolStripSeparator4.Size = new System.Drawing.Size(221, 6);
      this.selectAllMenuItem.Name = "selectAllMenuItem";
      this.selectAllMenuItem.ShortcutKeys = Keys.Control | Keys.A;
      this.selectAllMenuItem.Size = new System.Drawing.Size(224, 22);
      this.selectAllMenuItem.Text = "~MenuItemSelectAll";
      this.selectAllMenuItem.Click += new System.EventHandler(this.selectAllToolStripMenuItem_Click);
      this.menuItemViewToolStripMenuItem.DropDownItems.AddRange(new ToolStripItem[]
      {
        this.zoomInMenuItem,
        this.zoomOutMenuItem,
        this.defaultZoomMenuItem
      });
      this.menuItemViewToolStripMenuItem.Name = "menuItemViewToolStripMenuItem";
      this.menuItemViewToolStripMenuItem.Size = new System.Drawing.Size(107, 20);
      this.menuItemViewToolStripMenuItem.Text = "~MenuItemView";
      this.zoomInMenuItem.Image = Properties.Resources.ZoomIn_16x16;
      this.zoomInMenuItem.Name = "zoomInMenuItem";
      this.zoomInMenuItem.ShortcutKeyDisplayString = "Ctrl++";
      this.zoomInMenuItem.ShortcutKeys = (Keys.Add | Keys.Control);
      this.zoomInMenuItem.Size = new System.Drawing.Size(268, 22);
      this.zoomInMenuItem.Text = "~MenuItemTextZoomIn";
      this.zoomInMenuItem.Click += new System.EventHandler(this.menuItemTextZoomInToolStripMenuItem_Click);
      this.zoomOutMenuItem.Image = Properties.Resources.ZoomOut_16x16;
      this.zoomOutMenuItem.Name = "zoomOutMenuItem";
      this.zoomOutMenuItem.ShortcutKeyDisplayString = "Ctrl+-";
      this.zoomOutMenuItem.ShortcutKeys = (Keys.Subtract | Keys.Control);
      this.zoomOutMenuItem.Size = new System.Drawing.Size(268, 22);
      this.zoomOutMenuItem.Text = "~MenuItemTextZoomOut";
      this.zoomOutMenuItem.Click += new System.EventHandler(this.menuItemTextZoomOutToolStripMenuItem_Click);
      this.defaultZoomMenuItem.Name = "defaultZoomMenuItem";
      this.defaultZoomMenuItem.ShortcutKeys = (Keys.Control | Keys.Space | Keys.ShiftKey);
      this.defaultZoomMenuItem.Size = new System.Drawing.Size(268, 22);
      this.defaultZoomMenuItem.Text = "~MenuItemTextDefaultZoom";
      this.defaultZoomMenuItem.Click += new System.EventHandler(this.menuItemTextDefaultZoomToolStripMenuItem_Click);
      this.helpToolStripMenuItem.DropDownItems.AddRange(new ToolStripItem[]
      {
        this.contentsMenuItem
      });
      this.helpToolStripMenuItem.Name = "helpToolStripMenuItem";
      this.helpToolStripMenuItem.Size = new System.Drawing.Size(107, 20);
      this.helpToolStripMenuItem.Text = "~MenuItemHelp";
      this.contentsMenuItem.Name = "contentsMenuItem";
      this.contentsMenuItem.ShortcutKeys = Keys.F1;
      this.contentsMenuItem.Size = new System.Drawing.Size(229, 22);
      this.contentsMenuItem.Text = "~MenuItemHelpContents";
      this.contentsMenuItem.Click += new System.EventHandler(this.contentsToolStripMenuItem_Click);
      base.AutoScaleDimensions = new System.Drawing.SizeF(6f, 13f);
      base.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.BackColor = System.Drawing.SystemColors.Window;
      base.ClientSize = new System.Drawing.Size(424, 353);
      base.Controls.Add(this.menuStrip1);
      base.Icon = (System.Drawing.Icon)resources.GetObject("$this.Icon");
      base.MinimumSize = new System.Drawing.Size(306, 184);
      base.Name = "SplitChatWindow";
      this.Text = "SplitChatWindow";
      this.menuStrip1.ResumeLayout(false);
      this.menuStrip1.PerformLayout();
      base.ResumeLayout(false);
      base.PerformLayout();
    }
  }
}
