/// <summary>
/// Lock colors; SSService sends the member name as text, so renaming a member changes what the
/// server receives.
/// </summary>
public enum MSLockColor {
    White,
    Red,    
    Green,
    Blue,
    Purple,
    Yellow
}
