/*
 * Drives the key user screens end to end through the shared fixture's scripted phone and simulated
 * controller, then checks the database and the device's user records. Each test seeds rows under a
 * fresh six-character tag, so names don't collide with data that other tests in the collection
 * leave behind. Screen elements are found by their text with Num, and commands go through Do,
 * which also writes each command and the resulting screen to the test output. The UI saves
 * asynchronously, so results are read back with Until, which polls a new database context until a
 * query yields a value. Tests that sync store a controller bound to a new access right and remove
 * it in finally.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using ControllerApp.Constants;
using ControllerApp.Entities;
using ControllerApp.Extensions;
using ControllerApp.Helpers;
using ControllerApp.ViewModels.AccessRight;
using ControllerApp.ViewModels.Groups;
using ControllerApp.ViewModels.KeyUsers;
using ControllerApp.Interfaces.SqLite;
using ControllerApp.Services.SqLite;
using Microsoft.EntityFrameworkCore;
using Xamarin.Forms;
using Xunit;
using Xunit.Abstractions;

namespace ControllerApp.Tests
{
    /// <summary>
    /// J14 key users list, J15 add or edit a key user, J16 a user's keys, J19 sync all users,
    /// J20 delete a user, J21 group operations.
    /// </summary>
    [Collection("app")]
    public class KeyUserTests
    {
        /// <summary>
        /// The collection fixture is shared by every test in the "app" collection, so its phone,
        /// device and data folder keep state across tests; this is why each test tags its data.
        /// </summary>
        private readonly AppFixture _app;
        private readonly ITestOutputHelper _out;

        public KeyUserTests(AppFixture app, ITestOutputHelper output)
        {
            _app = app;
            _out = output;
        }

        [Fact]
        public void J14_List_SearchesFiltersByDepartment_AndMarksBlockedAndExpiredUsers()
        {
            // The tag makes every seeded name unique, so lookups by exact name or EndsWith(tag)
            // only see this test's rows.
            var tag = Tag();
            using (var db = Db())
            {
                var department = new Department { Name = "Dep" + tag };
                db.Departments.Add(department);
                // The three users cover the three marks: inactive, an end date two days past, and
                // neither. Only the first and last share the department, which the filter step
                // below relies on.
                db.KeyUsers.AddRange(
                    new KeyUser { Name = "Blocked" + tag, IsActive = false, Department = department },
                    new KeyUser { Name = "Expired" + tag, DateEnd = DateTime.Today.AddDays(-2) },
                    new KeyUser { Name = "Plain" + tag, Department = department });
                db.SaveChanges();
            }

            var screen = OpenKeyUsers();
            // Rows are keyed by name, and ToDictionary would throw on a duplicate; the tag rules
            // that out.
            var marks = Vm<KeyUsersPageViewModel>().Items.Where(u => u.Name.EndsWith(tag)).ToDictionary(u => u.Name, u => u.KeyImage);
            Assert.Equal(ImageNameHelper.KeyBlocked, marks["Blocked" + tag]);
            Assert.Equal(ImageNameHelper.KeyExpired, marks["Expired" + tag]);
            Assert.Equal(ImageNameHelper.KeyNotSet, marks["Plain" + tag]);

            // The typed fragment leaves out the name's first letter, so the match must work inside
            // the name and not only at its start.
            screen = _app.Phone.Run($"type {Num(screen, "search:")} xpired" + tag);
            Assert.Contains("Expired" + tag, screen);
            Assert.DoesNotContain("Plain" + tag, screen);

            // The search box is cleared first, so the department pick alone decides which rows
            // stay. The expired user has no department and must drop out.
            _app.Phone.Run($"type {Num(screen, "search:")} ");
            screen = _app.Phone.Run($"pick {Num(screen, "picker:")} Dep" + tag);
            Assert.Contains("Blocked" + tag, screen);
            Assert.Contains("Plain" + tag, screen);
            Assert.DoesNotContain("Expired" + tag, screen);
        }

        [Fact]
        public void J15_AddAUser_PicksPhotoAccessRightAndDepartment_SavesIt_EditsIt_AndClonesIt()
        {
            var tag = Tag();
            // The file name carries the tag, so the saved user's photo can later be matched by
            // file name.
            var photo = System.IO.Path.Combine(_app.DataDir, "photo" + tag + ".jpg");
            System.IO.File.WriteAllBytes(photo, new byte[] { 0xFF, 0xD8, 0xFF, 0xD9 });
            using (var db = Db())
            {
                db.Departments.Add(new Department { Name = "Dep" + tag });
                db.KeyUsersAccessRights.Add(new KeyUserAccessRights { Name = "Ar" + tag });
                db.SaveChanges();
            }
            var screen = OpenKeyUsers();
            screen = Do($"tap {Num(screen, "ic_add_white")}");
            // The other fields are addressed by offset from the "Standard ID" element: text
            // entries sit six to three before it, a switch two before, the two pickers one and two
            // after, and more switches three and four after.
            var type = Num(screen, "Standard ID");
            Do($"tap {type + 1}");
            // Each picker page is awaited before its view model is read, since Vm only finds pages
            // already on the stacks.
            _app.Phone.WaitFor("[KeyUserRightsPage]");
            // The picker pages' rows are J23/J24's; a pick sets their SelectedItem as a row tap would.
            _app.Phone.Invoke(() => { var vm = Vm<KeyUserRightsPageViewModel>(); vm.SelectedItem = vm.Items.Single(a => a.Name == "Ar" + tag); });
            // Waiting for the picked name on the form confirms the pick came back before the next
            // field is tapped.
            _app.Phone.WaitFor("tap: Ar" + tag);
            Do($"tap {type + 2}");
            _app.Phone.WaitFor("[DepartmentsPage]");
            _app.Phone.Invoke(() => { var vm = Vm<DepartmentsPageViewModel>(); vm.SelectedItem = vm.Items.Single(a => a.Name == "Dep" + tag); });
            _app.Phone.WaitFor("tap: Dep" + tag);
            Do($"tap {Num(screen, "image button")}");
            // The photo prompt is answered with its second choice, and the file picker is then
            // given the full path.
            _app.Phone.WaitFor("? choose");
            Do("answer 2");
            _app.Phone.WaitFor("[file picker]");
            Do("answer " + photo);
            Do($"type {type - 6} Ann" + tag);
            Do($"type {type - 5} Lee");
            Do($"type {type - 4} +100");
            Do($"type {type - 3} ann@x.org");
            // After these three toggles, the asserts below expect an inactive user with
            // antipassback on and no end date.
            Do($"toggle {type + 3}");
            Do($"toggle {type + 4}");
            Do($"toggle {type - 2}");
            // Element 3 saves. The user is read back by polling because the save, including the
            // remote id checked below, completes asynchronously.
            Do("tap 3");

            var ann = Until(db => db.KeyUsers.SingleOrDefault(u => u.Name == "Ann" + tag));
            using (var db = Db())
            {
                // The picker hands a copy in the app's cache folder, as a phone does.
                Assert.Equal(("Lee", "+100", "ann@x.org", System.IO.Path.GetFileName(photo)), (ann.Surname, ann.Phone, ann.Email, System.IO.Path.GetFileName(ann.Photo)));
                Assert.StartsWith(System.IO.Path.Combine(_app.DataDir, "cache"), ann.Photo);
                Assert.Equal((null, false, true), (ann.DateEnd, ann.IsActive, ann.Antipassback));
                Assert.Equal(db.KeyUsersAccessRights.Single(a => a.Name == "Ar" + tag).Id, ann.KeyUserAccessRightsId);
                Assert.Equal(db.Departments.Single(d => d.Name == "Dep" + tag).Id, ann.DepartmentId);
                Assert.True(ann.RemoteId > 0);
            }

            // Edit: the list's row opens the user; a save keeps its row.
            Do("back");
            // After going back, the row is found by its name text, and tapping it opens the edit
            // form for that user.
            Do($"tap {Num(_app.Phone.WaitFor("tap: Ann" + tag), "tap: Ann" + tag)}");
            screen = _app.Phone.WaitFor("entry: Ann" + tag);
            Do($"type {Num(screen, "entry: Ann" + tag)} Bea" + tag);
            Do("tap 3");
            // Saving under a new name must update the existing row, so the id found under the new
            // name equals the first one.
            Assert.Equal(ann.Id, Until(db => db.KeyUsers.SingleOrDefault(u => u.Name == "Bea" + tag)).Id);

            // Clone: the same settings saved as a new user.
            Do("tap 4");
            // The name field is located with the earlier edit screen's text, so this relies on the
            // clone form keeping the same element numbers.
            Do($"type {Num(screen, "entry: Ann" + tag)} Cid" + tag);
            Do("tap 3");
            var cid = Until(db => db.KeyUsers.SingleOrDefault(u => u.Name == "Cid" + tag));
            Assert.NotEqual(ann.Id, cid.Id);
            // A clone gets its own row and its own remote id, while the access right, department
            // and surname carry over.
            Assert.NotEqual(ann.RemoteId, cid.RemoteId);
            Assert.Equal((ann.KeyUserAccessRightsId, ann.DepartmentId, ann.Surname), (cid.KeyUserAccessRightsId, cid.DepartmentId, cid.Surname));
        }

        [Fact]
        public void J16_KeySettings_ShowsTheSlots_DeletesAKey_AndSyncSendsTheUserToTheController()
        {
            var tag = Tag();
            // The controller and its binding are removed in finally even if an assert fails, so
            // the stored controller does not outlive this test.
            var (rightId, pointId) = StoreBoundController(tag);
            try
            {
                using (var db = Db())
                {
                    // LastSavedOffline starts true; the poll below waits for it to turn false,
                    // which is how the test knows the sync reached this user.
                    db.KeyUsers.Add(new KeyUser
                    {
                        Name = "Kim" + tag, KeyUserAccessRightsId = rightId, LastSavedOffline = true,
                        Keys = new List<UserKey> { Card(KeyNumber.Key1, 123456), Card(KeyNumber.Key3, 654321) }
                    });
                    db.SaveChanges();
                }
                var screen = OpenKeyUsers();
                Do($"tap {Num(screen, "tap: Kim" + tag)}");
                _app.Phone.WaitFor("entry: Kim" + tag);
                Do("tap 2");
                screen = _app.Phone.WaitFor("654321");
                // Three rows for two stored keys show that the empty slot is listed too.
                Assert.Equal(3, Regex.Matches(screen, @"\] row: ").Count);

                // The element right after the second card's text opens its actions; deleting it
                // leaves only the first key.
                Do($"tap {Num(screen, "654321") + 1}");
                screen = Do($"tap {Num(_app.Phone.WaitFor("[InfoActionPopup]"), "button: Delete")}");
                screen = Do($"tap {Num(screen, "toolbar: Sync")}");
                AnswerUnavailableControllers();

                // Include loads the keys together with the user, because the context is disposed
                // before the keys are read.
                var kim = Until(db => db.KeyUsers.Include(u => u.Keys).SingleOrDefault(u => u.Name == "Kim" + tag && !u.LastSavedOffline));
                Assert.Equal(new[] { KeyNumber.Key1 }, kim.Keys.Select(k => k.Number));
                var onDevice = _app.Device.State.Users.Single(u => u.Id == kim.RemoteId);
                // The controller's record must hold the first card's encoded value and nothing in
                // the third slot after the sync.
                Assert.Equal(("0001E2400000", null), (onDevice.Key1, onDevice.Key3));
                Assert.Contains(_app.Phone.Log, l => l.Contains("Synchronization completed"));
            }
            finally
            {
                RemoveController(pointId);
            }
        }

        [Fact]
        public void J19_SyncAll_SendsEveryKeyedUserToTheController_WithProgress()
        {
            var tag = Tag();
            var (rightId, pointId) = StoreBoundController(tag);
            var shown = new List<string>();
            // The loading page's label is read on the UI thread through Invoke. Single fails if
            // the layout ever holds more than one label.
            var percent = _app.Phone.Invoke(() => ((Layout<View>)LoadingHelper.LoadingPage.Content).Children.OfType<Label>().Single());
            // The handler runs on whichever thread changes the label, so additions and the later
            // check share a lock on the list.
            System.ComponentModel.PropertyChangedEventHandler record = (_, e) => { if (e.PropertyName == "Text") lock (shown) shown.Add(percent.Text); };
            percent.PropertyChanged += record;
            try
            {
                using (var db = Db())
                {
                    db.KeyUsers.AddRange(
                        new KeyUser { Name = "Max" + tag, KeyUserAccessRightsId = rightId, Keys = new List<UserKey> { Card(KeyNumber.Key1, 111111) } },
                        new KeyUser { Name = "Mia" + tag, KeyUserAccessRightsId = rightId, Keys = new List<UserKey> { Card(KeyNumber.Key2, 222222) } });
                    db.SaveChanges();
                }
                var screen = OpenKeyUsers();
                Do($"tap {Num(screen, "button: Sync")}");
                AnswerUnavailableControllers();

                // Until keeps waiting while the query returns null, so the poll only ends once
                // both tagged users are synced and have remote ids.
                var ids = Until(db => db.KeyUsers.Where(u => u.Name.EndsWith(tag) && !u.LastSavedOffline && u.RemoteId > 0).ToList() is { Count: 2 } l ? l : null);
                var onDevice = _app.Device.State.Users;
                Assert.Equal("0001B2070000", onDevice.Single(u => u.Id == ids.Single(x => x.Name == "Max" + tag).RemoteId).Key1);
                Assert.Equal("0003640E0000", onDevice.Single(u => u.Id == ids.Single(x => x.Name == "Mia" + tag).RemoteId).Key2);
                // Any value other than 0% shows that progress was reported beyond the initial
                // text.
                lock (shown) Assert.Contains(shown, t => t != "0%");
            }
            finally
            {
                // The handler is detached in finally because the loading page's label is shared
                // and would keep recording into this list during later tests.
                percent.PropertyChanged -= record;
                RemoveController(pointId);
            }
        }

        [Fact]
        public void J20_DeleteAUser_RemovesItFromTheControllerAndTheDb()
        {
            var tag = Tag();
            var (rightId, pointId) = StoreBoundController(tag);
            try
            {
                // Next(900) gives 0 to 899, so the remote id falls between 9000 and 9899.
                var remoteId = 9000 + new Random().Next(900);
                using (var db = Db())
                {
                    // Edited after the last sync: still on the controller.
                    db.KeyUsers.Add(new KeyUser { Name = "Del" + tag, RemoteId = remoteId, KeyUserAccessRightsId = rightId, LastSavedOffline = true, Keys = new List<UserKey> { Card(KeyNumber.Key1, 333333) } });
                    db.SaveChanges();
                }
                // The device gets a matching record directly, so the delete has something to
                // remove on the controller side.
                _app.Device.Update(s => s.Users.Add(new ControllerDevice.UserRecord { Id = remoteId, Active = true, Key1 = "00051615" + "0000" }));
                var screen = OpenKeyUsers();

                // The element two after the row's name is that row's delete action.
                Do($"tap {Num(screen, "tap: Del" + tag) + 2}");
                Do($"tap {Num(_app.Phone.WaitFor("[InfoActionPopup]"), "button: Delete")}");
                AnswerUnavailableControllers();

                // Until stops only on a non-null value, so "row still there" maps to null and
                // "gone" to a string.
                Until(db => db.KeyUsers.Any(u => u.Name == "Del" + tag) ? null : "gone");
                Assert.DoesNotContain(_app.Device.State.Users, u => u.Id == remoteId);
                Assert.DoesNotContain("Del" + tag, _app.Phone.Screen());
            }
            finally
            {
                RemoveController(pointId);
            }
        }

        [Fact]
        public void J21_GroupOperations_BlockUnblockDelete_AndBulkEditSavesAndSyncs()
        {
            var tag = Tag();
            var (rightId, pointId) = StoreBoundController(tag);
            try
            {
                using (var db = Db())
                {
                    var old = new Department { Name = "Old" + tag };
                    db.Departments.Add(new Department { Name = "New" + tag });
                    // The first two users have keys, remote ids and the old department, and they
                    // receive the group changes. The third has none of these and is used only for
                    // the group delete.
                    db.KeyUsers.AddRange(
                        new KeyUser { Name = "Gus" + tag, RemoteId = 8801, KeyUserAccessRightsId = rightId, Department = old, Keys = new List<UserKey> { Card(KeyNumber.Key1, 444444) } },
                        new KeyUser { Name = "Gil" + tag, RemoteId = 8802, KeyUserAccessRightsId = rightId, Department = old, Keys = new List<UserKey> { Card(KeyNumber.Key1, 555555) } },
                        new KeyUser { Name = "Gone" + tag });
                    db.SaveChanges();
                }
                var screen = OpenKeyUsers();
                screen = Do($"type {Num(screen, "search:")} " + tag);
                // Element 1 enters selection mode, and the toggle just after a row's name selects
                // that row.
                screen = Do("tap 1");
                Do($"toggle {Num(screen, "tap: Gone" + tag) + 1}");
                Do($"tap {Num(screen, "ic_trash")}");
                _app.Phone.WaitFor("answer: OK");
                Do("answer OK");
                Until(db => db.KeyUsers.Any(u => u.Name == "Gone" + tag) ? null : "gone");
                screen = _app.Phone.Screen();
                Assert.DoesNotContain("tap: Gone" + tag, Do($"type {Num(screen, "search:")} Gone" + tag));   // a new search does not bring it back
                Do($"type {Num(screen, "search:")} " + tag);

                // Each group action re-enters selection mode, and the poll waits for both users to
                // change before the next action starts.
                Group(Do("tap 1"), tag, "ic_block");
                Until(db => db.KeyUsers.Count(u => u.Name.EndsWith(tag) && !u.IsActive) == 2 ? "blocked" : null);
                Group(Do("tap 1"), tag, "ic_unblock");
                Until(db => db.KeyUsers.Count(u => u.Name.EndsWith(tag) && u.IsActive) == 2 ? "unblocked" : null);

                Group(Do("tap 1"), tag, "ic_group_menu");
                screen = _app.Phone.WaitFor("[GroupModePage]");
                Do($"tap {Num(screen, "Antipassback")}");
                Do($"tap {Num(_app.Phone.WaitFor("[PickerSelectionPage]"), "row: On")}");
                screen = _app.Phone.WaitFor("Antipassback | On");
                Do($"tap {Num(screen, "Department")}");
                Do($"tap {Num(_app.Phone.WaitFor("[PickerSelectionPage]"), "row: New" + tag)}");
                screen = _app.Phone.WaitFor("New" + tag);
                // The asserts below expect both users' end dates to become one year from today
                // once this switch is toggled and the changes are saved.
                Do($"toggle {Num(screen, "switch:")}");
                Do("tap 1");
                // Saving asks whether to synchronize; answering OK sends the changes that the
                // device checks below look for.
                _app.Phone.WaitFor("Synchronize users?");
                Do("answer OK");
                AnswerUnavailableControllers();

                var users = Until(db => db.KeyUsers.Include(u => u.Department).Where(u => u.Name.EndsWith(tag) && u.Antipassback && !u.LastSavedOffline).ToList() is { Count: 2 } l ? l : null);
                Assert.All(users, u => Assert.Equal("New" + tag, u.Department.Name));
                Assert.All(users, u => Assert.Equal(DateTime.Today.AddYears(1), u.DateEnd));
                // Both remote ids must still be on the controller, once each, with antipassback on
                // and an expiry set.
                Assert.All(_app.Device.State.Users.Where(u => u.Id == 8801 || u.Id == 8802), u => Assert.True(u.Antipassback && u.Expiry > 0));
                Assert.Equal(2, _app.Device.State.Users.Count(u => u.Id == 8801 || u.Id == 8802));
            }
            finally
            {
                RemoveController(pointId);
            }
        }

        // ---------------------------------------------------------------- helpers

        /// <summary>
        /// In selection mode: selects the two G users of the tag and taps the group button.
        /// </summary>
        private void Group(string screen, string tag, string button)
        {
            // As in the single-user steps, the toggle target is the element right after each row's
            // name.
            Do($"toggle {Num(screen, "tap: Gus" + tag) + 1}");
            Do($"toggle {Num(screen, "tap: Gil" + tag) + 1}");
            Do($"tap {Num(screen, button)}");
            // The group menu opens a page instead of a confirmation, so no OK is answered.
            if (button == "ic_group_menu") return;
            _app.Phone.WaitFor("answer: OK");
            Do("answer OK");
        }

        /// <summary>
        /// Builds an RFID key in the given slot and stores the card number both as bytes from
        /// GetCardBytes and as decimal text.
        /// </summary>
        private static UserKey Card(KeyNumber number, uint card) => new UserKey
        {
            Number = number, Type = UserKeyType.RFID, Key = card.GetCardBytes(), Representation = card.ToString(), DateIssued = DateTime.Now
        };

        /// <summary>
        /// A controller stored as the wizard saves one, at the fixture's device, bound to a new
        /// access right with the 24/7 schedule.
        /// </summary>
        private (int RightId, int PointId) StoreBoundController(string tag)
        {
            // The point's addresses and ports aim at the fixture's device, and an empty device
            // password is stored as null.
            using var db = Db();
            var state = _app.Device.State;
            var point = new ControlPoint
            {
                Name = "Cp" + tag, ConnectionModeCode = ConnectionMode.Network, IpAddress = "127.0.0.1",
                ConnectionIp = "127.0.0.1", ConnectionPort = _app.Device.Port, Port = _app.Device.Port,
                SerialNumber = (int)_app.Device.SerialNumber, ApPassword = string.IsNullOrEmpty(state.ApPassword) ? null : state.ApPassword
            };
            var right = new KeyUserAccessRights { Name = "Ar" + tag };
            db.Bindings.Add(new KeyAccessBindControlPoint
            {
                ControlPoint = point, KeyUserAccessRights = right, ControlPointInternalId = 1,
                KeyAccessScheduleId = db.KeyAccessSchedules.First(s => s.Name == "24/7").Id
            });
            db.SaveChanges();
            // The ids are read after SaveChanges, once the database has assigned them.
            return (right.Id, point.Id);
        }

        private void RemoveController(int pointId)
        {
            using var db = Db();
            // The bindings that reference the point are removed in the same save as the point
            // itself.
            db.Bindings.RemoveRange(db.Bindings.Where(b => b.ControlPointId == pointId));
            db.ControlPoints.Remove(db.ControlPoints.Find(pointId));
            db.SaveChanges();
        }

        /// <summary>
        /// Controllers that other tests stored and whose devices are gone are skipped, as the
        /// operator would.
        /// </summary>
        private void AnswerUnavailableControllers()
        {
            // Gives up after 20 rounds of 200 ms, about four seconds, or sooner once the UI
            // reports no pending operations, and answers Continue whenever a Continue / Cancel
            // prompt is shown.
            for (var i = 0; i < 20 && _app.Phone.Ui.Operations > 0; i++)
            {
                if (_app.Phone.Screen().Contains("Continue / Cancel")) Do("answer Continue");
                System.Threading.Thread.Sleep(200);
            }
        }

        /// <summary>
        /// The tag is the first six hex characters of a new GUID.
        /// </summary>
        private static string Tag() => Guid.NewGuid().ToString("N").Substring(0, 6);

        /// <summary>
        /// Each call builds a new context from the app's factory, and the caller disposes it.
        /// </summary>
        private EvvirenDbContext Db() => (EvvirenDbContext)_app.Resolve<IEvvirenDbContextFactory>().CreateEvvirenDbContext();

        /// <summary>
        /// The view model of the newest page of type T on the screen's stacks.
        /// </summary>
        private T Vm<T>() => _app.Phone.Invoke(() =>
        {
            // Lists a page followed by what it contains, depending on its kind: the flyout's
            // detail, the navigation stack or the tabs.
            IEnumerable<Page> All(Page p) => new[] { p }.Concat(p switch
            {
                FlyoutPage f => All(f.Detail),
                NavigationPage n => n.Navigation.NavigationStack.SelectMany(All),
                TabbedPage t => t.Children.SelectMany(All),
                _ => Enumerable.Empty<Page>()
            });
            var main = Application.Current.MainPage;
            // Modal pages come after the main tree, so Last picks the newest modal whose binding
            // context is a T, and it throws if no page matches.
            return All(main).Concat(main.Navigation.ModalStack.SelectMany(All)).Select(p => p.BindingContext).OfType<T>().Last();
        });

        /// <summary>
        /// Polls the DB until the query gives a value.
        /// </summary>
        private T Until<T>(Func<EvvirenDbContext, T> query, int seconds = 20) where T : class
        {
            // Each try uses a fresh context, so rows the app saved through its own context are
            // read from the database rather than from entities an older context already tracks.
            for (var clock = System.Diagnostics.Stopwatch.StartNew(); ; System.Threading.Thread.Sleep(100))
            {
                using (var db = Db())
                {
                    var value = query(db);
                    if (value != null) return value;
                }
                // The deadline is checked after the query, so one more try runs past it. The
                // timeout message carries the current screen to show where the UI stopped.
                if (clock.Elapsed.TotalSeconds > seconds) throw new TimeoutException("the DB did not show it:\n" + _app.Phone.Screen());
            }
        }

        private string Do(string command)
        {
            var screen = _app.Phone.Run(command);
            _out.WriteLine("> " + command + "\n" + screen);
            return screen;
        }

        private string OpenKeyUsers()
        {
            _app.Home();
            // Element 2 on the home screen opens the key users page, which is awaited before its
            // text is returned.
            _app.Phone.Run("tap 2");
            return _app.Phone.WaitFor("[KeyUsersPage]");
        }

        /// <summary>
        /// The number of the screen element whose line holds the text.
        /// </summary>
        private static int Num(string screen, string text) => AppFixture.ItemOf(screen, text);
    }
}
