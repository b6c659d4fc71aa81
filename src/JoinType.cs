/// <summary>Called internally, when joining a room. Affects join-filtering.</summary>
internal enum JoinType { CreateGame, JoinGame, JoinRandomGame, JoinOrCreateOnDemand }
