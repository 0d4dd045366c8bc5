/*
 * Asks the terminal for its information with a plain HTTP GET to host:port/information. Every
 * outcome comes back as a tuple instead of an exception: either the parsed ServerInformation with
 * a null error, or a null result with an ErrorMessage. With Debug set, the URL and each answer
 * body are logged through Serilog.
 */
using System;
using System.IO;
using System.Net;
using Clients.NGenius.Interfaces;
using Clients.NGenius.Models;
using Newtonsoft.Json;
using Serilog;

namespace Clients.NGenius.Services {
    public class NGeniusClient : INGeniusClient {
        private readonly NGeniusConfiguration _configuration;
        private readonly ILogger              _logger;

        public NGeniusClient(NGeniusConfiguration configuration, ILogger logger) {
            _configuration = configuration;
            _logger        = logger;
        }

        public (ServerInformation serverInformation, ErrorMessage? errorMessage) GetInformation() {
            var url = $"http://{_configuration.Host}:{_configuration.Port}/information";
            try {
                if (_configuration.Debug) { _logger.Information("N-Genius request: GET {url}", url); }
                using var client = new WebClient();
                var answer = client.DownloadString(url);
                if (_configuration.Debug) { _logger.Information("N-Genius answer: {answer}", answer); }
                return (JsonConvert.DeserializeObject<ServerInformation>(answer)!, null);
            } catch (WebException e) when (e.Response is HttpWebResponse response) {
                using var reader = new StreamReader(response.GetResponseStream());
                var answer = reader.ReadToEnd();
                if (_configuration.Debug) { _logger.Information("N-Genius answer {status}: {answer}", (int)response.StatusCode, answer); }
                ErrorMessage? errorMessage = null;
                try { errorMessage = JsonConvert.DeserializeObject<ErrorMessage>(answer); } catch (JsonException) { }
                return (null!, errorMessage ?? new ErrorMessage { Message = e.Message });
            } catch (Exception e) {
                return (null!, new ErrorMessage { Message = e.Message });
            }
        }
    }
}
