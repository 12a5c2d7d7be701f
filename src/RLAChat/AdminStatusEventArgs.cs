/*
 * Carries one online flag to event handlers; the flag is fixed once the object is constructed.
 */
using System;

namespace RLAChat
{
  public sealed class AdminStatusEventArgs : EventArgs
  {
    public bool IsOnline { get; private set; }

    public AdminStatusEventArgs (bool isOnline)
    {
      this.IsOnline = isOnline;
    }
  }
}
