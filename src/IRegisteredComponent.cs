using System;


/// <summary>
/// Interface used in PhotonView.OnReceievedRpc() to identify components that could accept RPCs.
/// </summary>
public interface IRegisteredComponent
{
    /// <summary>
    /// Asks an implementing type to return the "base type" so RPC-reception knows the least-specific allowed type in the inheritance tree.
    /// </summary>
    /// <returns></returns>
    Type GetRegisteredComponentBaseClassType();
}
