public enum InitSceneState
{
    DownloadBundles,
    ConnectPhoton,
}
