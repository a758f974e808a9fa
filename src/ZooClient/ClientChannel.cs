using System;
using System.IO;
using System.Net.Sockets;
using System.ServiceModel;

using ZooCommon;

namespace ZooClient
{
  /// <summary>
  /// A channel to the Zoo server on one host. Every failure to reach it or to talk to it leaves as
  /// ClientChannelException.
  /// </summary>
  public class ClientChannel : IDisposable
  {
    /// <summary>
    /// The Zoo server listens on this port, at AddressFormat with its host name and the port.
    /// </summary>
    public const int ZooServerPort = 8099;

    public const string AddressFormat = "net.tcp://{0}:{1}/ZooServer";

    static readonly TimeSpan Timeout = TimeSpan.FromSeconds(5);

    private ChannelFactory<IZooClientService> m_factory;
    private IZooClientService m_channel;

    public void Create(string hostName)
    {
      try
      {
        NetTcpBinding binding = new NetTcpBinding(SecurityMode.None)
        {
          OpenTimeout = Timeout,
          SendTimeout = Timeout,
          ReceiveTimeout = Timeout,
          CloseTimeout = Timeout
        };
        m_factory = new ChannelFactory<IZooClientService>(binding, new EndpointAddress(string.Format(AddressFormat, hostName, ZooServerPort)));
        m_channel = m_factory.CreateChannel();
      }
      catch (Exception exception) when (IsCommunicationFailure(exception))
      {
        throw new ClientChannelException(exception.Message);
      }
    }

    public string Echo(string message)
    {
      try
      {
        return m_channel.Echo(message);
      }
      catch (Exception exception) when (IsCommunicationFailure(exception))
      {
        throw new ClientChannelException(exception.Message);
      }
    }

    /// <summary>
    /// No server, a refused or dropped connection, a timeout or a bad address.
    /// </summary>
    private static bool IsCommunicationFailure(Exception exception)
    {
      return exception is CommunicationException || exception is TimeoutException || exception is IOException
        || exception is SocketException || exception is UriFormatException;
    }

    /// <summary>
    /// Closes the channel and its factory, or aborts them when they have faulted.
    /// </summary>
    public void Dispose()
    {
      Close(m_channel as ICommunicationObject);
      Close(m_factory);
    }

    private static void Close(ICommunicationObject communicationObject)
    {
      if (null == communicationObject)
        return;
      if (CommunicationState.Faulted == communicationObject.State)
        communicationObject.Abort();
      else
        communicationObject.Close();
    }
  }
}
