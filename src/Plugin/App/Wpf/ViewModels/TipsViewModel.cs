/*
 * Backs a keypad screen where the cashier enters the amount the guest hands over, and whatever
 * exceeds the order sum becomes the tip. The constructor reads the configuration and starts
 * LoadWindow. LoadWindow takes the UI culture from the terminal settings, builds the commands and
 * the button list, and subscribes so that every non-null InputValue change produces new Amount and
 * TipAmount texts. CanPay follows Amount, so PayCommand is enabled only while the amount covers
 * the order sum. PayContinue hands a positive tip to ITipsService.AddTipsInfo before closing the
 * window, while ExactAmountCommand closes it without recording a tip.
 */
#nullable enable

using System;
using System.Globalization;
using System.Linq;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reactive.Threading.Tasks;
using System.Threading;
using System.Windows.Threading;
using Clients.NGenius.Models;
using DynamicData.Binding;
using Plugin.App.Enums;
using Plugin.App.Interfaces;
using Plugin.App.Models;
using Plugin.Sdk.Extensions;
using Plugin.Sdk.Services;
using Plugin.Sdk.Wpf.ViewModels;
using ReactiveUI;
using ReactiveUI.SourceGenerators;
using Resto.Front.Api;
using Resto.Front.Api.Data.Orders;
using Serilog;
using Splat;
using ILogger = Serilog.ILogger;

namespace Plugin.App.Wpf.ViewModels {
    public partial class TipsViewModel : ReactiveObject, IRoutableViewModel, IEnableLogger {
        /// <summary>
        /// Terminal UI culture, assigned in LoadWindow; its decimal separator drives keypad input
        /// and parsing.
        /// </summary>
        private          CultureInfo?     _cultureInfo;
        private readonly CompositeDisposable      _disposables;
        private readonly ITipsService             _tipsService;
        private readonly IOperationService        _operationService;
        private readonly ILogger                  _logger;
        private readonly IOrder                   _order;
        /// <summary>
        /// Read once in the constructor; its Debug flag switches on the detailed input logs.
        /// </summary>
        private readonly NGeniusConfiguration     _configuration;

        [Reactive] public partial IObservableCollection<ButtonData> Buttons   { get; set; } = default!;
        [Reactive] public partial string                            Amount    { get; set; } = default!;
        [Reactive] public partial string                            TipAmount { get; set; } = default!;
        [Reactive] public partial string                            OrderSum  { get; set; } = default!;
        [Reactive] public partial string                            InputValue { get; set; } = default!;
        /// <summary>
        /// Tip derived in ChangeInputValue as the entered amount minus the order sum, never below
        /// zero.
        /// </summary>
        private           decimal                             _tipValue { get; set; } = default!;
        public            ReactiveCommand<ButtonData, Unit>   InsertDataCommand    { get; set; } = default!;
        public            ReactiveCommand<Unit, Unit>         ExactAmountCommand   { get; set; } = default!;
        public            ReactiveCommand<Unit, Unit>         PayCommand           { get; set; } = default!;
        private           ReactiveCommand<Unit, Unit> _loadWindowCommand           { get; set; } = default!;
        /// <summary>
        /// Built in LoadWindow from Amount before PayCommand is created, because PayCommand takes
        /// it as its canExecute.
        /// </summary>
        private           IObservable<bool>                   CanPay               { get; set; } = default!;

        public TipsViewModel(
            ILogger               logger,
            IScreen               screen,
            ITipsService          tipsService,
            IOperationService     operationService,
            IOrder                order,
            BaseConfigurationService<NGeniusConfiguration> configurationService
        ) {
            _disposables      = new CompositeDisposable();
            // Shows a zero tip formatted as currency until the first input arrives.
            TipAmount         = $"Tip: {0:C}";
            InputValue        = string.Empty;
            _logger           = logger;
            _operationService = operationService;
            HostScreen        = screen;
            _order            = order;
            _tipsService      = tipsService;
            _configuration    = configurationService.Get();
            _loadWindowCommand = ReactiveCommand.CreateFromObservable(LoadWindow)
                                                .DisposeWith(_disposables);
            // Execute returns a cold observable, so RunAsync subscribes to it to make loading
            // start; the constructor does not wait for loading to finish.
            _loadWindowCommand.Execute().RunAsync(CancellationToken.None);
        }

        /// <summary>
        /// Edits InputValue for one keypad press, taking the decimal separator from the terminal
        /// culture rather than from the button label.
        /// </summary>
        private IObservable<Unit> InsertData(ButtonData data) {
            return Observable.StartAsync(async () => {
                if (_configuration.Debug) { _logger.Information("Insert value: " + InputValue); }

                if (data.Type == ButtonType.Clear) { InputValue = string.Empty; }

                if (data.Type == ButtonType.Num) {
                    if (string.IsNullOrEmpty(InputValue)) {
                        InputValue += data.Content;
                    } else {
                        // Once a separator is present, a digit is accepted only while fewer than
                        // two decimals exist: 12,5 plus 3 gives 12,53, and a further digit is
                        // refused. char.Parse needs the separator to be a single character.
                        if (InputValue.Contains(_cultureInfo!.NumberFormat.NumberDecimalSeparator)) {
                            if (InputValue.Split(char.Parse(_cultureInfo.NumberFormat.NumberDecimalSeparator))[1].Length < 2) {
                                InputValue += data.Content;
                            }
                        } else {
                            // Without a separator a leading zero is replaced, so 0 followed by 7
                            // gives 7 rather than 07.
                            if (InputValue.StartsWith("0")) {
                                InputValue = data.Content;
                            } else {
                                InputValue += data.Content;
                            }
                        }
                    }
                }

                if (data.Type == ButtonType.Separation) {
                    if (_configuration.Debug) {
                        _logger.Information($"before add separation char [{_cultureInfo!.NumberFormat.NumberDecimalSeparator}] value - {InputValue}");
                    }

                    // An empty input becomes 0 followed by the separator, and a non-empty one gets
                    // the separator appended once; further separator presses change nothing.
                    if (string.IsNullOrEmpty(InputValue)) {
                        if (!InputValue.Contains(_cultureInfo!.NumberFormat.NumberDecimalSeparator)) {
                            InputValue = "0" + _cultureInfo.NumberFormat.NumberDecimalSeparator;
                        }
                    } else {
                        if (!InputValue.Contains(_cultureInfo!.NumberFormat.NumberDecimalSeparator)) {
                            InputValue += _cultureInfo.NumberFormat.NumberDecimalSeparator;
                        }
                    }

                    if (_configuration.Debug) { _logger.Information($"after add separation char value - {InputValue}"); }
                }
            });
        }

        /// <summary>
        /// With a positive tip the window closes only if AddTipsInfo succeeds, so a failure keeps
        /// the screen open; with no tip it closes directly. For example, an order of 95 and an
        /// input of 100 store a tip of 5.
        /// </summary>
        private IObservable<Unit> PayContinue() {
            return Observable.StartAsync(async () => {
                if (_tipValue > 0) {
                    if (_tipsService.AddTipsInfo(_order.Id, _tipValue)) {
                        CloseWindow();
                    }
                } else {
                    CloseWindow();
                }
            });
        }

        /// <summary>
        /// Closes the screen without recording any tip.
        /// </summary>
        private IObservable<Unit> ExactAmount() {
            return Observable.StartAsync(async () => {
                CloseWindow();
            });
        }

        /// <summary>
        /// Runs the close on the dispatcher thread of the view, and does nothing if the host is not
        /// an AppRouterScreen.
        /// </summary>
        private void CloseWindow() {
            _dispatcher?.Invoke(() => (HostScreen as AppRouterScreen)?.View.Close());
        }

        /// <summary>
        /// Parses the input with the terminal culture and recomputes the display: an order of 95
        /// and an input of 100 give Amount 100 as currency and a tip of 5, while an input of 80
        /// gives a tip of 0.
        /// </summary>
        private void ChangeInputValue(string value) {
            var amount = value.ToDecimal(_cultureInfo!);
            Amount    = string.Format("{0:C}", amount);
            _tipValue = amount >= _order.ResultSum ? amount - _order.ResultSum : 0;
            TipAmount = $"Tip: {_tipValue:C}";
        }

        /// <summary>
        /// Runs through _loadWindowCommand from the constructor. CanPay is assigned before
        /// PayCommand is created, and the culture, the order texts and the buttons are set at the
        /// end.
        /// </summary>
        private IObservable<Unit> LoadWindow() {
            return Observable.StartAsync(
                async () => {
                    CanPay = this.WhenAnyValue(x => x.Amount, CoversOrderSum);
                    this.WhenAnyValue(vm => vm.InputValue)
                        .Where(q => q is not null)
                        .Subscribe(ChangeInputValue)
                        .DisposeWith(_disposables);
                    ExactAmountCommand = ReactiveCommand.CreateFromObservable(ExactAmount)
                                                        .DisposeWith(_disposables);
                    InsertDataCommand = ReactiveCommand.CreateFromObservable<ButtonData, Unit>(InsertData)
                                                       .DisposeWith(_disposables);
                    PayCommand = ReactiveCommand.CreateFromObservable(PayContinue, CanPay)
                                                .DisposeWith(_disposables);
                    // Subscribing to ThrownExceptions routes command failures to the log;
                    // unobserved ReactiveUI command exceptions would otherwise go to the default
                    // handler, which rethrows them.
                    _disposables.Add(ExactAmountCommand.ThrownExceptions.Subscribe(ExceptionLogging));
                    _disposables.Add(InsertDataCommand.ThrownExceptions.Subscribe(ExceptionLogging));
                    _disposables.Add(PayCommand.ThrownExceptions.Subscribe(ExceptionLogging));
                    _cultureInfo = _operationService.GetHostTerminalSettings().UICulture;
                    OrderSum     = $"Order: {_order.ResultSum:C}";
                    // Amount starts at the order sum, which matches the exact-amount case.
                    Amount       = $"{_order.ResultSum:C}";
                    // Twelve keys laid out as 1 to 9, separator, 0 and clear; for the separator
                    // key only its Type affects the inserted character.
                    Buttons = new ObservableCollectionExtended<ButtonData>() {
                        new ButtonData {
                            Content = "1",
                            IsClean = false,
                            Type    = ButtonType.Num
                        },
                        new ButtonData {
                            Content = "2",
                            IsClean = false,
                            Type    = ButtonType.Num
                        },
                        new ButtonData {
                            Content = "3",
                            IsClean = false,
                            Type    = ButtonType.Num
                        },
                        new ButtonData {
                            Content = "4",
                            IsClean = false,
                            Type    = ButtonType.Num
                        },
                        new ButtonData {
                            Content = "5",
                            IsClean = false,
                            Type    = ButtonType.Num
                        },
                        new ButtonData {
                            Content = "6",
                            IsClean = false,
                            Type    = ButtonType.Num
                        },
                        new ButtonData {
                            Content = "7",
                            IsClean = false,
                            Type    = ButtonType.Num
                        },
                        new ButtonData {
                            Content = "8",
                            IsClean = false,
                            Type    = ButtonType.Num
                        },
                        new ButtonData {
                            Content = "9",
                            IsClean = false,
                            Type    = ButtonType.Num
                        },
                        new ButtonData {
                            Content = ",",
                            IsClean = false,
                            Type    = ButtonType.Separation
                        },
                        new ButtonData {
                            Content = "0",
                            IsClean = false,
                            Type    = ButtonType.Num
                        },
                        new ButtonData {
                            Content = "X",
                            IsClean = true,
                            Type    = ButtonType.Clear
                        }
                    };
                }
            );
        }

        /// <summary>
        /// Shared sink for exceptions thrown by the three commands.
        /// </summary>
        private void ExceptionLogging(Exception ex) {
            _logger.Warning(ex, "{e}", ex.Message);
        }

        /// <summary>
        /// Feeds CanPay and is true when the parsed amount is at least the order sum; against an
        /// order of 95, an amount of 100 gives true and 90 gives false.
        /// </summary>
        private bool CoversOrderSum(string arg) {
            var amount = arg.ToDecimal(_cultureInfo!);
            if (_configuration.Debug) {
                _logger.Information($"\r\nValue source amount: {arg} \r\n"
                                  + $"Value convert amount: {amount}\r\n"
                                  + $"Value order sum: {_order.ResultSum}");
            }

            return amount >= _order.ResultSum;
        }

        /// <summary>
        /// Route segment that identifies this view model to the ReactiveUI router.
        /// </summary>
        public string             UrlPathSegment => "TipsViewModel";
        public IScreen            HostScreen     { get; set; }
        /// <summary>
        /// Null when the host is not an AppRouterScreen, which makes CloseWindow do nothing.
        /// </summary>
        private Dispatcher? _dispatcher => (HostScreen as AppRouterScreen)?.View.Dispatcher;
    }
}
