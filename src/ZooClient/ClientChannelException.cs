using System;

namespace ZooClient
{
  /// <summary>
  /// A failure to talk to the Zoo server; its message says what went wrong.
  /// </summary>
  public class ClientChannelException : Exception
  {
    public ClientChannelException(string message)
      : base(message)
    {
    }
  }
}
