/*
 * Supplies the PIN used to log in to the iiko front.
 */
namespace Plugin.Sdk.Interfaces {
    public interface IGeneralConstantsService {
        string IikoUserPin { get; }
    }
}
