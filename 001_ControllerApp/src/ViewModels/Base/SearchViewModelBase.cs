/*
 * Keeps a full, unfiltered copy of the data in InitialData and shows a rebuilt, filtered copy of
 * it in Items. The copy is rebuilt in three cases: live as SearchText changes, on demand through
 * SearchCommand, or, in the two-parameter class, when a picker item is chosen. Each rebuild starts
 * again from InitialData, so the text filter and the picker filter do not combine; the one that
 * runs last decides Items. Add, delete, rename, clone and tap commands call virtual hooks for
 * subclasses to override, and IsBusy changes refresh their availability.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Linq.Expressions;
using Acr.UserDialogs;
using Prism.Commands;
using Prism.Navigation;
using Prism.Services;

#endregion

namespace ControllerApp.ViewModels.Base
{
    /// <summary>
    /// Adds a picker whose selected item narrows InitialData through the subclass's PickerFilter
    /// predicate.
    /// </summary>
    public abstract class SearchViewModelBase<T, T1> : SearchViewModelBase<T> where T : class where T1 : class
    {
        protected SearchViewModelBase(IUserDialogs userDialogs) : base(userDialogs)
        {
        }

        private List<T1> _pickerItems;

        public virtual List<T1> PickerItems
        {
            get => _pickerItems;
            set => SetProperty(ref _pickerItems, value);
        }

        private T1 _selectedPickerItem;

        public virtual T1 SelectedPickerItem
        {
            get => _selectedPickerItem;
            set => SetProperty(ref _selectedPickerItem, value, OnSelectedItemPickerChanged);
        }

        private void OnSelectedItemPickerChanged()
        {
            // Selecting a picker item ignores any current SearchText. Clearing it restores every
            // item of InitialData.
            Items = SelectedPickerItem == null
                ? new ObservableCollection<T>(InitialData)
                : new ObservableCollection<T>(InitialData.Where(PickerFilter));
        }

        /// <summary>
        /// This is called once per item of InitialData, and only while SelectedPickerItem is not
        /// null.
        /// </summary>
        protected abstract bool PickerFilter(T item);

        private DelegateCommand _clearPickerCommand;

        public DelegateCommand ClearPickerCommand =>
            _clearPickerCommand ?? (_clearPickerCommand =
                new DelegateCommand(OnClearPicker, () => !IsBusy).ObservesProperty(() => IsBusy));

        private void OnClearPicker()
        {
            SelectedPickerItem = null;
        }
    }


    public abstract class SearchViewModelBase<T> : EvvirenViewModelBase where T : class
    {
        /// <summary>
        /// This is set from a "fromKeyUser" boolean navigation parameter and left unchanged when
        /// that parameter is absent.
        /// </summary>
        protected bool FromKeyUser;
        /// <summary>
        /// The predicate that picks matching items for SearchText. It must be assigned before a
        /// non-empty search runs, since Enumerable.Where rejects a null predicate.
        /// </summary>
        protected Func<T, bool> SearchFilter;
        protected List<T> InitialData = new List<T>();

        protected SearchViewModelBase(IUserDialogs userDialogs) : base(userDialogs)
        {
        }

        private ObservableCollection<T> _items;

        public virtual ObservableCollection<T> Items
        {
            get => _items;
            // Each filter step assigns a new collection rather than editing the old one. So
            // OnItemsChanged runs once per rebuild.
            set => SetProperty(ref _items, value, OnItemsChanged);
        }

        protected virtual void OnItemsChanged()
        {
            
        }

        private T _selectedItem;

        public virtual T SelectedItem
        {
            get => _selectedItem;
            // Null is ignored, so once an item is selected the selection can only be replaced,
            // never cleared through this setter.
            set
            {
                if (value != null)
                {
                    SetProperty(ref _selectedItem, value);
                }
            }
        }

        private string _searchText;

        public string SearchText
        {
            get => _searchText;
            set => SetProperty(ref _searchText, value, SearchTextPropertyChanged);
        }

        private DelegateCommand _addCommand;

        public DelegateCommand AddCommand =>
            _addCommand ?? (_addCommand =
                new DelegateCommand(OnAdd, () => !IsBusy).ObservesProperty(() => IsBusy));

        protected virtual void OnAdd()
        {
          
        }

        private DelegateCommand<T> _deleteCommand;

        /// <summary>
        /// Delete, rename and clone have no canExecute delegate. Observing IsBusy only re-queries
        /// them, and they stay executable while busy.
        /// </summary>
        public DelegateCommand<T> DeleteCommand =>
            _deleteCommand ?? (_deleteCommand = new DelegateCommand<T>(OnDelete).ObservesProperty(() => IsBusy));

        protected virtual void OnDelete(T model)
        {
        }

        private DelegateCommand<T> _renameCommand;

        public DelegateCommand<T> RenameCommand =>
            _renameCommand ?? (_renameCommand = new DelegateCommand<T>(OnRename).ObservesProperty(() => IsBusy));

        protected virtual void OnRename(T model)
        {
        }

        private DelegateCommand<T> _cloneCommand;

        public DelegateCommand<T> CloneCommand =>
            _cloneCommand ?? (_cloneCommand = new DelegateCommand<T>(OnClone).ObservesProperty(() => IsBusy));

        protected virtual void OnClone(T model)
        {

        }

        private DelegateCommand _searchCommand;

        public DelegateCommand SearchCommand =>
            _searchCommand ?? (_searchCommand = new DelegateCommand(OnSearch, () => !IsBusy).ObservesProperty(() => IsBusy));

        /// <summary>
        /// Unlike the live handler below, this filters even on a single character, e.g. "a" is
        /// filtered here but not while typing.
        /// </summary>
        protected virtual void OnSearch()
        {
            if (InitialData == null)
                return;

            if (!string.IsNullOrEmpty(SearchText))
            {
                Items = new ObservableCollection<T>(InitialData.Where(SearchFilter));
            }
            else
            {
                Items = new ObservableCollection<T>(InitialData);
            }
        }

        private DelegateCommand<T> _itemTappedCommand;

        public DelegateCommand<T> ItemTappedCommand =>
            _itemTappedCommand ?? (_itemTappedCommand = new DelegateCommand<T>(OnItemTapped, arg => !IsBusy)
                .ObservesProperty(() => IsBusy));

        protected virtual void OnItemTapped(T arg)
        {
            SelectedItem = arg;
        }

        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            try
            {
                LogMethodStarted(nameof(OnNavigatedTo));

                if (parameters.TryGetValue("fromKeyUser", out bool fromKeyUser))
                {
                    FromKeyUser = fromKeyUser;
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

        /// <summary>
        /// Each command is re-queried when IsBusy changes. ItemTappedCommand is not listed and
        /// relies on its own ObservesProperty instead.
        /// </summary>
        protected override void OnIsBusyChanged()
        {
            AddCommand.RaiseCanExecuteChanged();
            DeleteCommand.RaiseCanExecuteChanged();
            RenameCommand.RaiseCanExecuteChanged();
            SearchCommand.RaiseCanExecuteChanged();
            CloneCommand.RaiseCanExecuteChanged();
            base.OnIsBusyChanged();
        }

        /// <summary>
        /// Runs on every SearchText change. Empty text shows all data, one character leaves Items
        /// as it was, and two or more apply SearchFilter. For example, typing "ab" keeps the list
        /// at "a", filters at "ab", and deleting back to "" restores everything.
        /// </summary>
        protected virtual void SearchTextPropertyChanged()
        {
            try
            {
                LogMethodStarted(nameof(SearchTextPropertyChanged));

                if (InitialData == null)
                    return;

                if (string.IsNullOrEmpty(SearchText))
                {
                    Items = new ObservableCollection<T>(InitialData);
                }
                else if (SearchText.Length > 1)
                {
                    Items = new ObservableCollection<T>(InitialData.Where(SearchFilter));
                }
            }
            catch (Exception ex)
            {
                LogError(ex, nameof(SearchTextPropertyChanged));
            }
            finally
            {
                LogMethodEnded(nameof(SearchTextPropertyChanged));
            }
        }
    }
}
