using System;

namespace ZooCommon
{
  /// <summary>
  /// Specifies license capabilities supported by Zoo.
  /// </summary>
  [Flags]
  public enum LicenseCapabilities
  {
    /// <summary>
    /// Bits combine. For example, 0x1 | 0x4 = 5 means the license can be purchased and evaluated.
    /// </summary>
    NoCapabilities = 0,          //000
    CanBePurchased = 0x1,        //001
    CanBeSpecified = 0x2,        //010
    CanBeEvaluated = 0x4,        //100
    EvaluationIsExpired = 0x8   //1000
  }
}
