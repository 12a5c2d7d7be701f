/*
 * Lets an administrator list, upload, download and delete the user profiles stored on the server
 * for one product. The constructor keeps the product, web client, server script, token and secret,
 * and every server request reuses them. The product's Profiles list is shared state: refresh
 * replaces it, delete removes from it, and upload reads it to find a profile with the same title.
 * Each list row carries its profile object in Tag. Selection handling, delete and download all
 * read it from there. Exceptions in the button handlers become a warning dialog, and exceptions in
 * UI helpers are ignored.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Windows.Forms;

using RLACommon;

namespace AdminTool
{
   /// <summary>
   /// 
   /// </summary>
   internal partial class ManageProfilesDialog : Form
   {
      #region Member variables
      /// <summary>
      /// 
      /// </summary>
      private ProductId _prodId = null;

      /// <summary>
      /// 
      /// </summary>
      private RLAWebClient _webClient = null;

      /// <summary>
      /// 
      /// </summary>
      private string _serverScript = null;
 
      /// <summary>
      /// 
      /// </summary>
      private string _token = null;

      /// <summary>
      /// 
      /// </summary>
      private string _secret = null;

      /// <summary>
      /// 
      /// </summary>
      private ListViewColumnSorter lvwColumnSorter = new ListViewColumnSorter()
      {
         SortColumn = 2,
         Order = SortOrder.Ascending
      };
      #endregion

      #region Construction / Destruction
      /// <summary>
      /// 
      /// </summary>
      /// <param name="prodId"></param>
      /// <param name="webClient"></param>
      /// <param name="serverScript"></param>
      /// <param name="token"></param>
      /// <param name="secret"></param>
      public ManageProfilesDialog(ProductId prodId, RLAWebClient webClient, string serverScript, string token, string secret)
      {
         // Controls must exist before ASLang.Translate(this) can replace their "~Key" captions.
         InitializeComponent();

         ASLang.Translate(this);

         _prodId = prodId;
         _webClient = webClient;
         _serverScript = serverScript;
         _token = token;
         _secret = secret;

         // Index 2 is the upload-time column. The sorter is attached before the first fill, so the
         // rows added below come in ascending upload-time order.
         listViewProfiles.ListViewItemSorter = lvwColumnSorter;
         // When prodId is null, the list is only cleared and stays empty.
         PopulateListView(prodId?.Profiles);

         // This runs after translation, so the ellipsis goes onto the translated caption.
         AppendEllipsis(buttonUploadProfile);
         AppendEllipsis(buttonDownloadProfile);
      }

      /// <summary>
      /// Adds "..." to a control's caption, so "Upload" becomes "Upload...". Calling it a second
      /// time changes nothing, because of the EndsWith check.
      /// </summary>
      private void AppendEllipsis(Control control)
      {
         // Null controls and empty captions are left unchanged.
         if (control == null)
         {
            return;
         }

         if (string.IsNullOrEmpty(control.Text))
         {
            return;
         }

         if (control.Text.EndsWith("..."))
         {
            return;
         }

         control.Text += "...";
      }
      #endregion

      #region Event handlers
      /// <summary>
      /// 
      /// </summary>
      /// <param name="sender"></param>
      /// <param name="e"></param>
      private void buttonRefresh_Click(object sender, EventArgs e)
      {
         try
         {
            string errorMessage = null;

            // Query server
            JsonAdminGetAllProfilesQuery jsonQuery = new JsonAdminGetAllProfilesQuery();
            // Passes this form as owner and errorMessage by ref, so a failed request leaves its
            // text there for the warning below.
            JsonGetAllProfilesReply jsonReply = _webClient.QueryServer<JsonGetAllProfilesReply>(this, jsonQuery, _serverScript, _token, _secret, null, false, ref errorMessage);

            // A null reply and a non-zero Status are handled the same way. Status is passed as
            // null when there is no reply, and the error text is what QueryServer wrote into
            // errorMessage.
            if ((null == jsonReply) || (0 != jsonReply.Status))
            {
               ErrorDialog.ShowWarning(ASLang.Translate("~RequestProcessingErrorOccurred_0_1"), jsonReply?.Status, errorMessage);
               return;
            }

            // Profiles and MaxNumberOfProfiles are replaced together while holding the product
            // object's lock.
            lock (_prodId)
            {
               _prodId.Profiles = jsonReply.Profiles;
               _prodId.MaxNumberOfProfiles = jsonReply.Limit;
            }
            // Rebuilds every row from the new list, so the selection is lost.
            PopulateListView(_prodId?.Profiles);
         }
         catch (Exception ex)
         {
            ErrorDialog.ShowWarning(ASLang.Translate("~RequestProcessingErrorOccurred_0_1"), null, ex.Message);
         }
      }
      /// <summary>
      /// 
      /// </summary>
      /// <param name="sender"></param>
      /// <param name="e"></param>
      private void buttonUploadProfile_Click(object sender, EventArgs e)
      {
         try
         {
            // Nothing happens unless the user confirms the selection dialog with OK.
            using (ProfileSelectionDialog dialog = new ProfileSelectionDialog())
            {
               if (DialogResult.OK == dialog.ShowDialog(this))
               {
                  string profileFileName = dialog.FileName;
                  bool isValidProfile;
                  bool isCompressedProfile;
                  // One call reports the title and two flags: whether the file is a valid profile
                  // and whether it is already compressed.
                  string title = ProfileHelper.VerifyValidityAndReadProfileTitle(profileFileName, out isValidProfile, out isCompressedProfile);
                  if (false == isValidProfile)
                  {
                     ErrorDialog.ShowWarning(ASLang.Translate("~TheSelectedFileDoesNotContainValidUserProfile"));
                     return;
                  }
                  if (string.IsNullOrWhiteSpace(title))
                  {
                     ErrorDialog.ShowWarning(ASLang.Translate("~TheProfileTitleMustNotBeEmpty"));
                     return;
                  }

                  // If there is already some profile with the same title overwrite it
                  string profileToBeReplacedId = IdentifyProfileWithSameTitle(title);
                  if (false == string.IsNullOrWhiteSpace(profileToBeReplacedId))
                  {
                     // Both No and Cancel abort the upload. Only Yes continues, and it keeps
                     // profileToBeReplacedId so the server replaces that profile.
                     if (MessageBox.Show(this, string.Format(ASLang.Translate("~ProfileWithTitle_0_IsAlreadyUploadedOverwrite"), title), ASLang.Translate("~OverwriteProfile"), MessageBoxButtons.YesNoCancel, MessageBoxIcon.Warning) != System.Windows.Forms.DialogResult.Yes)
                     {
                        return;
                     }
                  }

                  // Create returns null when no uploader can be made, and the upload then stops
                  // quietly.
                  FileUploader fileUploader = FileUploader.Create(_webClient, _token, _secret, _serverScript, this);
                  if (null == fileUploader)
                  {
                     return;
                  }

                  // If the profile is not compressed yet compress the file
                  if (false == isCompressedProfile)
                  {
                     // From here on profileFileName names the compressed file, which is the file
                     // that gets checked, hashed and uploaded.
                     profileFileName = ProfileHelper.CompressProfile(profileFileName);
                  }
                  (string fileId, long size) = fileUploader.CheckFileAndGetFileInfo(profileFileName);
                  // A null fileId means the check failed. The user has already been told, so this
                  // returns without a second message.
                  if (null == fileId)
                  {
                     // User has been informed. Simply return
                     return;
                  }

                  // The hash is computed over the file that is actually uploaded (the compressed one).
                  string profileSHA1FileHash = ProfileHelper.CalculateSHA1FileHash(profileFileName);

                  // profileToBeReplacedId is null when no profile had the same title.
                  JsonAdminUploadProfileQuery jsonQuery = new JsonAdminUploadProfileQuery(title, fileId, profileSHA1FileHash, size, profileToBeReplacedId);
                  bool isUploaded = fileUploader.UploadFile(jsonQuery, false, profileFileName);
                  if (isUploaded)
                  {
                     // Reasonable to update profile list
                     buttonRefresh_Click(this, EventArgs.Empty);

                     // Update groups that were referring to the replaced profile
                     string replacementProfileId = IdentifyProfileWithSameTitle(title);
                     // Looks the title up again in the refreshed list to get the new id, then
                     // points groups that used the old id at it.
                     _prodId.Groups.ReplaceProfile(profileToBeReplacedId, replacementProfileId);
                  }
               }
            }
         }
         catch (Exception ex)
         {
            ErrorDialog.ShowWarning(ASLang.Translate("~RequestProcessingErrorOccurred_0_1"), null, ex.Message);
         }
      }

      /// <summary>
      /// 
      /// </summary>
      /// <returns></returns>
      private string CreateProfileFileFilter()
      {
         // Builds a filter in the "Description|pattern" form with two entries: custom profile
         // files (*.fscpf) first, then all files.
         return ASLang.Translate("~FileTypeCustomProfiles") + "|*.fscpf|" + ASLang.Translate("~FileTypeAllFiles") + "|*.*";
      }

      /// <summary>
      /// 
      /// </summary>
      /// <param name="title"></param>
      /// <returns></returns>
      private string IdentifyProfileWithSameTitle(string title)
      {
         // A blank title, or a missing or empty profile list, gives null, which callers read as
         // "no profile to replace".
         if (string.IsNullOrWhiteSpace(title))
         {
            return null;
         }

         if ((null == _prodId) || (null == _prodId.Profiles) || (0 == _prodId.Profiles.Count))
         {
            return null;
         }

         foreach (JsonGetAllProfilesReply.Profile profile in _prodId.Profiles)
         {
            if (0 == string.Compare(profile.Title, title, StringComparison.CurrentCultureIgnoreCase))
            {
               return profile.ProfileId;
            }
         }

         return null;
      }

      /// <summary>
      /// 
      /// </summary>
      /// <param name="sender"></param>
      /// <param name="e"></param>
      private void buttonDeleteProfile_Click(object sender, EventArgs e)
      {
         try
         {
            // Like download, delete needs exactly one selected row. This is the same condition the
            // selection handler uses to enable the buttons.
            if ((null == listViewProfiles.SelectedItems) || (1 != listViewProfiles.SelectedItems.Count))
            {
               return;
            }
            // The Tag was set by PopulateListView. A row without a profile object is ignored.
            JsonGetAllProfilesReply.Profile selectedProfile = listViewProfiles.SelectedItems[0].Tag as JsonGetAllProfilesReply.Profile;
            if (null == selectedProfile)
            {
               return;
            }

            // Check that this profile is not referenced by some of the groups
            int groupsLinkedToProfile = _prodId.Groups.GetNumberOfGroupsThatUseProfile(selectedProfile.ProfileId);
            // A profile that groups still reference is deleted only after the user answers Yes.
            if (0 < groupsLinkedToProfile)
            {
               if (MessageBox.Show(this, string.Format(ASLang.Translate("~ProfileIsStillInUseBy_0_Groups"), groupsLinkedToProfile), ASLang.Translate("~DeleteProfile"), MessageBoxButtons.YesNoCancel, MessageBoxIcon.Warning) != System.Windows.Forms.DialogResult.Yes)
               {
                  return;
               }
            }

            string errorMessage = null;

            // Query server
            JsonAdminDeleteProfileQuery jsonQuery = new JsonAdminDeleteProfileQuery(selectedProfile.ProfileId);
            JsonReply jsonReply = _webClient.QueryServer<JsonReply>(this, jsonQuery, _serverScript, _token, _secret, null, false, ref errorMessage);

            if ((null == jsonReply) || (0 != jsonReply.Status))
            {
               ErrorDialog.ShowWarning(ASLang.Translate("~RequestProcessingErrorOccurred_0_1"), jsonReply?.Status, errorMessage);
               return;
            }

            // The local list and the product's Profiles change only after the server has reported
            // Status 0.
            listViewProfiles.Items.Remove(listViewProfiles.SelectedItems[0]);
            // Removes the same object the row's Tag holds from the shared list, so later
            // same-title lookups no longer find it.
            _prodId.Profiles.Remove(selectedProfile);
         }
         catch (Exception ex)
         {
            ErrorDialog.ShowWarning(ASLang.Translate("~RequestProcessingErrorOccurred_0_1"), null, ex.Message);
         }
      }

      /// <summary>
      /// 
      /// </summary>
      /// <param name="sender"></param>
      /// <param name="e"></param>
      private void buttonDownloadProfile_Click(object sender, EventArgs e)
      {
         try
         {
            if ((null == listViewProfiles.SelectedItems) || (1 != listViewProfiles.SelectedItems.Count))
            {
               return;
            }
            JsonGetAllProfilesReply.Profile selectedProfile = listViewProfiles.SelectedItems[0].Tag as JsonGetAllProfilesReply.Profile;
            if (null == selectedProfile)
            {
               return;
            }

            // The chosen path is copied out before the dialog is disposed at the end of the using
            // block.
            string outputFileName = null;
            using (SaveFileDialog saveFileDialog = new SaveFileDialog())
            {
               // Starts in a fixed subfolder of the user's Personal folder and suggests the
               // profile's stored file name.
               saveFileDialog.InitialDirectory = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), "FluidSIM");
               saveFileDialog.Filter = CreateProfileFileFilter();
               saveFileDialog.FileName = selectedProfile.FileName;
               saveFileDialog.DefaultExt = ".fscpf";
               // RestoreDirectory puts the process's current directory back after the dialog
               // closes. OverwritePrompt asks before replacing an existing file.
               saveFileDialog.RestoreDirectory = true;
               saveFileDialog.CheckPathExists = true;
               saveFileDialog.OverwritePrompt = true;

               DialogResult result = saveFileDialog.ShowDialog(this);
               if (DialogResult.OK != result)
               {
                  return;
               }
               outputFileName = saveFileDialog.FileName;
            }

            // As in upload, a null downloader ends the action without another message.
            FileDownloader profileDownloader = FileDownloader.Create(_webClient, _token, _secret, _serverScript, this);
            if (null == profileDownloader)
            {
               return;
            }

            JsonAdminDownloadProfileQuery jsonQuery = new JsonAdminDownloadProfileQuery(selectedProfile.ProfileId);

            // The server looks up the file by ProfileId, and the result is written to the path the
            // user chose.
            bool downloaded = profileDownloader.DownloadFile(jsonQuery, false, outputFileName);
            if (false == downloaded)
            {
               ErrorDialog.ShowWarning(ASLang.Translate("~DownloadFailed"));
            }
         }
         catch (Exception ex)
         {
            ErrorDialog.ShowWarning(ASLang.Translate("~RequestProcessingErrorOccurred_0_1"), null, ex.Message);
         }
      }

      /// <summary>
      /// 
      /// </summary>
      /// <param name="sender"></param>
      /// <param name="e"></param>
      private void listViewProfiles_SelectedIndexChanged(object sender, EventArgs e)
      {
         try
         {
            // Both buttons are enabled only for a single selected row that carries a profile. Any
            // other state, including an exception, falls through and disables them.
            if ((null != listViewProfiles.SelectedItems) && (1 == listViewProfiles.SelectedItems.Count) && (listViewProfiles.SelectedItems[0].Tag is JsonGetAllProfilesReply.Profile))
            {
               buttonDeleteProfile.Enabled = true;
               buttonDownloadProfile.Enabled = true;
               return;
            }
         }
         catch
         {
         }
         buttonDeleteProfile.Enabled = false;
         buttonDownloadProfile.Enabled = false;
      }

      /// <summary>
      /// The column header was clicked
      /// </summary>
      /// <param name="sender">The instance containing the event data.</param>
      /// <param name="e">The <see cref="ColumnClickEventArgs"/> instance containing the event data.</param>
      private void listViewProfiles_ColumnClick(object sender, ColumnClickEventArgs e)
      {
         try
         {
            // Determine if clicked column is the same column
            if (e.Column == lvwColumnSorter.SortColumn)
            {
               // Reverse the current sort direction for this column.
               if (lvwColumnSorter.Order == SortOrder.Ascending)
               {
                  lvwColumnSorter.Order = SortOrder.Descending;
               }
               else
               {
                  lvwColumnSorter.Order = SortOrder.Ascending;
               }
            }
            else
            {
               // Set the column number that is to be sorted; default to ascending.
               lvwColumnSorter.SortColumn = e.Column;
               lvwColumnSorter.Order = SortOrder.Ascending;
            }

            // Perform the sort with these new sort options.
            listViewProfiles.Sort();
         }
         catch
         {
         }
      }
      #endregion

      #region Help support
      /// <summary>
      /// Escape with no modifier keys closes the form, and returning true marks the key as handled.
      /// Other keys, and Escape with Shift or Ctrl, go to the base class.
      /// </summary>
      protected override bool ProcessDialogKey(Keys keyData)
      {
         if ((Control.ModifierKeys == Keys.None) && (keyData == Keys.Escape))
         {
            Close();
            return true;
         }
         return base.ProcessDialogKey(keyData);
      }

      /// <summary>
      /// 
      /// </summary>
      /// <param name="sender"></param>
      /// <param name="e"></param>
      private void ManageProfilesDialog_HelpButtonClicked(object sender, CancelEventArgs e)
      {
         // Cancelling stops the form from entering its "?" cursor mode and opens the help page
         // straight away.
         e.Cancel = true;
         ShowHelp();
      }

      /// <summary>
      /// 
      /// </summary>
      /// <param name="sender"></param>
      /// <param name="hlpevent"></param>
      private void ManageProfilesDialog_HelpRequested(object sender, HelpEventArgs hlpevent)
      {
         // Raised for help requests such as F1, and opens the same page as the title-bar help
         // button.
         ShowHelp();
      }

      /// <summary>
      /// 
      /// </summary>
      private void ShowHelp()
      {
         // Errors opening help are ignored, so they never interrupt the dialog.
         try
         {
            ASHtmlHelp.OpenHelp(this, "manage-user-profiles", true);
         }
         catch
         {
         }
      }
      #endregion

      #region Implementation
      /// <summary>
      /// 
      /// </summary>
      /// <param name="profiles"></param>
      private void PopulateListView(List<JsonGetAllProfilesReply.Profile> profiles)
      {
         // Repainting is suspended while rows are rebuilt. EndUpdate sits outside the try so it
         // still runs if building a row throws.
         listViewProfiles.BeginUpdate();

         try
         {
            // Clearing first means a null or empty list leaves the view empty instead of showing
            // stale rows.
            listViewProfiles.Items.Clear();
            if ((null != profiles) && (0 < profiles.Count))
            {
               foreach (JsonGetAllProfilesReply.Profile profile in profiles)
               {
                  // Null entries in the list are skipped.
                  if (null != profile)
                  {
                     // The first column shows the translated title. Tag keeps the profile object
                     // itself, which delete, download and the selection handler read back.
                     ListViewItem newItem = new ListViewItem(ASLang.Translate(profile.Title, true))
                     {
                        Tag = profile
                     };
                     newItem.SubItems.Add(profile.FileName);
                     // The cell shows formatted local time. The raw seconds are kept on the
                     // subitem's Tag, separate from that locale-dependent text.
                     newItem.SubItems.Add(GetProfileUploadTime(profile.UploadTimeUTC)).Tag = profile.UploadTimeUTC;
                     // A null Information becomes an empty cell, so every row has all four
                     // columns.
                     newItem.SubItems.Add(profile.Information ?? "");
                     listViewProfiles.Items.Add(newItem);
                  }
               }
            }
         }
         catch
         {
         }

         listViewProfiles.EndUpdate();
      }

      /// <summary>
      /// 
      /// </summary>
      /// <param name="unixTimeUTC"></param>
      /// <returns></returns>
      private string GetProfileUploadTime(int unixTimeUTC)
      {
         try
         {
            // Zero or negative timestamps show as an empty cell. For example, 86400 becomes 2
            // January 1970 00:00 UTC, shown in local time as short date plus short time.
            if (unixTimeUTC > 0)
            {
               DateTimeOffset dto = DateTimeOffset.FromUnixTimeSeconds(unixTimeUTC).ToLocalTime();
               // The result uses the current culture's short date and short time formats, joined
               // by a space.
               return dto.LocalDateTime.ToShortDateString() + (" " + dto.LocalDateTime.ToShortTimeString());
            }
         }
         catch
         {
         }
         return string.Empty;
      }
      #endregion
   }
}
