/*
 * Holds an attachment's id, server, name and size in bytes-agnostic long form, all set once by the
 * constructor and read-only afterwards; no argument is checked for null or range.
 */
namespace RLAChat
{
  public sealed class FileAttachment
  {
    public string ID { get; private set; }

    public string Server { get; private set; }

    public string Name { get; private set; }

    public long Size { get; private set; }

    public FileAttachment (string id, string server, string name, long size)
    {
      this.ID = id;
      this.Server = server;
      this.Name = name;
      this.Size = size;
    }
  }
}
