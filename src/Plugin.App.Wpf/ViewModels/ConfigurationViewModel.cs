/*
 * Backs a settings screen where a host, port and debug flag are edited, read from and written
 * through a configuration service. The constructor builds a load command and a save command and
 * starts the load at once. Load copies the stored values into reactive properties on the UI
 * scheduler. Save builds a configuration from the current properties and resolves a client from
 * the shared plugin container with it. It persists the configuration only if the client's
 * information call returns no error, then reports success and closes the hosting window; any
 * exception is logged and shown instead.
 */
using System;
using System.Globalization;
using System.Reactive;
using System.Reactive.Disposables;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using Autofac;
using Autofac.Core;
using Newtonsoft.Json;
using Plugin.Sdk.Wpf.Interfaces;
using ReactiveUI;
using Serilog;
using Plugin.Sdk.Extensions;
using Plugin.Sdk.Services;
using Plugin.Sdk.Wpf;
using Plugin.Sdk.Wpf.ViewModels;
using ReactiveUI.SourceGenerators;
using Resto.Front.Api;
using Resto.Front.Api.Exceptions;
using System.Reactive.Linq;
using System.Windows.Threading;
using Resto.Front.Api.UI;

namespace Plugin.App.Wpf.ViewModels
{
    public partial class ConfigurationViewModel: ReactiveObject, IRoutableViewModel
    {
        private readonly IDialogService _dialogService;
        private readonly IOperationService _operationService;
        private readonly ReactiveCommand<Unit, Unit> _loadCommand;
        private readonly ReactiveCommand<Unit, Unit> _saveCommand;
        private readonly BaseConfigurationService<Clients.NGenius.Models.NGeniusConfiguration> _configurationService;
        private readonly ILogger _logger;
        
        /// <summary>
        /// Holds both commands through DisposeWith, so disposing this one object releases them
        /// together.
        /// </summary>
        private readonly CompositeDisposable _disposable = new CompositeDisposable();

        [Reactive] public partial IViewManager ViewManager { get; set; }
        /// <summary>
        /// Server and Port are kept as strings so they bind directly to text boxes; Port becomes an
        /// integer only when Save runs.
        /// </summary>
        [Reactive] public partial string Server { get; set; }
        [Reactive] public partial string Port { get; set; }
        [Reactive] public partial bool Debug { get; set; }

        public ConfigurationViewModel(ILogger logger,
            IScreen screen,
            IViewManager viewManager,
            IOperationService operationService,
            IDialogService dialogService, 
            BaseConfigurationService<Clients.NGenius.Models.NGeniusConfiguration> configurationService)
        {
            _logger = logger;
            _operationService = operationService;
            _configurationService = configurationService;
            _dialogService = dialogService;
            this.ViewManager = viewManager;
            this.HostScreen = screen;
            
            _loadCommand = ReactiveCommand.CreateFromObservable(Load).DisposeWith(_disposable);
            _saveCommand = ReactiveCommand.CreateFromObservable(Save).DisposeWith(_disposable);

            // Fires the load without awaiting it, so the constructor returns before the fields are
            // filled; they update later through change notification.
            _loadCommand.Execute().RunAsync(CancellationToken.None);
            
        }
        
        private IObservable<Unit> Save()
        {
            // StartNew moves the client call and persistence onto a worker thread; because the
            // body catches every exception, the command's observable always completes instead of
            // faulting.
            return Observable.StartAsync(() => Task.Factory.StartNew(() =>
            {
                var configuration = new Clients.NGenius.Models.NGeniusConfiguration
                {
                    Debug = Debug,
                    Host = Server,
                    Port = Port.ToInt(CultureInfo.CurrentCulture),
                };
                
                // Resolves a client with the unsaved values passed as a named "configuration"
                // constructor argument, so the check runs against what was typed rather than what
                // is stored; the name must match the client's constructor parameter.
                var client = Plugin.Sdk.Wpf.PluginContext.Container.Resolve<Clients.NGenius.Interfaces.INGeniusClient>(new NamedParameter("configuration", configuration));

                try
                {
                    var (serverInformation, errorMessage) = client.GetInformation();
                    if (errorMessage != null)
                    {
                        // Turns the returned error into an exception so a reported error and a
                        // thrown error both end in the same catch block.
                        throw new ArgumentException(errorMessage.Message);
                    }

                    _logger.Warning($"POS merchant name: {serverInformation.MerchantName}");
                    // Reached only after a successful information call, so failed settings are
                    // never persisted.
                    _configurationService.Save(configuration);
                    _dialogService.ShowNotification("setup completed successfully".ToUpper(),
                        "You can now use all the features of the N-Genius plugin",
                        "ok".ToUpper());
                    
                    // Save runs on a worker thread, so closing is marshalled to the window's
                    // dispatcher; Invoke waits until the close has run.
                    _dispatcher.Invoke(DispatcherPriority.Send, (Action)OnCloseHandler);
                }
                catch (Exception ex)
                {
                    // On failure nothing is saved and the window stays open, letting the user
                    // correct the values and retry.
                    _logger.Error(ex, ex.Message);
                    _dialogService.ShowNotification("error".ToUpper(),
                        $"N-Genius plugin is not activated. Go back to the previous step and check if the data entered is correct.\r\n{ex.Message}",
                        "back".ToUpper());
                }
            }));
        }
        
        private IObservable<Unit> Load()
        {
            // Runs on RxApp.MainThreadScheduler so the property setters below raise change
            // notifications on the UI thread the bindings use.
            return Observable.Start(() =>
            {
                var configuration = _configurationService.Load();

                this.Server = configuration.Host;
                this.Port = configuration.Port.ToString();
                this.Debug = configuration.Debug;
            }, RxApp.MainThreadScheduler);
        }
        
        public ICommand SaveCommand => _saveCommand;
        
        public string UrlPathSegment { get; }

        public IScreen HostScreen { get; }

        /// <summary>
        /// Dispatcher of the window that hosts this screen, read each time Save needs it.
        /// </summary>
        private Dispatcher _dispatcher => (HostScreen as AppRouterScreen).View.Dispatcher;

        private void OnCloseHandler()
        {
            (HostScreen as AppRouterScreen)?.View.Close();
        }
    }
}
