/*
 * A user list whose AddOrUpdateFrom overwrites every entry with the same Guid and the same Group
 * (ignoring case), and appends the given instance only when none matches.
 */
using System;
using System.Collections.Generic;

namespace AdminTool
{
  public class UserList : List<User>
  {
    public void AddOrUpdateFrom(User user)
    {
      bool alreadyAdded = false;
      foreach (User existingUser in this)
      {
        if (existingUser.Guid == user.Guid &&
            String.Compare(existingUser.Group, user.Group, StringComparison.InvariantCultureIgnoreCase) == 0)
        {
          existingUser.DeepCopyFrom(user);
          alreadyAdded = true;
        }
      }

      if (!alreadyAdded)
      {
        Add(user);
      }
    }
  }
}
