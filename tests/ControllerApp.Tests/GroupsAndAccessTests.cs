/*
 * Drives the app's screens through the fixture's phone with text commands ("tap n", "type n text",
 * "pick n time", "answer ...") and then checks the results in the SQLite database through fresh EF
 * contexts. Each test draws a random six-character tag and appends it to every name it creates.
 * That keeps rows from different runs apart and lets cleanup find them by suffix. Element numbers
 * come from N, which searches the screen text returned by the last command. Offsets from a matched
 * row reach the buttons beside it, and their order differs from page to page. The "app" collection
 * shares one fixture, so J24 restores the stored limits and J25 removes the rows it seeded in
 * finally blocks.
 */
using System;
using System.Linq;
using System.Text.RegularExpressions;
using ControllerApp.Entities;
using ControllerApp.Interfaces.Limits;
using ControllerApp.Interfaces.SqLite;
using ControllerApp.Interfaces.Storage;
using ControllerApp.Models;
using ControllerApp.Services.LimitsImplementation;
using ControllerApp.Services.SqLite;
using ControllerSubModule.Models.Evviren;
using Prism.Navigation;
using Xunit;
using Xunit.Abstractions;

namespace ControllerApp.Tests
{
    /// <summary>
    /// J22 locations, J23 departments, J24 access-right presets, J25 binding controllers and
    /// schedules to an access right, J26 time schedules: driven on the phone's screen, read in the DB.
    /// </summary>
    [Collection("app")]
    public class GroupsAndAccessTests
    {
        /// <summary>
        /// One running app shared by every test in the "app" collection, so the state one test
        /// leaves is seen by the next.
        /// </summary>
        private readonly AppFixture _app;
        /// <summary>
        /// Receives each command and the screen it produced, written by Do.
        /// </summary>
        private readonly ITestOutputHelper _out;

        public GroupsAndAccessTests(AppFixture app, ITestOutputHelper output)
        {
            _app = app;
            _out = output;
        }

        [Fact]
        public void J22_Locations_AddRenameDelete_AndPickOneForAController()
        {
            var tag = Tag();
            // Menu row 5 opens the locations list. The returned screen text is what N searches for
            // the add button.
            var screen = OpenMenu(5, "[LocationsPage]");
            Do($"tap {N(screen, "ic_add_white")}");
            Do("type 4 Loc" + tag);
            // Element 6 confirms the name typed into element 4. The returned screen already lists
            // the new row.
            screen = Do("tap 6");
            // On this page, the element just after a row is its rename action. The typed text
            // replaces the old name.
            Do($"tap {N(screen, "tap: Loc" + tag) + 1}");
            Do("type 4 Hall" + tag);
            Do("tap 6");
            // The rename is proven by the new name being in the database.
            Assert.True(Exists(db => db.Locations.Any(l => l.Name == "Hall" + tag)));

            // The controller's main settings pick it from the same page, opened as a picker.
            var point = _app.Resolve<AutoMapper.IMapper>().Map<ControlPointVm>(new ControlPoint { Name = "Cp" + tag });
            // The absolute URI rebuilds the navigation stack down to CpMainPage.
            _app.Run(() => _app.Resolve<INavigationService>().NavigateAsync("/MainPage/NavigationPage/CpMainPage", (nameof(ControlPointVm), point)));
            // The element after the "Location" label opens the locations page as a picker.
            screen = Do($"tap {N(_app.Phone.WaitFor("[CpMainPage]"), "Location") + 1}");
            // Tapping a row in picker mode returns to CpMainPage, whose Location button then shows
            // the picked name.
            screen = Do($"tap {N(_app.Phone.WaitFor("tap: Hall" + tag), "tap: Hall" + tag)}");
            Assert.Contains("[CpMainPage]", screen);
            Assert.Contains("button: Hall" + tag, screen);

            screen = OpenMenu(5, "[LocationsPage]");
            // Two elements after the row is delete here. Element 5 confirms it.
            Do($"tap {N(screen, "tap: Hall" + tag) + 2}");
            Do("tap 5");
            Assert.False(Exists(db => db.Locations.Any(l => l.Name == "Hall" + tag)));
        }

        [Fact]
        public void J23_Departments_AddRenameRefusesADuplicate_Delete_OpenItsUsers_AndPickOneForAUser()
        {
            var tag = Tag();
            var screen = OpenMenu(5, "[LocationsPage]");
            // Element 2 on the locations page switches the list to departments.
            screen = Do("tap 2");
            // Two departments are created, and screen is refreshed after each so the next add
            // button is found on the current list.
            foreach (var name in new[] { "Dep" + tag, "Dup" + tag })
            {
                Do($"tap {N(screen, "ic_add_white")}");
                Do("type 4 " + name);
                screen = Do("tap 6");
            }

            // Dup is renamed to Dep's name, which the page must refuse with an alert.
            Do($"tap {N(screen, "tap: Dup" + tag) + 1}");
            Do("type 4 Dep" + tag);
            screen = Do("tap 6");
            Assert.Contains("? alert:", screen);
            Do("answer OK");
            // After the refusal, the row still holds its old name.
            Assert.True(Exists(db => db.Departments.Any(d => d.Name == "Dup" + tag)));

            // The screen from the alert step is reused, so the list's element numbers are assumed
            // unchanged after OK.
            Do($"tap {N(screen, "tap: Dup" + tag) + 2}");
            screen = Do("tap 5");
            Assert.False(Exists(db => db.Departments.Any(d => d.Name == "Dup" + tag)));

            // Tapping the row itself opens its users page, titled with the department name.
            Do($"tap {N(screen, "tap: Dep" + tag)}");
            _app.Phone.WaitFor($"Dep{tag} [GroupModePage]");

            // A key user's department is picked on the same page.
            screen = OpenKeyUserDetail();
            // The element two after "Standard ID" opens the department picker on the key user
            // form.
            Do($"tap {N(screen, "Standard ID") + 2}");
            Do($"tap {N(_app.Phone.WaitFor("tap: Dep" + tag), "tap: Dep" + tag)}");
            Assert.Contains("[KeyUserDetailPage]", _app.Phone.WaitFor("tap: Dep" + tag));
        }

        [Fact]
        public void J24_AccessRightPresets_AddClone_RefusedAtTheLimit_Rename_Delete_AndPickOneForAUser()
        {
            var tag = Tag();
            // The limits the app holds, with room for two more presets.
            var settings = _app.Resolve<IAppSettingsService>();
            var stored = _app.Run(() => settings.GetStoredLimits());
            var count = Count(db => db.KeyUsersAccessRights.Count());
            // The preset cap is set to exactly two above the current count. For example, with 3
            // presets the cap is 5: Ar and its clone fill it, and a third add is refused.
            HoldLimits(new EvvirenLimitsOptions { KeyUsersCapacity = 2000, ControllersCapacity = 8, ViKeysCapacity = 5, AccessRightsPresetCapacity = count + 2 });
            try
            {
                var screen = OpenMenu(6, "[KeyUserRightsPage]");
                Do($"tap {N(screen, "ic_add_white")}");
                // The new preset's name goes into the entry on the binding page, and element 1
                // saves it.
                Do($"type {N(_app.Phone.WaitFor("[KeyAccessBindCPPage]"), "entry: <Access Rigth>")} Ar" + tag);
                screen = Do("tap 1");
                // Here the element after the row is clone. Element 8 confirms the copy under the
                // typed name.
                Do($"tap {N(screen, "tap: Ar" + tag) + 1}");
                Do("type 4 Copy" + tag);
                screen = Do("tap 8");
                Assert.Contains("tap: Copy" + tag, screen);
                Assert.Equal(count + 2, Count(db => db.KeyUsersAccessRights.Count()));

                // A third add at the cap must raise the limit alert and leave the count unchanged.
                screen = Do($"tap {N(screen, "ic_add_white")}");
                Assert.Contains("? alert: Limit", screen);
                Do("answer OK");
                Assert.Equal(count + 2, Count(db => db.KeyUsersAccessRights.Count()));

                // Two elements after the row is rename here, and three after is delete. Both
                // positions differ from the locations page.
                Do($"tap {N(screen, "tap: Copy" + tag) + 2}");
                Do($"type {N(_app.Phone.WaitFor("entry: Copy" + tag), "entry: Copy" + tag)} Br" + tag);
                screen = Do("tap 1");
                Assert.True(Exists(db => db.KeyUsersAccessRights.Any(a => a.Name == "Br" + tag)));
                Do($"tap {N(screen, "tap: Br" + tag) + 3}");
                Do("tap 5");
                Assert.False(Exists(db => db.KeyUsersAccessRights.Any(a => a.Name == "Br" + tag)));

                // The element after "Standard ID" opens the access-right picker on the key user
                // form.
                screen = OpenKeyUserDetail();
                Do($"tap {N(screen, "Standard ID") + 1}");
                Do($"tap {N(_app.Phone.WaitFor("tap: Ar" + tag), "tap: Ar" + tag)}");
                Assert.Contains("[KeyUserDetailPage]", _app.Phone.WaitFor("tap: Ar" + tag));
            }
            finally
            {
                // Limits are restored before the rows are deleted. Ar is still present at this
                // point and is removed by its tag suffix.
                HoldLimits(stored);
                using var db = Db();
                db.KeyUsersAccessRights.RemoveRange(db.KeyUsersAccessRights.Where(a => a.Name.EndsWith(tag)));
                db.SaveChanges();
            }
        }

        [Fact]
        public void J25_BindSchedulesToControllers_OnePerController_Clone_Save_AndRemove()
        {
            var tag = Tag();
            int rightId;
            // The right and two controllers are seeded straight into the database. The right's Id
            // is read after SaveChanges has assigned it.
            using (var db = Db())
            {
                var right = new KeyUserAccessRights { Name = "Ar" + tag };
                db.KeyUsersAccessRights.Add(right);
                db.ControlPoints.AddRange(new ControlPoint { Name = "CpA" + tag }, new ControlPoint { Name = "CpB" + tag });
                db.SaveChanges();
                rightId = right.Id;
            }
            try
            {
                var screen = OpenMenu(6, "[KeyUserRightsPage]");
                screen = Do($"tap {N(screen, "tap: Ar" + tag)}");
                // Tapping a controller on the right's binding page opens the schedule list for it.
                screen = Do($"tap {N(_app.Phone.WaitFor("[KeyAccessBindCPPage]"), "tap: CpA" + tag)}");
                screen = Do($"tap {N(_app.Phone.WaitFor("[SchedulersPage]"), "tap: 24/7")}");
                // Controller rows read "name | schedule". "Not Set" marks a controller with no
                // schedule yet.
                Assert.Contains($"tap: CpA{tag} | 24/7", screen);
                Assert.Contains($"tap: CpB{tag} | Not Set", screen);

                // The element after CpA's row clones its schedule. Confirming with element 5 gives
                // CpB the same 24/7.
                Do($"tap {N(screen, "tap: CpA" + tag) + 1}");
                screen = Do("tap 5");
                Assert.Contains($"tap: CpB{tag} | 24/7", screen);
                // Element 1 saves. Only then are both bindings in the database.
                Do("tap 1");
                Assert.Equal(2, Count(db => db.Bindings.Count(b => b.KeyUserAccessRightsId == rightId
                    && b.ControlPoint.Name.EndsWith(tag) && b.KeyAccessSchedule.Name == "24/7")));

                screen = Do($"tap {N(_app.Phone.WaitFor("tap: Ar" + tag), "tap: Ar" + tag)}");
                // Two after CpB's row clears its schedule. After saving, only CpA's binding
                // remains.
                Do($"tap {N(_app.Phone.WaitFor("tap: CpB" + tag), "tap: CpB" + tag) + 2}");
                screen = Do("tap 5");
                Assert.Contains($"tap: CpB{tag} | Not Set", screen);
                Assert.Equal(new[] { "CpA" + tag }, Query(db => db.Bindings.Where(b => b.KeyUserAccessRightsId == rightId && b.ControlPoint.Name.EndsWith(tag))
                    .Select(b => b.ControlPoint.Name).ToArray()));

                // every schedule slot of CpB in use: the alert, and no binding
                using (var db = Db())
                {
                    // The 255 bindings belong to a separate right, so the queries filtered by
                    // rightId never count them. Cleanup still catches them through the Full name
                    // suffix.
                    var full = new KeyUserAccessRights { Name = "Full" + tag };
                    var cpB = db.ControlPoints.Single(c => c.Name == "CpB" + tag);
                    var allDay = db.KeyAccessSchedules.First(s => s.Name == "24/7");
                    db.Bindings.AddRange(Enumerable.Range(1, 255).Select(i => new KeyAccessBindControlPoint
                    {
                        ControlPoint = cpB, KeyUserAccessRights = full, ControlPointInternalId = i, KeyAccessSchedule = allDay
                    }));
                    db.SaveChanges();
                }
                // Binding 24/7 to the full controller must end in an alert. Cancel returns to the
                // rights list with nothing saved.
                Do($"tap {N(screen, "tap: CpB" + tag)}");
                Do($"tap {N(_app.Phone.WaitFor("[SchedulersPage]"), "tap: 24/7")}");
                Do("tap 1");
                _app.Phone.WaitFor("? alert");
                Do("answer Cancel");
                screen = _app.Phone.WaitFor("[KeyUserRightsPage]");
                Assert.Equal(new[] { "CpA" + tag }, Query(db => db.Bindings.Where(b => b.KeyUserAccessRightsId == rightId && b.ControlPoint.Name.EndsWith(tag))
                    .Select(b => b.ControlPoint.Name).ToArray()));

                // CpB's empty schedule cloned to every row, and saved: CpA's binding goes too
                screen = Do($"tap {N(screen, "tap: Ar" + tag)}");
                Do($"tap {N(_app.Phone.WaitFor("tap: CpB" + tag), "tap: CpB" + tag) + 1}");
                screen = Do("tap 5");
                Assert.Contains($"tap: CpA{tag} | Not Set", screen);
                Do("tap 1");
                // Cloning CpB's empty schedule and saving leaves the right with no bindings at
                // all.
                Assert.Equal(0, Count(db => db.Bindings.Count(b => b.KeyUserAccessRightsId == rightId)));
            }
            finally
            {
                using var db = Db();
                // Everything the test created, including Full's 255 bindings, is found by tag
                // suffix and deleted in one SaveChanges.
                db.Bindings.RemoveRange(db.Bindings.Where(b => b.KeyUserAccessRights.Name.EndsWith(tag)));
                db.ControlPoints.RemoveRange(db.ControlPoints.Where(c => c.Name.EndsWith(tag)));
                db.KeyUsersAccessRights.RemoveRange(db.KeyUsersAccessRights.Where(r => r.Name.EndsWith(tag)));
                db.SaveChanges();
            }
        }

        [Fact]
        public void J26_Schedules_AddWithTwoPeriods_EditTheDays_Clone_AndDelete()
        {
            var tag = Tag();
            var screen = OpenMenu(6, "[KeyUserRightsPage]");
            // Element 2 on the rights page switches to the time schedule list.
            screen = Do("tap 2");
            Do($"tap {N(screen, "ic_add_white")}");
            _app.Phone.WaitFor("[EditSchedulePage]");
            Do("type 4 Week" + tag);
            // Fields 7 and 8 hold the first period and fields 11 and 12 the second, giving
            // 08:00-12:00 and 13:00-17:30.
            foreach (var (field, time) in new[] { (7, "08:00"), (8, "12:00"), (11, "13:00"), (12, "17:30") }) Do($"pick {field} {time}");
            // Elements 15 and 19 toggle two weekdays, which the assertion below shows are Monday
            // and Wednesday.
            Do("tap 15");
            Do("tap 19");
            screen = Do("tap 1");
            Assert.Equal(new[] { "Monday 08:00:00-12:00:00 13:00:00-17:30:00", "Wednesday 08:00:00-12:00:00 13:00:00-17:30:00" }, Days("Week" + tag));

            // Edit: Monday off, the first period ends at 11:00.
            Do($"tap {N(screen, "tap: Week" + tag)}");
            // Tapping 15 again turns Monday off, and field 8 moves the first period's end to
            // 11:00.
            Do("tap 15");
            Do("pick 8 11:00");
            screen = Do("tap 1");
            Assert.Equal(new[] { "Wednesday 08:00:00-11:00:00 13:00:00-17:30:00" }, Days("Week" + tag));

            // The element after the row clones the schedule. The clone must store the same days
            // and periods.
            Do($"tap {N(screen, "tap: Week" + tag) + 1}");
            Do("type 4 Twin" + tag);
            screen = Do("tap 6");
            Assert.Equal(Days("Week" + tag), Days("Twin" + tag));

            foreach (var name in new[] { "Week" + tag, "Twin" + tag })
            {
                // Three after the row is delete on this page. Element 5 confirms.
                Do($"tap {N(_app.Phone.WaitFor("tap: " + name), "tap: " + name) + 3}");
                Do("tap 5");
            }
            Assert.False(Exists(db => db.KeyAccessSchedules.Any(s => s.Name.EndsWith(tag))));
        }

        /// <summary>
        /// Produces one string per stored weekday row, as "WeekDay start1-end1 start2-end2". ToList
        /// loads the rows first, so ordering and formatting run in memory.
        /// </summary>
        private string[] Days(string schedule) => Query(db => db.TimeSchedules.Where(t => t.KeyAccessSchedule.Name == schedule).ToList()
            .OrderBy(t => t.WeekDay).Select(t => $"{t.WeekDay} {t.StartTime1}-{t.EndTime1} {t.StartTime2}-{t.EndTime2}").ToArray());

        /// <summary>
        /// Stores the limits and then reinitializes the limits provider, so the app works with the
        /// new values and not the ones it loaded earlier.
        /// </summary>
        private void HoldLimits(EvvirenLimitsOptions limits) => _app.Run(async () =>
        {
            await _app.Resolve<IAppSettingsService>().SetStoredLimits(limits);
            await _app.Resolve<IApiEvvirenLimitsProvider>().Initialize(new LimitsRequest());
        });

        /// <summary>
        /// Starts from home so that menu row numbers always refer to the same menu.
        /// </summary>
        private string OpenMenu(int row, string page)
        {
            _app.Home();
            _app.Phone.Run("menu");
            _app.Phone.Run($"tap {row}");
            return _app.Phone.WaitFor(page);
        }

        /// <summary>
        /// Home element 2 lists the key users. Its add button opens an empty key user form, which
        /// is the screen returned.
        /// </summary>
        private string OpenKeyUserDetail()
        {
            _app.Home();
            _app.Phone.Run("tap 2");
            return Do($"tap {N(_app.Phone.WaitFor("[KeyUsersPage]"), "ic_add_white")}");
        }

        /// <summary>
        /// First six hex digits of a new GUID. Those digits form the suffix that cleanup matches.
        /// </summary>
        private static string Tag() => Guid.NewGuid().ToString("N").Substring(0, 6);

        /// <summary>
        /// Each call makes a new context that the caller must dispose. The cast exposes the
        /// concrete DbSets.
        /// </summary>
        private EvvirenDbContext Db() => (EvvirenDbContext)_app.Resolve<IEvvirenDbContextFactory>().CreateEvvirenDbContext();

        /// <summary>
        /// The context is disposed on return, so query must materialize its result (Count, Any,
        /// ToArray) before then.
        /// </summary>
        private T Query<T>(Func<EvvirenDbContext, T> query)
        {
            using var db = Db();
            return query(db);
        }

        private bool Exists(Func<EvvirenDbContext, bool> query) => Query(query);

        private int Count(Func<EvvirenDbContext, int> query) => Query(query);

        /// <summary>
        /// Every command and the screen it returns are logged, so a failing test shows the full
        /// screen trail.
        /// </summary>
        private string Do(string command)
        {
            var screen = _app.Phone.Run(command);
            _out.WriteLine("> " + command + "\n" + screen);
            return screen;
        }

        /// <summary>
        /// The number of the first screen element whose line holds the text.
        /// </summary>
        private static int N(string screen, string text) => AppFixture.ItemOf(screen, text);
    }
}
