// Stand-in for the Zoo server, a licence server that can't be had here. It serves the project's
// own IZooClientService on this machine at the address ClientChannel uses: Echo answers with what
// it was sent, and every licence is refused.
using System;
using System.ServiceModel;
using System.Threading;

using ZooClient;
using ZooCommon;

namespace ZooServer
{
  [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single)]
  public class ZooService : IZooClientService
  {
    public string Echo(string message) => message;

    public ZooLicense LoanOutLicense(ZooLicenseUser user, Guid productId, int productBuildType, string productTitle) => null;

    public bool LoanInLicense(ZooLicenseUser user, ZooLicenseHeader header) => false;

    public ZooLicenseStatus CheckOutLicense(ZooLicenseUser user, ZooLicenseHeader header) => null;

    public ZooLicenseStatus CheckInLicense(ZooLicenseUser user, ZooLicenseHeader header) => null;

    public bool UpdateLicense(ZooLicenseUser user, ZooLicenseHeader header) => false;

    public bool IsCheckOutEnabled(ZooLicenseUser user) => false;

    /// <summary>
    /// Serves the service until the host is closed.
    /// </summary>
    public static ServiceHost Open()
    {
      ServiceHost host = new ServiceHost(new ZooService());
      host.AddServiceEndpoint(typeof(IZooClientService), new NetTcpBinding(SecurityMode.None), string.Format(ClientChannel.AddressFormat, "localhost", ClientChannel.ZooServerPort));
      host.Open();
      return host;
    }

    static void Main()
    {
      using (ServiceHost host = Open())
      {
        Console.WriteLine("Zoo server listening at " + host.Description.Endpoints[0].Address);
        Thread.Sleep(Timeout.Infinite);
      }
    }
  }
}
