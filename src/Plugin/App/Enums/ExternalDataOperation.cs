/*
 * Whether an OrderExternalData change adds or removes an entry.
 */
namespace Plugin.App.Enums {
    public enum ExternalDataOperation {
        Add,
        Remove
    }
}
