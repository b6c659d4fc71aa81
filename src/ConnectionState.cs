using UnityEngine;
using ExitGames.Client.Photon;


#if UNITY_EDITOR
using UnityEditor;
#endif


public enum ConnectionState
{
    Disconnected,
    Connecting,
    Connected,
    Disconnecting,
    InitializingApplication
}
