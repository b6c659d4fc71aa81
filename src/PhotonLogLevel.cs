/// <summary>Affects the amount of log output from PUN.</summary>
/// <remarks>
/// To simplify debugging, PhotonNetwork.logLevel can be adjusted.
/// The Inspector has a setting for it as well.
/// More logging will mean less performance and should be done only when needed.
/// </remarks>
public enum PhotonLogLevel
{
    /// <summary>Only errors and serious warnings will get logged. This is the default. Use this when releasing your app.</summary>
    ErrorsOnly,

    /// <summary>Information about the connection status and most major operations are logged. This can be useful during development.</summary>
    Informational,

    /// <summary>This will log almost everything. Not usable for release, but very useful while developing.</summary>
    Full
}
