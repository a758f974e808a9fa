using System.Linq;
using Security.WinTrust;

namespace ValidateDigitalSignature
{
  #region Authenticode result codes

  /// <summary>
  /// Enumeration of possible error result codes when trying to verify
  /// an Authenticode embedded digital signature. The 'normal' return
  /// values of WinVerifyTrust itself are exposed in the the
  /// Security.WinTrust.WinVerifyTrustResult enumeration type. The
  /// values in this AuthenticodeReturnCodes simply extends that to both
  /// wrap Authenticode return codes as well as those returned from interacting
  /// with the covering infrastructure.
  /// </summary>
  internal enum AuthenticodeReturnCodes : int
  {
    /// <summary>
    /// Implicitly numbered from 0. These values are unrelated to the WinVerifyTrustResult codes.
    /// </summary>
    Valid,
    NotSigned,
    CertificateRevoked,
    RootCertificateNotFound
  }

  #endregion
}
