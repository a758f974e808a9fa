/*
 * Defines the WCF operations a client can call on a Zoo server. Echo returns a string, and the
 * rest loan, check out, check in and update licenses identified by a ZooLicenseUser and a
 * ZooLicenseHeader, or ask whether check-out is enabled.
 */
using System.ServiceModel;

namespace ZooCommon
{
  /// <summary>
  /// Specifies a Zoo client service.
  /// </summary>
  [ServiceContract]
  public interface IZooClientService
  {
    [OperationContract]
    string Echo(string message);

    [OperationContract]
    ZooLicense LoanOutLicense(ZooLicenseUser user, System.Guid productId, int productBuildType, string productTitle);

    [OperationContract]
    bool LoanInLicense(ZooLicenseUser user, ZooLicenseHeader header);

    [OperationContract]
    ZooLicenseStatus CheckOutLicense(ZooLicenseUser user, ZooLicenseHeader header);

    [OperationContract]
    ZooLicenseStatus CheckInLicense(ZooLicenseUser user, ZooLicenseHeader header);

    [OperationContract]
    bool UpdateLicense(ZooLicenseUser user, ZooLicenseHeader header);

    [OperationContract]
    bool IsCheckOutEnabled(ZooLicenseUser user);
  }
}
