/*
 * Builds the app's SQLite schema from nothing and can tear it down again. Up creates the eleven
 * tables in dependency order, so every table a foreign key points at already exists: the four
 * tables without foreign keys come first, then the tables that point at them, then the tables that
 * point at those. It then adds one non-unique index on each foreign key column. Down drops the
 * same eleven tables dependants first, so no table is dropped while another still references it.
 * The delete rule on each foreign key decides what a single row deletion removes or clears across
 * the schema.
 */
using System;
using ControllerApp.Services.SqLite;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace ControllerApp.Migrations
{
    /// <inheritdoc />
    [DbContext(typeof(EvvirenDbContext))]
    [Migration("20261213102259_InitialCreate")]
    public partial class InitialCreate : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // Departments, like the next three tables, references nothing, so it can be created
            // first. Its Name is required, and key users point here through an optional
            // DepartmentId.
            migrationBuilder.CreateTable(
                name: "Departments",
                columns: table => new
                {
                    Id = table.Column<int>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    Name = table.Column<string>(type: "TEXT", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_Departments", x => x.Id);
                });

            // Named schedule sets. The weekday rows in TimeSchedules and the rows in Bindings hang
            // off these ids, and both are removed with their set.
            migrationBuilder.CreateTable(
                name: "KeyAccessSchedules",
                columns: table => new
                {
                    Id = table.Column<int>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    Name = table.Column<string>(type: "TEXT", nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_KeyAccessSchedules", x => x.Id);
                });

            // Access rights, each with an optional name and description. Key users hold one
            // through an optional column, and Bindings tie a right to controllers.
            migrationBuilder.CreateTable(
                name: "KeyUsersAccessRights",
                columns: table => new
                {
                    Id = table.Column<int>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    Name = table.Column<string>(type: "TEXT", nullable: true),
                    Description = table.Column<string>(type: "TEXT", nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_KeyUsersAccessRights", x => x.Id);
                });

            // Locations group controllers and filter report settings. Deleting one removes its
            // controllers but only clears the location on saved report settings.
            migrationBuilder.CreateTable(
                name: "Locations",
                columns: table => new
                {
                    Id = table.Column<int>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    Name = table.Column<string>(type: "TEXT", nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_Locations", x => x.Id);
                });

            // One row per weekday of a schedule set. WeekDay is a plain integer, and the two start
            // and end pairs are optional TimeSpan values kept as TEXT, since SQLite has no time
            // type.
            migrationBuilder.CreateTable(
                name: "TimeSchedules",
                columns: table => new
                {
                    Id = table.Column<int>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    KeyAccessScheduleId = table.Column<int>(type: "INTEGER", nullable: false),
                    WeekDay = table.Column<int>(type: "INTEGER", nullable: false),
                    StartTime1 = table.Column<TimeSpan>(type: "TEXT", nullable: true),
                    EndTime1 = table.Column<TimeSpan>(type: "TEXT", nullable: true),
                    StartTime2 = table.Column<TimeSpan>(type: "TEXT", nullable: true),
                    EndTime2 = table.Column<TimeSpan>(type: "TEXT", nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_TimeSchedules", x => x.Id);
                    // Cascade: deleting a schedule set deletes its weekday rows with it, so none
                    // is left pointing at a missing set.
                    table.ForeignKey(
                        name: "FK_TimeSchedules_KeyAccessSchedules_KeyAccessScheduleId",
                        column: x => x.KeyAccessScheduleId,
                        principalTable: "KeyAccessSchedules",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            // Key users. DateEnd is an optional date stored as TEXT; IsActive, Antipassback and
            // LastSavedOffline are required booleans stored as INTEGER 0 or 1. RemoteId is a
            // required integer that references no table. Photo is TEXT here, while the backup
            // table keeps photo data as a BLOB.
            migrationBuilder.CreateTable(
                name: "KeyUsers",
                columns: table => new
                {
                    Id = table.Column<int>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    Name = table.Column<string>(type: "TEXT", nullable: true),
                    Surname = table.Column<string>(type: "TEXT", nullable: true),
                    KeyType = table.Column<int>(type: "INTEGER", nullable: false),
                    DateEnd = table.Column<DateTime>(type: "TEXT", nullable: true),
                    Email = table.Column<string>(type: "TEXT", nullable: true),
                    Phone = table.Column<string>(type: "TEXT", nullable: true),
                    DepartmentId = table.Column<int>(type: "INTEGER", nullable: true),
                    IsActive = table.Column<bool>(type: "INTEGER", nullable: false),
                    KeyUserAccessRightsId = table.Column<int>(type: "INTEGER", nullable: true),
                    Antipassback = table.Column<bool>(type: "INTEGER", nullable: false),
                    LastSavedOffline = table.Column<bool>(type: "INTEGER", nullable: false),
                    Photo = table.Column<string>(type: "TEXT", nullable: true),
                    RemoteId = table.Column<int>(type: "INTEGER", nullable: false)
                },
                constraints: table =>
                {
                    // Ids are AUTOINCREMENT, as in every table here, so SQLite does not hand out
                    // the id of a deleted row again.
                    table.PrimaryKey("PK_KeyUsers", x => x.Id);
                    // Cascade: deleting a department deletes its key users, and through the
                    // UserKeys rule their keys too, while report settings that named those users
                    // get KeyUserId set to null.
                    table.ForeignKey(
                        name: "FK_KeyUsers_Departments_DepartmentId",
                        column: x => x.DepartmentId,
                        principalTable: "Departments",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                    // Restrict: an access right can't be deleted while any key user still holds
                    // it, so those users must be moved off it first. Its bindings, by contrast,
                    // cascade away with it.
                    table.ForeignKey(
                        name: "FK_KeyUsers_KeyUsersAccessRights_KeyUserAccessRightsId",
                        column: x => x.KeyUserAccessRightsId,
                        principalTable: "KeyUsersAccessRights",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Restrict);
                });

            // Controllers. Name is the only required text column; the network, Wi-Fi, NTP and
            // master fields are optional, while the mode codes, flags, Port, ConnectionPort and
            // SerialNumber are required. RelayImpulseTime and AntiPassBackTime are REAL, while
            // RelayDelayTime is an optional INTEGER. The four Master columns keep a master's id,
            // IP, port and serial side by side, and only MasterControllerId is tied to another
            // row.
            migrationBuilder.CreateTable(
                name: "ControlPoints",
                columns: table => new
                {
                    Id = table.Column<int>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    Name = table.Column<string>(type: "TEXT", nullable: false),
                    LocationId = table.Column<int>(type: "INTEGER", nullable: true),
                    WorkModeCode = table.Column<int>(type: "INTEGER", nullable: false),
                    AccessModeCode = table.Column<int>(type: "INTEGER", nullable: false),
                    RelayModeCode = table.Column<int>(type: "INTEGER", nullable: false),
                    RelayImpulseTime = table.Column<double>(type: "REAL", nullable: true),
                    RelayDelayTime = table.Column<int>(type: "INTEGER", nullable: true),
                    LockMode = table.Column<bool>(type: "INTEGER", nullable: false),
                    ConnectionModeCode = table.Column<int>(type: "INTEGER", nullable: false),
                    IpAddress = table.Column<string>(type: "TEXT", nullable: true),
                    NetworkMask = table.Column<string>(type: "TEXT", nullable: true),
                    GateIp = table.Column<string>(type: "TEXT", nullable: true),
                    Dns = table.Column<string>(type: "TEXT", nullable: true),
                    Port = table.Column<int>(type: "INTEGER", nullable: false),
                    ConnectionIp = table.Column<string>(type: "TEXT", nullable: true),
                    DirectIp = table.Column<string>(type: "TEXT", nullable: true),
                    ConnectionPort = table.Column<int>(type: "INTEGER", nullable: false),
                    IsCloud = table.Column<bool>(type: "INTEGER", nullable: false),
                    SerialNumber = table.Column<int>(type: "INTEGER", nullable: false),
                    WifiSSID = table.Column<string>(type: "TEXT", nullable: true),
                    WifiPassword = table.Column<string>(type: "TEXT", nullable: true),
                    ApSSID = table.Column<string>(type: "TEXT", nullable: true),
                    ApPassword = table.Column<string>(type: "TEXT", nullable: true),
                    Buzzer = table.Column<bool>(type: "INTEGER", nullable: false),
                    DoorSensor = table.Column<bool>(type: "INTEGER", nullable: false),
                    Tamper = table.Column<bool>(type: "INTEGER", nullable: false),
                    DoorBreakAlarmOutControl = table.Column<bool>(type: "INTEGER", nullable: false),
                    AntiPassBackMode = table.Column<int>(type: "INTEGER", nullable: false),
                    AntiPassBackTime = table.Column<double>(type: "REAL", nullable: false),
                    RevertedByteOrder = table.Column<bool>(type: "INTEGER", nullable: false),
                    Device = table.Column<int>(type: "INTEGER", nullable: false),
                    DeviceVersion = table.Column<string>(type: "TEXT", nullable: true),
                    NtpServer = table.Column<string>(type: "TEXT", nullable: true),
                    NtpInterval = table.Column<short>(type: "INTEGER", nullable: false),
                    UseNtp = table.Column<bool>(type: "INTEGER", nullable: false),
                    EntryReader = table.Column<bool>(type: "INTEGER", nullable: false),
                    ColorLevel = table.Column<double>(type: "REAL", nullable: false),
                    HexColor = table.Column<string>(type: "TEXT", nullable: true),
                    LedForm = table.Column<int>(type: "INTEGER", nullable: false),
                    Protocol485 = table.Column<bool>(type: "INTEGER", nullable: false),
                    MasterControllerId = table.Column<int>(type: "INTEGER", nullable: true),
                    MasterControllerIp = table.Column<string>(type: "TEXT", nullable: true),
                    MasterControllerPort = table.Column<int>(type: "INTEGER", nullable: true),
                    MasterSerialNumber = table.Column<int>(type: "INTEGER", nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_ControlPoints", x => x.Id);
                    // Self reference: a controller may name another controller as its master. No
                    // delete rule is passed, so the database takes no action on controllers that
                    // still point at a deleted master.
                    table.ForeignKey(
                        name: "FK_ControlPoints_ControlPoints_MasterControllerId",
                        column: x => x.MasterControllerId,
                        principalTable: "ControlPoints",
                        principalColumn: "Id");
                    // Cascade: deleting a location deletes its controllers, which in turn deletes
                    // their bindings and report rows and clears them from report settings. A
                    // controller without a location is allowed.
                    table.ForeignKey(
                        name: "FK_ControlPoints_Locations_LocationId",
                        column: x => x.LocationId,
                        principalTable: "Locations",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            // Keys issued to a key user. Key holds bytes as an optional BLOB, RawKey is a required
            // unsigned integer stored as INTEGER, and DateIssued is required. Number and Type are
            // required integers with no table behind them.
            migrationBuilder.CreateTable(
                name: "UserKeys",
                columns: table => new
                {
                    Id = table.Column<int>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    Number = table.Column<int>(type: "INTEGER", nullable: false),
                    Type = table.Column<int>(type: "INTEGER", nullable: false),
                    Key = table.Column<byte[]>(type: "BLOB", nullable: true),
                    RawKey = table.Column<uint>(type: "INTEGER", nullable: false),
                    KeyUserId = table.Column<int>(type: "INTEGER", nullable: false),
                    DateIssued = table.Column<DateTime>(type: "TEXT", nullable: false),
                    Representation = table.Column<string>(type: "TEXT", nullable: true),
                    AdditionalData = table.Column<string>(type: "TEXT", nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_UserKeys", x => x.Id);
                    // Cascade: a key user's keys are deleted with the key user, so no key is left
                    // without an owner.
                    table.ForeignKey(
                        name: "FK_UserKeys_KeyUsers_KeyUserId",
                        column: x => x.KeyUserId,
                        principalTable: "KeyUsers",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            // Each binding joins exactly one access right, one controller and one schedule set;
            // all three ids are required, so a binding can't exist half formed.
            // ControlPointInternalId is a plain required integer, not a foreign key. Nothing in
            // the schema stops two rows with the same right and controller.
            migrationBuilder.CreateTable(
                name: "Bindings",
                columns: table => new
                {
                    Id = table.Column<int>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    KeyUserAccessRightsId = table.Column<int>(type: "INTEGER", nullable: false),
                    ControlPointId = table.Column<int>(type: "INTEGER", nullable: false),
                    ControlPointInternalId = table.Column<int>(type: "INTEGER", nullable: false),
                    KeyAccessScheduleId = table.Column<int>(type: "INTEGER", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_Bindings", x => x.Id);
                    // All three foreign keys cascade, so deleting the controller, the schedule set
                    // or the access right removes every binding that uses it.
                    table.ForeignKey(
                        name: "FK_Bindings_ControlPoints_ControlPointId",
                        column: x => x.ControlPointId,
                        principalTable: "ControlPoints",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                    table.ForeignKey(
                        name: "FK_Bindings_KeyAccessSchedules_KeyAccessScheduleId",
                        column: x => x.KeyAccessScheduleId,
                        principalTable: "KeyAccessSchedules",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                    // An access right's deletion cascades here but is blocked by the Restrict rule
                    // on KeyUsers while users still hold it, so its bindings only go once those
                    // users are moved.
                    table.ForeignKey(
                        name: "FK_Bindings_KeyUsersAccessRights_KeyUserAccessRightsId",
                        column: x => x.KeyUserAccessRightsId,
                        principalTable: "KeyUsersAccessRights",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            // Event log rows per controller. EventTime is a required 64-bit integer rather than a
            // date column, and Event and EventSource are required integers.
            migrationBuilder.CreateTable(
                name: "Reports",
                columns: table => new
                {
                    Id = table.Column<int>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    EventTime = table.Column<long>(type: "INTEGER", nullable: false),
                    Event = table.Column<int>(type: "INTEGER", nullable: false),
                    EventSource = table.Column<int>(type: "INTEGER", nullable: false),
                    ControllerId = table.Column<int>(type: "INTEGER", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_Reports", x => x.Id);
                    // Cascade: removing a controller removes its report rows, so the log only
                    // holds events of controllers that still exist.
                    table.ForeignKey(
                        name: "FK_Reports_ControlPoints_ControllerId",
                        column: x => x.ControllerId,
                        principalTable: "ControlPoints",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            // Saved report filters. Name is required, while the date range, the time frame and
            // every filter id are optional; the time frame is kept as TEXT.
            migrationBuilder.CreateTable(
                name: "ReportSettings",
                columns: table => new
                {
                    Id = table.Column<int>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    Name = table.Column<string>(type: "TEXT", nullable: false),
                    FromDate = table.Column<DateTime>(type: "TEXT", nullable: true),
                    ToDate = table.Column<DateTime>(type: "TEXT", nullable: true),
                    EventType = table.Column<int>(type: "INTEGER", nullable: false),
                    DepartmentId = table.Column<int>(type: "INTEGER", nullable: true),
                    LocationId = table.Column<int>(type: "INTEGER", nullable: true),
                    ControlPointId = table.Column<int>(type: "INTEGER", nullable: true),
                    KeyUserId = table.Column<int>(type: "INTEGER", nullable: true),
                    StartTimeFrame = table.Column<TimeSpan>(type: "TEXT", nullable: true),
                    EndTimeFrame = table.Column<TimeSpan>(type: "TEXT", nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_ReportSettings", x => x.Id);
                    // The four filter keys all use SetNull, so deleting a controller, department,
                    // key user or location keeps the saved setting and only empties that one
                    // filter column.
                    table.ForeignKey(
                        name: "FK_ReportSettings_ControlPoints_ControlPointId",
                        column: x => x.ControlPointId,
                        principalTable: "ControlPoints",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.SetNull);
                    table.ForeignKey(
                        name: "FK_ReportSettings_Departments_DepartmentId",
                        column: x => x.DepartmentId,
                        principalTable: "Departments",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.SetNull);
                    // A key user removed by a department cascade also goes through this rule, so
                    // one department deletion can clear both DepartmentId and KeyUserId on the
                    // same setting.
                    table.ForeignKey(
                        name: "FK_ReportSettings_KeyUsers_KeyUserId",
                        column: x => x.KeyUserId,
                        principalTable: "KeyUsers",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.SetNull);
                    // Likewise a location deletion clears LocationId directly and, through the
                    // cascaded controllers, ControlPointId.
                    table.ForeignKey(
                        name: "FK_ReportSettings_Locations_LocationId",
                        column: x => x.LocationId,
                        principalTable: "Locations",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.SetNull);
                });

            // One non-unique index per foreign key column follows, so lookups and cascade checks
            // by parent id don't scan whole tables. None is unique, and columns such as IpAddress
            // get no index and no uniqueness rule from the schema.
            migrationBuilder.CreateIndex(
                name: "IX_Bindings_ControlPointId",
                table: "Bindings",
                column: "ControlPointId");

            migrationBuilder.CreateIndex(
                name: "IX_Bindings_KeyAccessScheduleId",
                table: "Bindings",
                column: "KeyAccessScheduleId");

            // Serves queries that filter bindings by access right, as ControlPointService does.
            migrationBuilder.CreateIndex(
                name: "IX_Bindings_KeyUserAccessRightsId",
                table: "Bindings",
                column: "KeyUserAccessRightsId");

            migrationBuilder.CreateIndex(
                name: "IX_ControlPoints_LocationId",
                table: "ControlPoints",
                column: "LocationId");

            // Lets the database find the controllers that name a given master.
            migrationBuilder.CreateIndex(
                name: "IX_ControlPoints_MasterControllerId",
                table: "ControlPoints",
                column: "MasterControllerId");

            migrationBuilder.CreateIndex(
                name: "IX_KeyUsers_DepartmentId",
                table: "KeyUsers",
                column: "DepartmentId");

            migrationBuilder.CreateIndex(
                name: "IX_KeyUsers_KeyUserAccessRightsId",
                table: "KeyUsers",
                column: "KeyUserAccessRightsId");

            migrationBuilder.CreateIndex(
                name: "IX_Reports_ControllerId",
                table: "Reports",
                column: "ControllerId");

            migrationBuilder.CreateIndex(
                name: "IX_ReportSettings_ControlPointId",
                table: "ReportSettings",
                column: "ControlPointId");

            migrationBuilder.CreateIndex(
                name: "IX_ReportSettings_DepartmentId",
                table: "ReportSettings",
                column: "DepartmentId");

            migrationBuilder.CreateIndex(
                name: "IX_ReportSettings_KeyUserId",
                table: "ReportSettings",
                column: "KeyUserId");

            migrationBuilder.CreateIndex(
                name: "IX_ReportSettings_LocationId",
                table: "ReportSettings",
                column: "LocationId");

            migrationBuilder.CreateIndex(
                name: "IX_TimeSchedules_KeyAccessScheduleId",
                table: "TimeSchedules",
                column: "KeyAccessScheduleId");

            migrationBuilder.CreateIndex(
                name: "IX_UserKeys_KeyUserId",
                table: "UserKeys",
                column: "KeyUserId");
        }

        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Down reverses Up: tables that hold foreign keys go first, and KeyUsersAccessRights,
            // which both KeyUsers and Bindings reference, goes last. Dropping a table in SQLite
            // also drops its indexes, so none is dropped separately.
            migrationBuilder.DropTable(
                name: "Bindings");

            migrationBuilder.DropTable(
                name: "Reports");

            migrationBuilder.DropTable(
                name: "ReportSettings");

            migrationBuilder.DropTable(
                name: "TimeSchedules");

            migrationBuilder.DropTable(
                name: "UserKeys");

            // ControlPoints goes only after all three tables that point at it, and before
            // Locations, which it points at.
            migrationBuilder.DropTable(
                name: "ControlPoints");

            migrationBuilder.DropTable(
                name: "KeyAccessSchedules");

            // KeyUsers follows UserKeys and ReportSettings, its two dependants, and precedes
            // Departments and KeyUsersAccessRights.
            migrationBuilder.DropTable(
                name: "KeyUsers");

            migrationBuilder.DropTable(
                name: "Locations");

            migrationBuilder.DropTable(
                name: "Departments");

            migrationBuilder.DropTable(
                name: "KeyUsersAccessRights");
        }
    }
}
