namespace MelmeTro.OdataOps.InstallLicenseResources {
  /// <summary>
  /// Looks up the localized text of a service message by its code, falling back to the given
  /// default message.
  /// </summary>
  internal interface IResourceMgr {
    string GetLocalizedString(string code, string defaultMessage);
  }
}
