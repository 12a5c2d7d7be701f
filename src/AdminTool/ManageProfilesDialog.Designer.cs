namespace AdminTool
{
   partial class ManageProfilesDialog
   {
      /// <summary>
      /// Required designer variable.
      /// </summary>
      private System.ComponentModel.IContainer components = null;

      /// <summary>
      /// Clean up any resources being used.
      /// </summary>
      /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
      protected override void Dispose(bool disposing)
      {
         if (disposing && (components != null))
         {
            components.Dispose();
         }
         base.Dispose(disposing);
      }

      #region Windows Form Designer generated code

      /// <summary>
      /// Required method for Designer support - do not modify
      /// the contents of this method with the code editor.
      /// </summary>
      private void InitializeComponent()
      {
         System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ManageProfilesDialog));
         this.listViewProfiles = new System.Windows.Forms.ListView();
         this.columnHeaderTitle = new System.Windows.Forms.ColumnHeader();
         this.columnHeaderFileName = new System.Windows.Forms.ColumnHeader();
         this.columnHeaderProfileUploadTime = new System.Windows.Forms.ColumnHeader();
         this.columnHeaderInformation = new System.Windows.Forms.ColumnHeader();
         this.buttonUploadProfile = new System.Windows.Forms.Button();
         this.buttonDeleteProfile = new System.Windows.Forms.Button();
         this.buttonRefresh = new System.Windows.Forms.Button();
         this.buttonExit = new System.Windows.Forms.Button();
         this.buttonDownloadProfile = new System.Windows.Forms.Button();
         this.SuspendLayout();
         // 
         // listViewProfiles
         // 
         this.listViewProfiles.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
         this.listViewProfiles.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.columnHeaderTitle,
            this.columnHeaderFileName,
            this.columnHeaderProfileUploadTime,
            this.columnHeaderInformation});
         this.listViewProfiles.FullRowSelect = true;
         this.listViewProfiles.GridLines = true;
         this.listViewProfiles.HideSelection = false;
         this.listViewProfiles.Location = new System.Drawing.Point(12, 12);
         this.listViewProfiles.MultiSelect = false;
         this.listViewProfiles.Name = "listViewProfiles";
         this.listViewProfiles.Size = new System.Drawing.Size(754, 267);
         this.listViewProfiles.TabIndex = 0;
         this.listViewProfiles.UseCompatibleStateImageBehavior = false;
         this.listViewProfiles.View = System.Windows.Forms.View.Details;
         this.listViewProfiles.ColumnClick += new System.Windows.Forms.ColumnClickEventHandler(this.listViewProfiles_ColumnClick);
         this.listViewProfiles.SelectedIndexChanged += new System.EventHandler(this.listViewProfiles_SelectedIndexChanged);
         // 
         // columnHeaderTitle
         // 
         this.columnHeaderTitle.Text = "~ColumnHeaderProfileTitle";
         this.columnHeaderTitle.Width = 200;
         // 
         // columnHeaderFileName
         // 
         this.columnHeaderFileName.Text = "~ColumnHeaderProfileFileName";
         this.columnHeaderFileName.Width = 200;
         // 
         // columnHeaderProfileUploadTime
         // 
         this.columnHeaderProfileUploadTime.Text = "~ColumnHeaderProfileUploadTime";
         this.columnHeaderProfileUploadTime.Width = 120;
         // 
         // columnHeaderInformation
         // 
         this.columnHeaderInformation.Text = "~ColumnHeaderInformation";
         this.columnHeaderInformation.Width = 210;
         // 
         // buttonUploadProfile
         // 
         this.buttonUploadProfile.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
         this.buttonUploadProfile.Location = new System.Drawing.Point(12, 285);
         this.buttonUploadProfile.Name = "buttonUploadProfile";
         this.buttonUploadProfile.Size = new System.Drawing.Size(160, 23);
         this.buttonUploadProfile.TabIndex = 1;
         this.buttonUploadProfile.Text = "~UploadNewProfile";
         this.buttonUploadProfile.UseVisualStyleBackColor = true;
         this.buttonUploadProfile.Click += new System.EventHandler(this.buttonUploadProfile_Click);
         // 
         // buttonDeleteProfile
         // 
         this.buttonDeleteProfile.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
         this.buttonDeleteProfile.Enabled = false;
         this.buttonDeleteProfile.Location = new System.Drawing.Point(178, 285);
         this.buttonDeleteProfile.Name = "buttonDeleteProfile";
         this.buttonDeleteProfile.Size = new System.Drawing.Size(160, 23);
         this.buttonDeleteProfile.TabIndex = 2;
         this.buttonDeleteProfile.Text = "~DeleteProfile";
         this.buttonDeleteProfile.UseVisualStyleBackColor = true;
         this.buttonDeleteProfile.Click += new System.EventHandler(this.buttonDeleteProfile_Click);
         // 
         // buttonRefresh
         // 
         this.buttonRefresh.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
         this.buttonRefresh.Location = new System.Drawing.Point(615, 285);
         this.buttonRefresh.Name = "buttonRefresh";
         this.buttonRefresh.Size = new System.Drawing.Size(150, 23);
         this.buttonRefresh.TabIndex = 6;
         this.buttonRefresh.Text = "~ButtonRefresh";
         this.buttonRefresh.UseVisualStyleBackColor = true;
         this.buttonRefresh.Click += new System.EventHandler(this.buttonRefresh_Click);
         // 
         // buttonExit
         // 
         this.buttonExit.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
         this.buttonExit.DialogResult = System.Windows.Forms.DialogResult.Cancel;
         this.buttonExit.Location = new System.Drawing.Point(675, 330);
         this.buttonExit.Name = "buttonExit";
         this.buttonExit.Size = new System.Drawing.Size(91, 23);
         this.buttonExit.TabIndex = 15;
         this.buttonExit.Text = "~ButtonExit";
         this.buttonExit.UseVisualStyleBackColor = true;
         // 
         // buttonDownloadProfile
         // 
         this.buttonDownloadProfile.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
         this.buttonDownloadProfile.Enabled = false;
         this.buttonDownloadProfile.Location = new System.Drawing.Point(344, 285);
         this.buttonDownloadProfile.Name = "buttonDownloadProfile";
         this.buttonDownloadProfile.Size = new System.Drawing.Size(160, 23);
         this.buttonDownloadProfile.TabIndex = 16;
         this.buttonDownloadProfile.Text = "~DownloadProfile";
         this.buttonDownloadProfile.UseVisualStyleBackColor = true;
         this.buttonDownloadProfile.Click += new System.EventHandler(this.buttonDownloadProfile_Click);
         // 
         // ManageProfilesDialog
         // 
         this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
         this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
         this.ClientSize = new System.Drawing.Size(778, 365);
         this.Controls.Add(this.buttonDownloadProfile);
         this.Controls.Add(this.buttonExit);
         this.Controls.Add(this.buttonRefresh);
         this.Controls.Add(this.buttonDeleteProfile);
         this.Controls.Add(this.buttonUploadProfile);
         this.Controls.Add(this.listViewProfiles);
         this.HelpButton = true;
         this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
         this.MaximizeBox = false;
         this.MinimizeBox = false;
         this.MinimumSize = new System.Drawing.Size(691, 250);
         this.Name = "ManageProfilesDialog";
         this.ShowInTaskbar = false;
         this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
         this.Text = "~ManageProfiles";
         this.HelpButtonClicked += new System.ComponentModel.CancelEventHandler(this.ManageProfilesDialog_HelpButtonClicked);
         this.HelpRequested += new System.Windows.Forms.HelpEventHandler(this.ManageProfilesDialog_HelpRequested);
         this.ResumeLayout(false);

      }

      #endregion

      private System.Windows.Forms.ListView listViewProfiles;
      private System.Windows.Forms.Button buttonUploadProfile;
      private System.Windows.Forms.Button buttonDeleteProfile;
      private System.Windows.Forms.Button buttonRefresh;
      private System.Windows.Forms.Button buttonExit;
      private System.Windows.Forms.ColumnHeader columnHeaderTitle;
      private System.Windows.Forms.ColumnHeader columnHeaderFileName;
      private System.Windows.Forms.ColumnHeader columnHeaderProfileUploadTime;
      private System.Windows.Forms.Button buttonDownloadProfile;
      private System.Windows.Forms.ColumnHeader columnHeaderInformation;
   }
}
