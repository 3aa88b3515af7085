/*
 * Drives the settings screen for the Master Delivery connection. The constructor starts a load
 * that reads the stored configuration on a worker task and fills the server, token, delivery
 * sources, status options and payment-type selections. The source list is edited only in memory
 * until save. Save builds a new configuration from the current values and checks it against the
 * service before storing it. On success it notifies the user and closes the host window; on any
 * exception it shows an error and logs it instead.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reactive.Threading.Tasks;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using Autofac;
using Client.MasterDelivery.Enums;
using Client.MasterDelivery.Interfaces;
using Client.MasterDelivery.Models;
using Plugin.App.Extensions;
using Plugin.App.Models;
using Plugin.Sdk.Services;
using Plugin.Sdk.Wpf;
using Plugin.Sdk.Wpf.Interfaces;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;
using Serilog;
using Resto.Front.Api;
using Resto.Front.Api.UI;
using Splat;

namespace Plugin.App.Wpf.ViewModels
{
	public class MasterDeliveryConfigurationViewModel : ReactiveObject, IRoutableViewModel, IEnableLogger
	{
		[Reactive]
		public IViewManager ViewManager { get; set; }
		[Reactive]
		public string Server { get; set; }
		[Reactive]
		public string Token { get; set; }
		[Reactive]
		public string DeliverySource { get; set; }
		[Reactive]
		public ObservableCollection<string> DeliveryOrderSource { get; set; }
		[Reactive]
		public ObservableCollection<PaymentType> PaymentTypes { get; set; }
		[Reactive]
		public ObservableCollection<CheckOrderStatusToSend> CheckOrderStatusToSends { get; set; }

		private readonly Serilog.ILogger _logger;
		private readonly BaseConfigurationService<MasterDeliveryConfig> _configurationService;
		private readonly IDialogService _dialogService;
		private readonly IOperationService _operationService;
		private readonly ReactiveCommand<Unit, Unit> _saveCommand;
		private readonly ReactiveCommand<Unit, Unit> _closeCommand;
		private readonly ReactiveCommand<Unit, Unit> _addDeliverySourceCommand;
		private readonly ReactiveCommand<string, Unit> _removeDeliverySourceCommand;
		private readonly ReactiveCommand<Unit, Unit> _loadCommand;
		public ICommand SaveCommand => _saveCommand;
		public ICommand CloseCommand => _closeCommand;

		public ICommand AddDeliverySourceCommand => _addDeliverySourceCommand;
		public ICommand RemoveDeliverySourceCommand => _removeDeliverySourceCommand;

		public string UrlPathSegment => "MasterDeliveryConfigurationView";
		public IScreen HostScreen { get; }

		/// <summary>
		/// Looked up on every access from the host screen's view, which must be an AppRouterScreen
		/// whose View is a DispatcherObject; used to reach the UI thread from the background save.
		/// </summary>
		private System.Windows.Threading.Dispatcher _dispatcher => ((System.Windows.Threading.DispatcherObject)(HostScreen as Sdk.Wpf.ViewModels.AppRouterScreen).View).Dispatcher;

		private readonly CompositeDisposable _disposable = new CompositeDisposable();
		public MasterDeliveryConfigurationViewModel(
			Serilog.ILogger logger,
			IScreen screen,
			IViewManager viewManager,
			IDialogService dialogService,
			IOperationService operationService,
			BaseConfigurationService<MasterDeliveryConfig> configurationService)
		{
			HostScreen = screen;
			_logger = logger;
			ViewManager = viewManager;
			_configurationService = configurationService;
			_dialogService = dialogService;
			_operationService = operationService;

			_loadCommand = ReactiveCommand.CreateFromObservable(Load).DisposeWith(_disposable);

			// Save stays disabled until both fields are non-empty; e.g. Server "x" with Token ""
			// keeps it off.
			_saveCommand = ReactiveCommand.CreateFromObservable(
				SaveConfiguration,
				this.WhenAnyValue(x => x.Server,
					x => x.Token,
					(server, token) => !string.IsNullOrEmpty(server) && !string.IsNullOrEmpty(token))).DisposeWith(_disposable);

			_closeCommand = ReactiveCommand.Create(((Window)(HostScreen as Sdk.Wpf.ViewModels.AppRouterScreen).View).Close).DisposeWith(_disposable);

			// Clearing DeliverySource after adding also disables this command until new text is
			// typed; the same text can be added more than once.
			_addDeliverySourceCommand = ReactiveCommand.Create(() =>
			{
				DeliveryOrderSource.Add(DeliverySource);
				DeliverySource = string.Empty;
			}, this.WhenAnyValue(x => x.DeliverySource).Select(x => !string.IsNullOrEmpty(x))).DisposeWith(_disposable);

			// Collection.Remove drops only the first matching entry, so one duplicate survives
			// each call.
			_removeDeliverySourceCommand = ReactiveCommand.Create((string s) => { DeliveryOrderSource.Remove(s); });

			// Started without awaiting, so the bound properties stay null until the load task
			// finishes.
			_loadCommand.Execute().RunAsync(System.Threading.CancellationToken.None);
		}

		/// <summary>
		/// Функция загрузки данных конфигурации
		/// </summary>
		private IObservable<Unit> Load()
		{
			// Runs on a thread-pool task, so the property setters below raise change notifications
			// from that thread.
			return Observable.StartAsync(() => Task.Factory.StartNew(() =>
			{
				var cnf = _configurationService.Get();

				Server = cnf.Server;
				Token = cnf.Token;
				DeliveryOrderSource = new ObservableCollection<string>(cnf.DeliverySources);
				CheckOrderStatusToSends = new ObservableCollection<CheckOrderStatusToSend>()
				{
					new CheckOrderStatusToSend{Status = SendOrderInStatus.created, Title = "Создан", IsChecked = false },
					new CheckOrderStatusToSend{Status = SendOrderInStatus.placed, Title = "Готовится", IsChecked = false },
				};

				// Checks the option matching the stored status; the stored status must be created
				// or placed, because SaveTask later reads back the first checked option.
				CheckOrderStatusToSends.FirstOrDefault(q => q.Status.Equals(cnf.SendOrderInStatus)).IsChecked = true;
				
				var paymentTypes = _operationService
					.GetPaymentTypes()
					.Select(x => new PaymentType(x))
					.ToList();
				// A type is selected when its Name appears in the stored list; e.g. a stored
				// ["Cash"] selects only the type named Cash.
				paymentTypes.ForEach(paymentType => paymentType.Selected = cnf.PaymentTypes.Any(name => name == paymentType.Name));
				PaymentTypes = new ObservableCollection<PaymentType>(paymentTypes);
			}));
		}

		/// <summary>
		/// Функция сохранения конфигурации
		/// </summary>
		private IObservable<Unit> SaveConfiguration()
		{
			return Observable.StartAsync(() => Task.Factory.StartNew(SaveTask));
		}

		private void SaveTask()
		{
			// Snapshot of the screen's current values; it is stored only if the checks below pass.
			var mdConfig = new MasterDeliveryConfig
			{
				Server = Server,
				Token = Token,
				DeliverySources = DeliveryOrderSource.ToList(),
				PaymentTypes = PaymentTypes.Where(pt => pt.Selected).Select(pt => pt.Name).ToList(),
				SendOrderInStatus = CheckOrderStatusToSends.FirstOrDefault(q => q.IsChecked).Status
			};

			try
			{
				// Resolves a client built from the entered values through the "configuration"
				// parameter, so the connection is tried before anything is saved.
				var mdClient = Sdk.Wpf.PluginContext.Container.Resolve<IMasterDeliveryClient>(new Autofac.NamedParameter("configuration", mdConfig));

				var place = _operationService.GetDepartmentId();
				var placeId = mdClient.GetPlaceId(place);

				// A null place id is treated as failure and goes to the catch path, so the
				// configuration is not saved.
				if (placeId == null) { throw new ArgumentNullException("PlaceId", ""); }

				_configurationService.Save(mdConfig);
				_dialogService.ShowNotification("Настройка завершена успешно".ToUpper(), "Теперь вы можете использовать возможности плагина Master Delivery", "хорошо".ToUpper());
				// Closing must happen on the UI thread because SaveTask runs on a worker task.
				_dispatcher.Invoke(() => (HostScreen as Sdk.Wpf.ViewModels.AppRouterScreen)?.View.Close());
			}
			catch (Exception exception)
			{
				_dialogService.ShowNotification(
					"Ошибка".ToUpper(),
					"Плагин Master Delivery не активирован. Вернитесь на\u00A0предыдущий шаг и проверьте корректность введенных данных.",
					"назад".ToUpper());
				_logger?.Error(exception, "При сохранении настроек плагина произошел сбой: {exMessage}", exception.Message);
			}
		}
	}
}
