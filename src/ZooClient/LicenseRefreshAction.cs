namespace ZooClient
{
  /// <summary>
  /// What the service tells the client to do with its licence. Refresh comes first, so a response
  /// that names no action means refresh.
  /// </summary>
  enum LicenseRefreshAction
  {
    Refresh,
    Revoke
  }
}
