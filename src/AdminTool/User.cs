/*
 * Holds one user's name, identifier, group and two time values. The constructor and DeepCopyFrom
 * both assign all five properties through fInit, so a new property needs adding to that one call.
 */
namespace AdminTool
{
  public class User
  {
    public string Name { set; get; }
    public string Guid { set; get; }
    public string Group { set; get; }
    public int OnlineTime { set; get; }
    public int LockTime { set; get; }

    public User(string name, string guid, string group, int onlineTime, int lockTime)
    {
      fInit(name, guid, group, onlineTime, lockTime);
    }

    public void DeepCopyFrom(User other)
    {
      fInit(other.Name, other.Guid, other.Group, other.OnlineTime, other.LockTime);
    }

    private void fInit(string name, string guid, string group, int onlineTime, int lockTime)
    {
      Name = name;
      Guid = guid;
      Group = group;
      OnlineTime = onlineTime;
      LockTime = lockTime;
    }
  }
}
