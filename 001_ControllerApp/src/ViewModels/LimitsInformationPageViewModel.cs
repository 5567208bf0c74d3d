/*
 * Builds the resource-limits summary page. On initialization it reads the capacities from the
 * limits provider and counts the matching rows through a short-lived database context. It then
 * publishes one row per resource with its used count and the room left. The list is replaced as a
 * whole, so the page sees a single property change rather than per-item updates.
 */
using Acr.UserDialogs;
using ControllerApp.Constants;
using ControllerApp.Extensions;
using ControllerApp.Interfaces.Limits;
using ControllerApp.Interfaces.SqLite;
using ControllerApp.Models;
using ControllerApp.ViewModels.Base;
using Microsoft.EntityFrameworkCore;
using Prism.Navigation;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Entity = ControllerApp.Entities;

namespace ControllerApp.ViewModels
{
    public class LimitsInformationPageViewModel : EvvirenViewModelBase
    {
        private readonly IEvvirenLimitsProvider _evvirenLimitsProvider;
        private readonly IEvvirenDbContextFactory _contextFactory;
        /// <summary>
        /// Backing field for Resources; it stays null until InitializeAsync has finished its
        /// queries.
        /// </summary>
        private List<LimitsItemViewModel> _resources;
        public LimitsInformationPageViewModel(IEvvirenLimitsProvider evvirenLimitsProvider, IEvvirenDbContextFactory contextFactory, IUserDialogs dialogs) : base(dialogs)
        {
            _evvirenLimitsProvider = evvirenLimitsProvider;
            _contextFactory = contextFactory;
        }

        public List<LimitsItemViewModel> Resources
        {
            get { return _resources; }
            set
            {
                SetProperty(ref _resources, value);
            }
        }

        public override async Task InitializeAsync(INavigationParameters parameters)
        {
            // A new context is created for each initialization and disposed asynchronously when
            // the method returns, after all four counts have run on it.
            await using var context = _contextFactory.CreateEvvirenDbContext();
            // Capacities come back as nullable values; each is read once here and reused for its
            // row below.
            var limits = await _evvirenLimitsProvider.GetAsync();
            var usersCount = await context.KeyUsers.CountAsync();
            var cpCount = await context.ControlPoints.CountAsync();
            var accessRights = await context.KeyUsersAccessRights.CountAsync();
            // Only the key type is filtered on here, so every user key of type ViKey is counted,
            // with no other condition narrowing it.
            var unusedViKeysCount = await context.UserKeys
                .Where(d => d.Type == UserKeyType.ViKey).CountAsync();
            // Available is capacity minus used, and nothing clamps it. A null capacity becomes 0,
            // so with 5 users and no users capacity set, the Users row shows Available -5 and Used
            // 5.
            Resources = new List<LimitsItemViewModel> {
                      new LimitsItemViewModel {Resource = "Users", Available = limits.KeyUsersCapacity.GetValueOrDefault() - usersCount, Used = usersCount},
                      new LimitsItemViewModel {Resource = "Devices", Available = limits.ControllersCapacity.GetValueOrDefault() - cpCount, Used = cpCount},
                      new LimitsItemViewModel {Resource = "Access Rights", Available = limits.AccessRightsPresetCapacity.GetValueOrDefault() - accessRights, Used = accessRights},
                      new LimitsItemViewModel {Resource = "ViKeys", Available = limits.ViKeysCapacity.GetValueOrDefault() - unusedViKeysCount, Used = unusedViKeysCount}};
            // The base initialization runs only after Resources has been assigned, so it already
            // sees the filled list.
            await base.InitializeAsync(parameters);
        }
    }
}
