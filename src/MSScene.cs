/// <summary>
/// Identifies the game's scenes; Init is the zero value.
/// </summary>
public enum MSScene {
    Init,
    Login,
    Menu,
    Battle
}
