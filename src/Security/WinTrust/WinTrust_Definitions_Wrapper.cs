/*
 * Checks a file's embedded Authenticode signature by calling WinVerifyTrust in wintrust.dll with
 * the generic verify policy. VerifyEmbeddedSignature copies a WinTrustFileInfo into unmanaged
 * memory, points a default WinTrustData at that block, and hands back the API's raw code as a
 * WinVerifyTrustResult. The block is destroyed and freed in a finally, whether the call returns or
 * throws. The enums carry the numeric Win32 values that these structures pass to the API.
 */
using System;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Security.Authentication;
using System.Security.Cryptography.X509Certificates;

// These are the basic Win32 values needed to make the
// WinVerifyTrust API call.

namespace Security.WinTrust
{
  #region XPLAT

  /// <summary>
  /// Tells the API which union member the FileInfo pointer is read as; WinTrustData only ever uses
  /// File.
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
  /// The implicit values 0 to 4 are passed to the API as raw numbers, so reordering these members
  /// changes what WinVerifyTrust is asked to do.
  /// </summary>
  internal enum WinTrustDataStateAction : uint
  {
    Ignore,
    Verify,
    Close,
    AutoCache,
    AutoCacheFlush
  }

  internal enum WinTrustDataUIContext : uint
  {
    Execute,
    Install
  }

  /// <summary>
  /// Success is 0 and every other member is a failure reason in the 0x800B trust-error range; an
  /// unlisted code still comes back, only without a named member.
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

  #region Windows

  /// <summary>
  /// WINTRUST_FILE_INFO: the file whose embedded signature WinVerifyTrust checks.
  /// </summary>
  [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
  internal class WinTrustFileInfo
  {
    /// <summary>
    /// Set from the marshaled size, not the managed one, because WinVerifyTrust reads this first
    /// field to learn the layout it was given.
    /// </summary>
    public uint StructSize = (uint)Marshal.SizeOf(typeof(WinTrustFileInfo));
    public string FilePath;
    public IntPtr FileHandle = IntPtr.Zero;
    public IntPtr KnownSubject = IntPtr.Zero;
  }

  /// <summary>
  /// WINTRUST_DATA for one file, with no user interface and no revocation checks.
  /// </summary>
  [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
  internal class WinTrustData
  {
    public uint StructSize = (uint)Marshal.SizeOf(typeof(WinTrustData));
    public IntPtr PolicyCallbackData = IntPtr.Zero;
    public IntPtr SIPClientData = IntPtr.Zero;
    public WinTrustDataUIChoice UIChoice = WinTrustDataUIChoice.None;
    public WinTrustDataRevocationChecks RevocationChecks = WinTrustDataRevocationChecks.None;
    public WinTrustDataChoice UnionChoice = WinTrustDataChoice.File;
    /// <summary>
    /// Must hold an unmanaged WinTrustFileInfo block; VerifyEmbeddedSignature supplies it and owns
    /// its lifetime.
    /// </summary>
    public IntPtr FileInfo;
    public WinTrustDataStateAction StateAction = WinTrustDataStateAction.Ignore;
    public IntPtr StateData = IntPtr.Zero;
    public string URLReference = null;
    public uint ProvFlags = 0;
    public WinTrustDataUIContext UIContext = WinTrustDataUIContext.Execute;
  }

  internal static class WinTrust
  {
    /// <summary>
    /// WINTRUST_ACTION_GENERIC_VERIFY_V2, the Authenticode policy.
    /// </summary>
    static readonly Guid GenericVerifyV2 = new Guid("00AAC56B-CD44-11d0-8CC2-00C04FC295EE");

    /// <summary>
    /// ExactSpelling makes the marshaler bind the plain name only, with no A or W suffix; LPStruct
    /// passes the Guid by pointer, and the class argument goes by reference.
    /// </summary>
    [DllImport("wintrust.dll", ExactSpelling = true)]
    static extern WinVerifyTrustResult WinVerifyTrust(IntPtr hwnd, [MarshalAs(UnmanagedType.LPStruct)] Guid actionId, WinTrustData data);

    /// <summary>
    /// Checks the file's embedded Authenticode signature against the file's contents.
    /// </summary>
    public static WinVerifyTrustResult VerifyEmbeddedSignature(string filename)
    {
      IntPtr file_info = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(WinTrustFileInfo)));
      // false because the block is freshly allocated and has no earlier string to release.
      Marshal.StructureToPtr(new WinTrustFileInfo { FilePath = filename }, file_info, false);
      try
      {
        // A zero window handle means there is no parent window.
        return WinVerifyTrust(IntPtr.Zero, GenericVerifyV2, new WinTrustData { FileInfo = file_info });
      }
      finally
      {
        // Releases the unmanaged copy of FilePath that StructureToPtr made; it has to run before
        // FreeHGlobal, or that string would leak.
        Marshal.DestroyStructure(file_info, typeof(WinTrustFileInfo));
        Marshal.FreeHGlobal(file_info);
      }
    }
  }

  #endregion Windows
}
