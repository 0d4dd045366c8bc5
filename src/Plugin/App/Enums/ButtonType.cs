/*
 * Kinds of key that ButtonData can describe.
 */
namespace Plugin.App.Enums {
    public enum ButtonType {
        Num,
        Separation,
        Clear
    }
}
