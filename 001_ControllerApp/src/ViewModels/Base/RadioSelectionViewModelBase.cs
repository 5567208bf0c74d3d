/*
 * Builds a single-choice list from every value of enum T and hands the chosen item back to the
 * previous page. On navigation, OnNavigatedTo reads the optional title and subtitle, maps each
 * enum value to a T1 item through AutoMapper, and may preselect one from a parameter keyed by the
 * enum's type name. Setting SelectedType flags the matching item's IsSelected and clears the rest.
 * SelectTypeCommand navigates back with the selected item and is disabled while IsBusy is true.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Xamarin.Forms;
using Acr.UserDialogs;
using AutoMapper;
using Prism.Commands;
using Prism.Navigation;
using ControllerApp.Models;


#endregion

namespace ControllerApp.ViewModels.Base
{
    public class RadioSelectionViewModelBase<T, T1> : EvvirenViewModelBase where T : Enum where T1 : BaseTypeBindableBase<T>
    {
        protected readonly INavigationService NavigationService;
        protected readonly IMapper Mapper;
        protected readonly string TitlePrefix;

        /// <summary>
        /// The separator visibility defaults to SeparatorVisibility.Default when the caller does
        /// not pass one.
        /// </summary>
        public RadioSelectionViewModelBase(INavigationService navigationService,
            IMapper mapper, IUserDialogs dialogs, string titlePrefix,
            SeparatorVisibility visibility = SeparatorVisibility.Default) : base(dialogs)
        {
            TitlePrefix = titlePrefix;
            Mapper = mapper;
            NavigationService = navigationService;
            Separator = visibility;
        }

        private ObservableCollection<T1> _types;

        public virtual ObservableCollection<T1> Types
        {
            get => _types;
            set => SetProperty(ref _types, value);
        }

        private SeparatorVisibility _separator;

        public SeparatorVisibility Separator
        {
            get => _separator;
            set => SetProperty(ref _separator, value);
        }

        private T1 _selectedType;

        public virtual T1 SelectedType
        {
            get => _selectedType;
            set
            {
                // We keep a reference to the old value, so that a null value
                // does not clear the current selection.
                T1 old = _selectedType;
                // Writing null still goes through SetProperty and raises a change notification,
                // but the field is then put back. A later read returns the previously selected
                // item, so null never clears the selection.
                SetProperty(ref _selectedType, value, OnSelectedTypeChanged);
                if (value == null)
                {
                    _selectedType = old;
                }
            }
        }

        private string _userTitle;

        public virtual string UserTitle
        {
            // The prefix is joined with a single space, e.g. prefix "Edit" and title "Mode" give
            // "Edit Mode". An empty or null prefix returns the stored title unchanged.
            get => string.IsNullOrEmpty(TitlePrefix) ? _userTitle : $"{TitlePrefix} {_userTitle}";
            set => SetProperty(ref _userTitle, value);
        }

        private string _subTitle;

        public virtual string SubTitle
        {
            get => _subTitle;
            set => SetProperty(ref _subTitle, value);
        }

        private DelegateCommand _selectTypeCommand;

        public DelegateCommand SelectTypeCommand =>
            _selectTypeCommand ?? (_selectTypeCommand = new DelegateCommand(OnSelectType, () => !IsBusy));

        protected virtual void OnSelectType()
        {
            try
            {
                LogMethodStarted(nameof(OnSelectType));

                if (SelectedType != null)
                {
                    // The parameter key is the runtime type name of the selected item. The
                    // returned task is not awaited, so only exceptions thrown before it returns
                    // reach the catch below.
                    NavigationService.GoBackAsync(new NavigationParameters
                    {
                        {SelectedType.GetType().Name, SelectedType}
                    });
                }
            }
            catch (Exception ex)
            {
                LogError(ex, nameof(OnSelectType));
            }
            finally
            {
                LogMethodEnded(nameof(OnSelectType));
            }
        }

        protected override void OnIsBusyChanged()
        {
            SelectTypeCommand.RaiseCanExecuteChanged();
            base.OnIsBusyChanged();
        }

        protected virtual void OnSelectedTypeChanged()
        {
            if (SelectedType != null)
            {
                foreach (T1 type in Types)
                {
                    // Items are matched by Code rather than by reference. If several items share
                    // the selected code, all of them are flagged.
                    if (type.Code.Equals(SelectedType.Code))
                    {
                        type.IsSelected = true;
                    }
                    else
                    {
                        type.IsSelected = false;
                    }
                }
            }
        }

        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            try
            {
                LogMethodStarted(nameof(OnNavigatedTo));

                if (parameters.TryGetValue(nameof(UserTitle), out string title))
                {
                    UserTitle = title;
                }

                if (parameters.TryGetValue(nameof(SubTitle), out string subTitle))
                {
                    SubTitle = subTitle;
                }

                try
                {
                    IsBusy = true;
                    // Every member of T is listed in declaration-value order. T1 items come from a
                    // T-to-T1 mapping in the mapper's configuration.
                    var types = Enum.GetValues(typeof(T)).Cast<T>();
                    Types = new ObservableCollection<T1>(Mapper.Map<List<T1>>(types));

                    if (parameters.TryGetValue(typeof(T).Name, out string keyType))
                    {
                        // The parameter holds an enum member name as a string. A name that
                        // Enum.Parse does not recognise throws and is logged by the outer catch,
                        // with IsBusy already reset by the finally. No matching item gives null,
                        // which the setter ignores.
                        SelectedType = Types.FirstOrDefault(x => x.Code.Equals(Enum.Parse(typeof(T), keyType)));
                    }
                }
                finally
                {
                    IsBusy = false;
                }

                base.OnNavigatedTo(parameters);
            }
            catch (Exception ex)
            {
                LogError(ex, nameof(OnNavigatedTo));
            }
            finally
            {
                LogMethodEnded(nameof(OnNavigatedTo));
            }
        }


    }
}
