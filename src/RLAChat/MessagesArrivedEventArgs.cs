/*
 * Hands a list of text messages to event handlers. The list is stored as passed, not copied, so
 * later changes to it are visible to handlers.
 */
using System;
using System.Collections.Generic;
namespace RLAChat
{
  public sealed class MessagesArrivedEventArgs : EventArgs
  {
    public List<TextMessage> Messages { get; private set; }

    public MessagesArrivedEventArgs (List<TextMessage> messages)
    {
      this.Messages = messages;
    }
  }
}
