/*
 * Drives ConfigurationViewModel, resolved with a null screen, the FrontHost as view manager and a
 * dialog stub that records notification titles. Saving is checked against a Terminal stub on a
 * free port, where it reports success and stores the port, and against a port nobody listens on,
 * where it reports ERROR and writes no file. Further tests check which thread sets the loaded
 * fields and how the client reports a non-JSON error page.
 */
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Net;
using System.Reactive.Concurrency;
using System.Text;
using System.Threading;
using Autofac;
using Clients.NGenius.Interfaces;
using Clients.NGenius.Models;
using NGenius.Terminal;
using Plugin.App.Wpf.ViewModels;
using Plugin.Sdk.Services;
using Plugin.Sdk.Wpf.Interfaces;
using ReactiveUI;
using Resto.Front.Api.UI;
using Xunit;

namespace Plugin.Tests
{
    public class ConfigurationViewModelTests : PluginTest
    {
        private readonly RecordingDialogService _dialog = new RecordingDialogService();
        private readonly ConfigurationViewModel _viewModel;

        public ConfigurationViewModelTests()
        {
            _viewModel = Resolve();
            // Loading fills the fields later, so each test waits up to 5 s for Port to be set
            // before using the view model.
            Assert.True(SpinWait.SpinUntil(() => _viewModel.Port is not null, 5000));
        }

        [Fact]
        public void Load_shows_localhost_8085_and_Save_against_the_terminal_saves_and_notifies_success()
        {
            Assert.Equal("localhost", _viewModel.Server);
            Assert.Equal("8085", _viewModel.Port);
            var port = FreePort();
            using (new Terminal(port, "Test merchant"))
            {
                _viewModel.Port = port.ToString();
                _viewModel.SaveCommand.Execute(null);

                // The notification arrives from another thread, so the test waits up to 10 s for a
                // title to appear in the blocking collection.
                Assert.True(_dialog.Titles.TryTake(out var title, 10000));
                Assert.Equal("SETUP COMPLETED SUCCESSFULLY", title);
            }

            Assert.Equal(port, Container.Resolve<BaseConfigurationService<NGeniusConfiguration>>().Load().Port);
        }

        [Fact]
        public void Load_sets_the_fields_on_the_main_thread()
        {
            var scheduler = RxApp.MainThreadScheduler;
            var mainThread = new HistoricalScheduler();
            // With a HistoricalScheduler as the main thread, nothing scheduled runs until Start,
            // which runs it on this test's thread. Exactly two PropertyChanged events, both raised
            // on this thread, are expected.
            RxApp.MainThreadScheduler = mainThread;
            try
            {
                var viewModel = Resolve();
                var threads = new ConcurrentQueue<int>();
                viewModel.PropertyChanged += (_, _) => threads.Enqueue(Environment.CurrentManagedThreadId);
                mainThread.Start();

                Assert.Equal("localhost", viewModel.Server);
                Assert.Equal(new[] { Environment.CurrentManagedThreadId, Environment.CurrentManagedThreadId }, threads);
            }
            finally
            {
                // The scheduler is static and shared across tests, so it is restored even when an
                // assert fails.
                RxApp.MainThreadScheduler = scheduler;
            }
        }

        [Fact]
        public void Save_against_a_closed_port_notifies_ERROR_and_saves_nothing()
        {
            _viewModel.Port = FreePort().ToString();
            _viewModel.SaveCommand.Execute(null);

            Assert.True(_dialog.Titles.TryTake(out var title, 10000));
            Assert.Equal("ERROR", title);
            Assert.False(File.Exists(Path.Combine(Host.ConfigsDirectoryPath, "n-genius_config.xml")));
        }

        [Fact]
        public void The_client_gives_the_status_when_the_error_page_is_not_json()
        {
            var port = FreePort();
            using var server = new HttpListener { Prefixes = { $"http://localhost:{port}/" } };
            server.Start();
            // Answers only the first request, with status 500 and an HTML body that the
            // ErrorMessage JSON parse rejects, so the client falls back to the WebException text.
            server.GetContextAsync().ContinueWith(request =>
            {
                request.Result.Response.StatusCode = 500;
                request.Result.Response.Close(Encoding.UTF8.GetBytes("<html>Internal Server Error</html>"), false);
            });
            var configuration = new NGeniusConfiguration { Host = "localhost", Port = port };

            // The NamedParameter replaces the client's constructor argument called configuration
            // with one that points at this listener.
            var (_, errorMessage) = Container.Resolve<INGeniusClient>(new NamedParameter("configuration", configuration)).GetInformation();

            Assert.Contains("(500)", errorMessage!.Message);
        }

        private ConfigurationViewModel Resolve() => Container.Resolve<ConfigurationViewModel>(
            new TypedParameter(typeof(IScreen), null),
            new TypedParameter(typeof(IViewManager), Host),
            new TypedParameter(typeof(IDialogService), _dialog));

        private sealed class RecordingDialogService : IDialogService
        {
            public readonly BlockingCollection<string> Titles = new BlockingCollection<string>();

            public void ShowNotification(string title, string message, string buttonText) => Titles.Add(title);
        }
    }
}
