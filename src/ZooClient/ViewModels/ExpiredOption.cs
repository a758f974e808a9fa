namespace ZooClient.ViewModels
{
  /// <summary>
  /// The licensing script depends on the value being 0 for Cancel, otherwise
  /// the same as the Rhino version.
  /// </summary>
  public enum ExpiredOption
  {
    /// <summary>
    /// A script reads these numbers, so Cancel must stay 0.
    /// </summary>
    Cancel = 0,
    Buy = 1,
    EnterLicense = 2,
    UseZoo = 3,
    Continue = 4,
  }
}
