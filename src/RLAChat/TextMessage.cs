/*
 * Holds one chat message: the sender's guid and name, the text, a token, a secret and its file
 * attachments. Only the sender name can change after construction; the attachment list is stored
 * as passed, not copied.
 */
using System.Collections.Generic;
namespace RLAChat
{
  public sealed class TextMessage
  {
    public string SenderGuid { get; private set; }

    /// <summary>
    /// This is the only publicly settable member, so a name can be filled in after the message is
    /// built.
    /// </summary>
    public string SenderName { get; set; }

    public string Text { get; private set; }

    public string Token { get; private set; }

    public string Secret { get; private set; }

    public List<FileAttachment> FileAttachments { get; private set; }

    public TextMessage (string senderGuid, string senderName, string text, string token, string secret, List<FileAttachment> fileAttachments)
    {
      this.SenderGuid = senderGuid;
      this.SenderName = senderName;
      this.Text = text;
      this.Token = token;
      this.Secret = secret;
      this.FileAttachments = fileAttachments;
    }
  }
}
