using System.Runtime.Serialization;
using System.ServiceModel;

namespace ZooCommon
{
  /// <summary>
  /// Specifies the type of a license build together with a corresponding
  /// enumeration value.
  /// </summary>
  [DataContract]
  public enum LicenseBuildType
  {
    /// <summary>
    /// Explicit values spaced by 100, so any int cast to this type must match these numbers.
    /// </summary>
    [EnumMember]
    Unspecified = 0,
    [EnumMember]
    Release = 100,
    [EnumMember]
    Evaluation = 200,
    [EnumMember]
    Beta = 300
  }

  /// <summary>
  /// Specifies the type of a license node together with a corresponding
  /// enumeration value.
  /// </summary>
  [DataContract]
  public enum LicenseNodeType
  {
    /// <summary>
    /// Implicit values: Standalone is 0 and Network is 1.
    /// </summary>
    [EnumMember]
    Standalone,
    [EnumMember]
    Network
  }

  /// <summary>
  /// Specifies the type of a license state together with a corresponding
  /// enumeration value.
  /// </summary>
  [DataContract]
  public enum LicenseStateType
  {
    /// <summary>
    /// Members need [EnumMember] to be serialized by the data contract serializer, so new members
    /// need it too.
    /// </summary>
    [EnumMember]
    Available,
    [EnumMember]
    LoanedOut,
    [EnumMember]
    CheckedOut
  }
}
