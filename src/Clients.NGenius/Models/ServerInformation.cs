/*
 * Carries the merchant name reported by a server, which defaults to empty rather than null.
 */
namespace Clients.NGenius.Models {
    public class ServerInformation {
        public string MerchantName { get; set; } = string.Empty;
    }
}
