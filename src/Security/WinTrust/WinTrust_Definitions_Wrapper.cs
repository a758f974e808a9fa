using System.Security.Cryptography;
using System.Security.Authentication;
using System.Security.Cryptography.X509Certificates;

// These are the basic Win32 values needed to make the
// WinVerifyTrust API call.

namespace Security.WinTrust
{
  #region XPLAT

  /// <summary>
  /// These values mirror Win32 WinTrust constants passed to WinVerifyTrust, so the numbers must not
  /// change.
  /// </summary>
  internal enum WinTrustDataChoice : uint
  {
    File = 1,
    Catalog = 2,
    Blob = 3,
    Signer = 4,
    Certificate = 5
  }

  internal enum WinTrustDataUIChoice : uint
  {
    All = 1,
    None = 2,
    NoBad = 3,
    NoGood = 4
  }

  internal enum WinTrustDataRevocationChecks : uint
  {
    None = 0x00000000,
    WholeChain = 0x00000001
  }

  /// <summary>
  /// Implicit values 0 through 4 come from member order, so reordering changes what the API
  /// receives.
  /// </summary>
  internal enum WinTrustDataStateAction : uint
  {
    Ignore,
    Verify,
    Close,
    AutoCache,
    AutoCacheFlush
  }

  /// <summary>
  /// Implicit values: Execute is 0 and Install is 1.
  /// </summary>
  internal enum WinTrustDataUIContext : uint
  {
    Execute,
    Install
  }

  /// <summary>
  /// Success is zero and every error code lies in the 0x800B.... range. The underlying type is uint
  /// so these values fit without overflow.
  /// </summary>
  internal enum WinVerifyTrustResult : uint
  {
    Success = 0x00000000,
    ErrorProviderUnknown = 0x800B0001,
    ErrorActionUnknown = 0x800B0002,
    ErrorSubjectFormUnknown = 0x800B0003,
    ErrorSubjectNotTrusted = 0x800B0004,
    ErrorNoSignature = 0x800B0100,
    ErrorCertExpired = 0x800B0101,
    ErrorValidityPeriodNesting = 0x800B0102,
    ErrorRole = 0x800B0103,
    ErrorPathLengthConstraint = 0x800B0104,
    ErrorCritical = 0x800B0105,
    ErrorInvalidPurpose = 0x800B0106,
    ErrorIssuerChaining = 0x800B0107,
    ErrorMalformed = 0x800B0108,
    ErrorUntrustedRoot = 0x800B0109,
    ErrorChaining = 0x800B010A,
    ErrorGenericTrust = 0x800B010B,
    ErrorRevoked = 0x800B010C,
    ErrorPolicyUntrusted = 0x800B010D,
    ErrorRevocationFailure = 0x800B010E,
    ErrorCNNoMatch = 0x800B010F,
    ErrorWrongUsage = 0x800B0110,
    ErrorExplicitDistrust = 0x800B0111,
    ErrorUntrustedCA = 0x800B0112,
    ErrorInvalidPolicy = 0x800B0113,
    ErrorInvalidName = 0x800B0114
  }
  #endregion XPLAT
}
