/*
 * Loads every stored control point into a list of mapped view models and, when one becomes the
 * selected item, pings its controller and copies the resulting connection state onto this view
 * model. InitializeAsync reads an optional ControlPointVm navigation parameter straight into the
 * backing field, then replaces it with the matching entry from the freshly loaded list by Id. That
 * replacement goes through the setter, which fires the selection callback and so the ping. Destroy
 * only raises a flag that silences logging of null-reference failures from pings still running
 * after teardown.
 */
using AutoMapper;
using ControllerApp.Extensions;
using ControllerApp.Interfaces;
using ControllerApp.Interfaces.Storage;
using ControllerApp.Models;
using Microsoft.EntityFrameworkCore;
using Prism.Navigation;
using Serilog;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using Acr.UserDialogs;
using ControllerApp.Interfaces.SqLite;
using ControllerSubModule.Device;

namespace ControllerApp.ViewModels.Base
{
    public abstract class ConnectionViewModelBase : EvvirenViewModelBase, IDestructible
    {
        #region Properties
        protected readonly IControllerTcpService ControllerTcpService;
        protected readonly IControlPointService ControlPointService;
        protected readonly IAppSettingsService AppSettingsService;
        protected readonly IMapper Mapper;
        protected readonly IEvvirenDbContextFactory ContextFactory;

        private bool _isDestroyed;
        private ConnectionState _connectionState;
        private bool _isConnectionLoading;

        private List<ControlPointVm> _controlsPoints;
        private ControlPointVm _selectedItem;
        #endregion

        #region Constructors
        protected ConnectionViewModelBase(IControllerTcpService controllerTcpService,
            IAppSettingsService appSettingsService, IMapper mapper, IControlPointService controlPointService,
            IEvvirenDbContextFactory contextFactory, IUserDialogs dialogs)
            : base(dialogs)
        {
            ControllerTcpService = controllerTcpService;
            AppSettingsService = appSettingsService;
            Mapper = mapper;
            ControlPointService = controlPointService;
            ContextFactory = contextFactory;
        }
        #endregion

        #region Abstract
        public virtual ConnectionState ConnectionState
        {
            get => _connectionState;
            // Subclasses react through OnConnectionStateChanged, which fires only when the state
            // actually changes.
            set => SetProperty(ref _connectionState, value, OnConnectionStateChanged);
        }

        protected virtual void OnConnectionStateChanged() { }

        public virtual bool IsConnectionLoading
        {
            get => _isConnectionLoading;
            set => SetProperty(ref _isConnectionLoading, value);
        }

        public virtual List<ControlPointVm> ControlsPoints
        {
            get => _controlsPoints;
            set => SetProperty(ref _controlsPoints, value);
        }

        public virtual ControlPointVm SelectedItem
        {
            get => _selectedItem;
            set => SetProperty(ref _selectedItem, value, OnSelectedItemChanged);
        }
        #endregion

        #region Methods
        public override async Task InitializeAsync(INavigationParameters parameters)
        {
            LogMethodStarted();

            // IsBusy is the only guard: a call made while another is still loading returns at once
            // and loads nothing.
            if (IsBusy)
            {
                return;
            }

            try
            {
                IsBusy = true;

                // Writing the field directly skips OnSelectedItemChanged, so no ping starts on the
                // navigation copy; because the field is an out argument, it is overwritten even
                // when the key is absent.
                parameters.TryGetValue(nameof(ControlPointVm), out _selectedItem);

                // await using disposes the context when the method leaves, including when an
                // exception is thrown.
                await using var context = ContextFactory.CreateEvvirenDbContext();

                var controlPoints = await context.ControlPoints.ToListAsync();

                if (controlPoints != null)
                {
                    ControlsPoints = Mapper.Map<List<ControlPointVm>>(controlPoints);

                    if (SelectedItem != null)
                    {
                        // Swaps the navigation instance for the list's own object, for example Id
                        // 7 for the loaded entry with Id 7, which triggers the ping; if no entry
                        // matches, the selection becomes null and no ping runs.
                        SelectedItem = ControlsPoints.FirstOrDefault(x => x.Id == SelectedItem.Id);
                    }
                }
            }
            catch (Exception ex)
            {
                LogError(ex);
            }
            finally
            {
                IsBusy = false;
                LogMethodEnded();
            }
        }

        /// <summary>
        /// async void, so the setter that raises this callback does not wait for the ping;
        /// ItemChangedTask catches its own exceptions.
        /// </summary>
        protected virtual async void OnSelectedItemChanged()
        {
            if (SelectedItem is { } item)
            {
                await ItemChangedTask(item);
            }
        }

        public virtual void Destroy()
        {
            _isDestroyed = true;
        }

        protected virtual async Task ItemChangedTask(ControlPointVm item)
        {
            try
            {
                LogMethodStarted();

                // The item's ConnectionState is read only after the ping has completed.
                await item.PingController(ControllerTcpService, AppSettingsService);

                ConnectionState = item.ConnectionState;

                IsConnectionLoading = false;
            }
            catch (ControllerException)
            {
                // A controller failure only ends the loading state; ConnectionState keeps its
                // previous value.
                IsConnectionLoading = false;
            }
            catch(NullReferenceException ex)
            {
                // Once Destroy has run, null references from a ping that outlived the page are
                // swallowed without a log entry.
                if (_isDestroyed == false)
                {
                    LogError(ex);
                }
            }
            catch (Exception ex)
            {
                LogError(ex);
            }
            finally
            {
                LogMethodEnded();
            }
        }
        #endregion
    }
}
