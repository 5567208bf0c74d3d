/*
 * Edits general preferences: time format, date format, language, dark theme and cloud mode.
 * `Initialize` loads current values into the backing fields directly, so change handlers do not
 * write them back, then raises notifications. Time and date format changes are saved as soon as
 * they are selected. A language change swaps the culture and re-navigates to rebuild the shell.
 * Turning cloud on checks stored credentials, and Save logs in and loads limits. The view model
 * subscribes to `CloudCredentialsValidEvent` at construction and unsubscribes in `Destroy`.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using Acr.UserDialogs;
using ControllerApp.Constants;
using ControllerApp.Events;
using ControllerApp.Exceptions;
using ControllerApp.Extensions;
using ControllerApp.Interfaces;
using ControllerApp.Interfaces.Limits;
using ControllerApp.Interfaces.Storage;
using ControllerApp.Resources;
using ControllerApp.Services.LimitsImplementation;
using ControllerApp.ViewModels.Base;
using ControllerSubModule.WebApi;
using Prism.Commands;
using Prism.Events;
using Prism.Navigation;
using Prism.Services;
using XamBasePacket.Helpers;
using SqLite = ControllerApp.Interfaces.SqLite;
using Xamarin.Forms;

namespace ControllerApp.ViewModels.Settings
{
	public class BasicSettingsPageViewModel : BaseTabbedViewModel, IDestructible
	{
		protected readonly INavigationService NavigationService;
		protected readonly IPageDialogService PageDialogService;
		protected readonly IWebApiService WebApiService;
		protected readonly IAppSettingsService AppSettingsService;
		protected readonly IApiEvvirenLimitsProvider LimitsProvider;
		protected readonly SqLite.IEvvirenDbContextFactory ContextFactory;
		protected readonly IEventAggregator EventAggregator;

		public BasicSettingsPageViewModel(INavigationService navigationService,
			IPageDialogService pageDialog,
			IWebApiService webApiService,
			IAppSettingsService appSettingsService,
			IApiEvvirenLimitsProvider limitsProvider,
			SqLite.IEvvirenDbContextFactory contextFactory,
			IEventAggregator eventAggregator,
			IUserDialogs dialogs) : base(dialogs)
		{
			NavigationService = navigationService;
			PageDialogService = pageDialog;
			WebApiService = webApiService;
			AppSettingsService = appSettingsService;
			LimitsProvider = limitsProvider;
			ContextFactory = contextFactory;
			EventAggregator = eventAggregator;
			// Defaults before `Initialize` runs: "24H", the first time zone and "dd.MM.yyyy". They
			// are set on the fields so no change handler writes them to settings.
			_selectedTimeFormat = TimeFormats.FirstOrDefault();
			_selectedTimeZone = TimeZones.FirstOrDefault();
			_selectedDateFormat = DateFormats.FirstOrDefault();
			RaisePropertyChanged(nameof(SelectedDateFormat));
			RaisePropertyChanged(nameof(SelectedTimeFormat));
			RaisePropertyChanged(nameof(SelectedTimeZone));
			// Display names come from `FormatLanguage`, so later lookups compare
			// `SelectedLanguage` to `NativeName` ignoring case, which absorbs the capitalised
			// first letter.
			Languages = Constants.Constants.SupportedCultures.Select(FormatLanguage).ToList();
			// Paired with the unsubscribe in `Destroy`.
			EventAggregator.GetEvent<CloudCredentialsValidEvent>().Subscribe(OnCredentialsEntered);
		}

		#region -- Save public properties --
		private DelegateCommand _saveCommand;
		public DelegateCommand SaveCommand =>
			_saveCommand ??= new DelegateCommand(OnSave, () => !IsBusy)
				.ObservesProperty(() => IsBusy);

		/// <summary>
		/// Writes time format, date format and cloud flag. In cloud mode it logs in with the stored
		/// URL, email and password; on accepted auth it saves credentials and initialises limits,
		/// otherwise it switches cloud off in both settings and the property.
		/// </summary>
		private async void OnSave()
		{
			try
			{
				LogMethodStarted(nameof(OnSave));
				ShowLoader();
				if (!IsModelValid(true))
				{
					return;
				}
				// "24H" matches "24h" case-insensitively and maps to "HH:mm"; any other selection,
				// such as "12H", maps to "hh:mm".
				AppSettingsService.TimeFormat = SelectedTimeFormat.Equals("24h", StringComparison.OrdinalIgnoreCase) ? "HH:mm" : "hh:mm";
				AppSettingsService.DateFormat = SelectedDateFormat;
				AppSettingsService.IsCloud = IsCloud;
				if (IsCloud)
				{
					var response = await TaskWrapperHelper.WrapTaskWithApiResponse(WebApiService.Login(
						AppSettingsService.WebApiUrl,
						await AppSettingsService.GetCloudEmail(),
						await AppSettingsService.GetCloudPassword()),
						this, true);
					if (AuthHelper.HandleAuthResponse(response.Content, PageDialogService))
					{
						await AppSettingsService.SaveCredentials(response);
						await using var context = ContextFactory.CreateEvvirenDbContext();
						await LimitsHelper.InitLimits(context, LimitsProvider);
						await PageDialogService.DisplayAlertAsync(Resources.AppResource.Success, null, Resources.AppResource.Ok);
					}
					else
					{
						// Setting `IsCloud` to false never triggers `CloudEnabling`, so this
						// cannot start another credential check.
						AppSettingsService.IsCloud = IsCloud = false;
					}
				}
				if (!AppSettingsService.CurrentCulture.NativeName.Equals(SelectedLanguage, StringComparison.OrdinalIgnoreCase))
				{
					AppSettingsService.CurrentCulture =
						Constants.Constants.SupportedCultures.Find(x =>
							x.NativeName.Equals(SelectedLanguage,
								StringComparison.OrdinalIgnoreCase));
					// An absolute Prism URI (leading "/") resets the navigation stack, so the
					// pages are rebuilt and pick up the newly selected culture.
					await NavigationService.NavigateAsync($"/MainPage?activePage={AppResource.Settings}/NavigationPage/SettingsTabbedPage");
				}
			}
			catch (Exception e)
			{
				LogError(e, nameof(OnSave));
			}
			finally
			{
				HideLoader();
				LogMethodEnded(nameof(OnSave));
			}
		}
		#endregion -- Save public properties --


		#region -- Time format public properties --
		/// <summary>
		/// A new list is built on every read.
		/// </summary>
		public List<string> TimeFormats => new() { "24H", "12H" };

		private string _selectedTimeFormat;
		public string SelectedTimeFormat
		{
			get => _selectedTimeFormat;
			// Prism's `SetProperty` runs the callback only when the value actually changes.
			set => SetProperty(ref _selectedTimeFormat, value, OnSelectedTimeFormatChanged);
		}

		private void OnSelectedTimeFormatChanged()
		{
			if (!string.IsNullOrEmpty(SelectedTimeFormat))
			{
				// Saved immediately on selection; null or empty selections are ignored.
				AppSettingsService.TimeFormat = SelectedTimeFormat.Equals("24h", StringComparison.OrdinalIgnoreCase) ? "HH:mm" : "hh:mm";
			}
		}
		#endregion -- Time format public properties --

		#region -- Time zone public properties --
		public List<string> TimeZones => new() { "GMT +03.00 Kyiv", "GMT +04.00 Moscow" };

		private string _selectedTimeZone;
		public string SelectedTimeZone
		{
			get => _selectedTimeZone;
			set => SetProperty(ref _selectedTimeZone, value, OnSelectedTimeZoneChanged);
		}

		private void OnSelectedTimeZoneChanged()
		{

		}
		#endregion -- Time zone public properties --

		#region -- Language public properties --
		private List<string> _languages;
		public List<string> Languages
		{
			get => _languages;
			set => SetProperty(ref _languages, value);
		}

		private string _selectedLanguage;
		public string SelectedLanguage
		{
			get => _selectedLanguage;
			set => SetProperty(ref _selectedLanguage, value, OnSelectedLanguageChanged);
		}

		/// <summary>
		/// The `IsBusy` check skips changes made while `Initialize` or a previous language switch
		/// is running, so navigation is not started twice. A selection equal to the current
		/// culture's name does nothing.
		/// </summary>
		private async void OnSelectedLanguageChanged()
		{
			if (string.IsNullOrEmpty(SelectedLanguage))
			{
				return;
			}
			if (IsBusy)
			{
				return;
			}
			try
			{
				IsBusy = true;
				if (AppSettingsService.CurrentCulture.NativeName.Equals(SelectedLanguage,
					StringComparison.OrdinalIgnoreCase))
				{
					return;
				}

				AppSettingsService.CurrentCulture =
					Constants.Constants.SupportedCultures.Find(x =>
						x.NativeName.Equals(SelectedLanguage,
							StringComparison.OrdinalIgnoreCase));
				if (Device.RuntimePlatform == Device.iOS)
				{
					await Task.Delay(500);
				}
				await NavigationService.NavigateAsync($"/MainPage?activePage={AppResource.Settings}/NavigationPage/SettingsTabbedPage");
			}
			finally
			{
				IsBusy = false;
			}
		}
		#endregion -- Language public properties --


		#region -- Date format public properties --
		public List<string> DateFormats => new() { "dd.MM.yyyy", "MM-dd-yyyy", "dd-MM-yyyy", "dd/MM/yyyy", "MM/dd/yyyy" };

		private string _selectedDateFormat;
		public string SelectedDateFormat
		{
			get => _selectedDateFormat;
			set => SetProperty(ref _selectedDateFormat, value, OnSelectedDateFormatChanged);
		}

		private void OnSelectedDateFormatChanged()
		{
			if (!string.IsNullOrEmpty(SelectedDateFormat))
			{
				AppSettingsService.DateFormat = SelectedDateFormat;
			}
		}
		#endregion -- Date format public properties --

		#region -- IsCloud public properties --
		private bool _isCloud;
		public bool IsCloud
		{
			get => _isCloud;
			set
			{
				// Computed before `SetProperty`, because afterwards `_isCloud` already equals
				// `value`. It is true only on a false-to-true change, so setting true twice checks
				// credentials once.
				var needEnabling = value && !_isCloud;
				SetProperty(ref _isCloud, value);
				if (needEnabling)
				{
					// Not awaited: the check runs in the background and may set `IsCloud` back to
					// false later.
					CloudEnabling();
				}
			}
		}

		private bool _useDarkMode;

		public bool UseDarkMode
		{
			get => _useDarkMode;
			// The theme switches at once through `Application.Current.UserAppTheme` whenever the
			// value changes.
			set => SetProperty(ref _useDarkMode,
				value,
				() => { Application.Current.UserAppTheme = UseDarkMode ? OSAppTheme.Dark : OSAppTheme.Light;},
				nameof(UseDarkMode));
		}

		/// <summary>
		/// Goes through the property setter, so a `true` from the event still triggers the
		/// credential check.
		/// </summary>
		protected virtual void OnCredentialsEntered(bool isCloud)
		{
			IsCloud = isCloud;
		}

		/// <summary>
		/// Checks URL, then email, then password, stopping at the first empty one. If any is
		/// missing, cloud mode is turned back off and the user is told credentials are required.
		/// </summary>
		private async void CloudEnabling()
		{
			try
			{
				LogMethodStarted(nameof(CloudEnabling));
				var invalidCredentials = false;
				if (string.IsNullOrEmpty(AppSettingsService.WebApiUrl))
				{
					invalidCredentials = true;
				}
				if (!invalidCredentials)
				{
					invalidCredentials = string.IsNullOrEmpty(await AppSettingsService.GetCloudEmail());
				}
				if (!invalidCredentials)
				{
					invalidCredentials = string.IsNullOrEmpty(await AppSettingsService.GetCloudPassword()); 
				}
				if (invalidCredentials)
				{
					IsCloud = false;
					await PageDialogService.DisplayAlertAsync(Resources.AppResource.Error,
						Resources.ValidationResource.CloudCredentialReq, Resources.AppResource.Ok);
				}
			}
			catch (Exception e)
			{
				LogError(e, nameof(CloudEnabling));
			}
			finally
			{
				LogMethodEnded(nameof(CloudEnabling));
			}
		}
		#endregion -- IsCloud public properties --
		/// <summary>
		/// `IsBusy` stays true while fields are loaded, which keeps `OnSelectedLanguageChanged`
		/// from acting. The time format maps exactly "HH:mm" to "24H" and anything else to "12H".
		/// `base.Initialize` runs after the `finally`.
		/// </summary>
		public override void Initialize(INavigationParameters parameters)
		{
			try
			{
				LogMethodStarted(nameof(Initialize));
				IsBusy = true;
				_isCloud = AppSettingsService.IsCloud;
				_selectedTimeFormat = AppSettingsService.TimeFormat.Equals("HH:mm") ? "24H" : "12H";
				_selectedDateFormat = AppSettingsService.DateFormat;
				_selectedLanguage = FormatLanguage(AppSettingsService.CurrentCulture);
				RaisePropertyChanged(nameof(SelectedLanguage));
				RaisePropertyChanged(nameof(SelectedDateFormat));
				RaisePropertyChanged(nameof(SelectedTimeFormat));
				RaisePropertyChanged(nameof(IsCloud));
				_useDarkMode = Application.Current.UserAppTheme == OSAppTheme.Dark;
				RaisePropertyChanged(nameof(UseDarkMode));
			}
			finally
			{
				IsBusy = false;
				LogMethodEnded(nameof(Initialize));
			}

			base.Initialize(parameters);
		}
		/// <summary>
		/// Uses the culture's native name with its first letter upper-cased; this is the same form
		/// used in `Languages` and compared in `OnSave`.
		/// </summary>
		private string FormatLanguage(CultureInfo culture)
		{
			return culture.NativeName.FirstLetterToUpperCaseOrConvertNullToEmptyString();
		}

		/// <summary>
		/// The alert is fired without awaiting; a null message shows the unknown-error text.
		/// </summary>
		public override void DisplayError(string error)
		{
			base.DisplayError(error);
			PageDialogService.DisplayAlertAsync(Resources.AppResource.Waring,
				error ?? ControllerSubModule.Resources.ErrorResource.UnknownError,
				Resources.AppResource.Ok);
		}

		/// <summary>
		/// Unsubscribes so the aggregator stops calling `OnCredentialsEntered` on this view model
		/// after its page is destroyed.
		/// </summary>
		public void Destroy()
		{
			EventAggregator.GetEvent<CloudCredentialsValidEvent>().Unsubscribe(OnCredentialsEntered);
		}
	}
}
