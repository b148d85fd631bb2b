/*
 * Backs the issue-area settings screen. LoadConfigCommand copies the stored configuration into
 * reactive properties. The user then edits a manual address list and the toggles, and
 * SaveConfigCommand writes a new configuration built from those properties and closes the window.
 * Turning AutoIpsEnabled on, including when a saved true value is loaded, starts
 * FindAvailableIpsCommand, which runs the detection service in a background task and replaces
 * AutoIpCollection with its result. Background work reaches the view through the Dispatcher of the
 * host screen's view, and every command's errors go to the logger.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reactive;
using System.Reactive.Concurrency;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Threading;
using System.Threading.Tasks;
using DynamicData.Binding;
using Plugin.App.Interfaces;
using Plugin.App.Models;
using Plugin.Sdk.Services;
using Plugin.Sdk.Wpf.Interfaces;
using Plugin.Sdk.Wpf.ViewModels;
using ReactiveUI;
using ReactiveUI.SourceGenerators;
using Resto.Front.Api.UI;
using Serilog;
using Splat;
using System.Net;
using System.Windows;
using System.Windows.Threading;

namespace Plugin.App.Wpf.ViewModels
{
    public partial class IssueAreaConfiguratorViewModel : ReactiveObject, IRoutableViewModel, IEnableLogger
    {
        #region Constructors

        /// <summary>
        /// Gates AddManualIpCommand: true only while ManualIp holds text that parses as an address
        /// and contains exactly three dots.
        /// </summary>
        public IObservable<bool> CanAddManualIpObservable { get; }
        private readonly CompositeDisposable _disposables;
        
        public IssueAreaConfiguratorViewModel(ILogger logger,
            BaseConfigurationService<IssueAreaConfig> configurationService,
            IScreen screen, IViewManager viewManager,
            IDialogService dialogService,
            IDetectionService detectionService)
        {
            HostScreen = screen;
            _configurationService = configurationService;
            ViewManager = viewManager;
            _dialogService = dialogService;
            _detectionService = detectionService;
            _logger = logger;

            ManualIp = string.Empty;
            AutoIpCollection = new ObservableCollection<string>();

            CanAddManualIpObservable = this.WhenAnyValue(x => x.ManualIp, 
                (manualIp) => 
                {
                    if (String.IsNullOrEmpty(manualIp))
                    {
                        return false;
                    }

                    if (!IPAddress.TryParse(manualIp, out _))
                    {
                        return false;
                    }
                    
                    // IPAddress.TryParse also accepts shortened forms such as "10.1", which it
                    // reads as 10.0.0.1. Counting three dots rejects those, so only full
                    // dotted-quad input enables adding.
                    if (manualIp.Count(c => c == '.') != 3)
                    {
                        return false;
                    }
                    
                    return true;
                });
            
            // LoadConfig has to run before the add and delete commands are used, because
            // ManualIpCollection is only created there.
            LoadConfigCommand = ReactiveCommand.CreateFromObservable(LoadConfig);
            SaveConfigCommand = ReactiveCommand.CreateFromObservable(SaveConfig);

            AddManualIpCommand = ReactiveCommand.Create(() =>
            {
                // Stores the parsed address's own text rather than the raw input. Clearing the box
                // then turns CanAddManualIpObservable false until a new valid address is typed.
                ManualIpCollection.Add(IPAddress.Parse(ManualIp).ToString());
                ManualIp = string.Empty;
            }, CanAddManualIpObservable);
            
            DeleteManualIpCommand = ReactiveCommand.Create<string>((ip) =>
            {
                // Removes the first entry equal to the passed string; an address that is not in
                // the list is ignored.
                ManualIpCollection.Remove(ip);
            });

            FindAvailableIpsCommand = ReactiveCommand.CreateFromObservable(FindAvailableIps);
            
            // Subscribing to ThrownExceptions keeps ReactiveUI from routing command failures to
            // its default handler, which rethrows them; here each failure is only logged, and the
            // subscriptions are held in _disposables.
            _disposables = new CompositeDisposable
            {
                LoadConfigCommand.ThrownExceptions
                    .Subscribe(ex => { _logger.Error(ex, ex.Message); }),
                SaveConfigCommand.ThrownExceptions
                    .Subscribe(ex => { _logger.Error(ex, ex.Message); }),
                AddManualIpCommand.ThrownExceptions
                    .Subscribe(ex => { _logger.Error(ex, ex.Message); }),
                DeleteManualIpCommand.ThrownExceptions
                    .Subscribe(ex => { _logger.Error(ex, ex.Message); }),
                FindAvailableIpsCommand.ThrownExceptions
                    .Subscribe(ex => { _logger.Error(ex, ex.Message); })
            };
            
            // Each change of AutoIpsEnabled to true starts a scan without waiting for it, and
            // LoadConfig setting a saved true value triggers it too. Turning the flag off leaves
            // AutoIpCollection as it is.
            this.WhenValueChanged(x => x.AutoIpsEnabled)
                .Subscribe(enabled =>
                {
                    if (enabled)
                    {
                        FindAvailableIpsCommand.Execute().RunAsync(CancellationToken.None);
                    }
                });
        }

        #endregion
        
        #region Subs 
        
        /// <summary>
        /// Ручной выбор адреса
        /// </summary>
        [Reactive]
        public partial string ManualIp { get; set; }

        [Reactive] 
        public partial ObservableCollection<string> ManualIpCollection { get; set; }

        [Reactive] 
        public partial ObservableCollection<string> AutoIpCollection { get; set; }

        [Reactive] 
        public partial bool AutoIpsEnabled { get; set; }

        [Reactive] 
        public partial bool HallEnabled { get; set; }
        
        [Reactive]
        public partial bool DeliveryEnabled { get; set; }

        #endregion
        
        #region Top control

        /// <summary>
        /// Used by background tasks to marshal dialogs and property updates onto the view's thread.
        /// It needs HostScreen to be an AppRouterScreen.
        /// </summary>
        public Dispatcher Dispatcher => (HostScreen as AppRouterScreen).View.Dispatcher;
        public string UrlPathSegment => "IssueAreaConfiguratorView";
        public IScreen HostScreen { get; }
        public IViewManager ViewManager { get; }
        
        #endregion

        #region Commands
        
        public ReactiveCommand<Unit, Unit> LoadConfigCommand { get; }
        public ReactiveCommand<Unit, Unit> SaveConfigCommand { get; }

        /// <summary>
        /// Each read of this property builds a new command that closes the host view.
        /// </summary>
        public ReactiveCommand<Unit, Unit> CloseCommand => ReactiveCommand.Create((HostScreen as AppRouterScreen).View.Close);
        
        public ReactiveCommand<Unit, Unit> AddManualIpCommand { get; }
        public ReactiveCommand<string, Unit> DeleteManualIpCommand { get; }
        public ReactiveCommand<Unit, Unit> FindAvailableIpsCommand { get; }
        
        #endregion

        #region Private methods
        
        public IObservable<Unit> FindAvailableIps()
        {
            // The detection call blocks while it pings and probes hosts, so it runs inside a
            // started task; the observable completes on the main-thread scheduler once that task
            // ends.
            return Observable.StartAsync(() => Task.Factory.StartNew(() =>
            {
                var platforms = _detectionService.GetPlatformIPList();

                if (platforms == null || !platforms.Any())
                {
                    // When nothing is found the user is told, and AutoIpCollection is still
                    // replaced below, with an empty list.
                    Dispatcher.Invoke(() =>
                    {
                        _dialogService.ShowNotification("ОШИБКА", "Не удалось обнаружить доступные платформы, проверьте подключение к интернету", "НАЗАД");
                    });
                }

                var autoIpList = platforms.Select(ip => ip.ToString()).ToList();
                
                
                Dispatcher.Invoke(() =>
                {
                    // Replacing the whole collection raises one change notification for the
                    // property, so bindings pick up the new list in a single step.
                    AutoIpCollection = new ObservableCollection<string>(autoIpList);
                });
            }), RxApp.MainThreadScheduler);
        }
        
        public IObservable<Unit> LoadConfig()
        {
            // Runs on the main-thread scheduler because these setters drive bindings and, for
            // AutoIpsEnabled, the scan subscription. The saved AutoIps are not copied here;
            // AutoIpCollection is filled only by a scan.
            return Observable.Start(() =>
            {
                _config = _configurationService.Get();
                HallEnabled = _config.HallEnabled;
                DeliveryEnabled = _config.DeliveryEnabled;
                AutoIpsEnabled = _config.AutoIpsEnabled;
                ManualIpCollection = new ObservableCollection<string>(_config.ManualIps);
            },RxApp.MainThreadScheduler);
        }

        public IObservable<Unit> SaveConfig()
        {
            return Observable.StartAsync(() => Task.Factory.StartNew(() =>
            {
                try
                {
                    // The AutoIps written here are whatever the last scan left in
                    // AutoIpCollection, or an empty list if no scan ran.
                    _configurationService
                        .Save(new IssueAreaConfig
                        {
                            AutoIps = AutoIpCollection.ToList(),
                            ManualIps = ManualIpCollection.ToList(),
                            AutoIpsEnabled = AutoIpsEnabled,
                            HallEnabled = HallEnabled,
                            DeliveryEnabled = DeliveryEnabled
                        });
                }
                catch (Exception ex)
                {
                    // On failure the user sees an error and the window stays open, because the
                    // return skips the success message and Close.
                    _logger?.Error(ex, "При сохранении настроек плагина произошел сбой: {exMessage}", ex.Message);
                    Dispatcher.Invoke(() =>
                    {
                        _dialogService.ShowNotification("ОШИБКА", "Не удалось активировать плагин", "НАЗАД");
                    });
                    return;
                }
                // Dispatcher.Invoke is synchronous, so the success notification call returns
                // before Close is dispatched.
                Dispatcher.Invoke(() =>
                {
                    _dialogService.ShowNotification("ПЛАГИН УСПЕШНО АКТИВИРОВАН", "Теперь вы можете использовать плагин", "ХОРОШО");
                });
                Dispatcher.Invoke(Close);
            }), RxApp.MainThreadScheduler);
        }
        
        private void Close()
        {
            (HostScreen as AppRouterScreen)?.View.Close();
        }
        
        #endregion

        #region Private readonly members

        private readonly IDialogService _dialogService;
        private readonly IDetectionService _detectionService;
        private readonly BaseConfigurationService<IssueAreaConfig> _configurationService;
        private readonly ILogger _logger;
        /// <summary>
        /// Set and read only in LoadConfig; SaveConfig builds a fresh IssueAreaConfig instead of
        /// changing this one.
        /// </summary>
        private IssueAreaConfig _config;

        #endregion
    }
}
