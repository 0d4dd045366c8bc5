/*
 * Declares a client whose information call returns server details paired with an optional error.
 */
using Clients.NGenius.Models;

namespace Clients.NGenius.Interfaces {
    public interface INGeniusClient {
        (ServerInformation serverInformation, ErrorMessage? errorMessage) GetInformation();
    }
}
