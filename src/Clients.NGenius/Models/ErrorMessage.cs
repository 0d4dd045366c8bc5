/*
 * Carries an error text, which defaults to empty rather than null.
 */
namespace Clients.NGenius.Models {
    public class ErrorMessage {
        public string Message { get; set; } = string.Empty;
    }
}
