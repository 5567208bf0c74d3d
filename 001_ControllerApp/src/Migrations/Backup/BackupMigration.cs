/*
 * Defines the schema of a backup database: BackupInitialCreate replays the main InitialCreate
 * schema under BackupDbContext, and BackupMigration then adds two tables for data kept outside the
 * main schema. EF orders migrations by id, and the main id begins with digits, which sort before
 * the letters of "BackupMigration", so the main tables are created first.
 */
using ControllerApp.Services.SqLite;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace ControllerApp.Migrations.Backup
{
    /// <summary>
    /// The backup context starts from the main schema: the same migration, under the same id.
    /// </summary>
    [DbContext(typeof(BackupDbContext))]
    [Migration("20261213102259_InitialCreate")]
    public class BackupInitialCreate : InitialCreate
    {
    }

    /// <summary>
    /// The backup tables. BackupService removes them, and this history row, from a restored
    /// database.
    /// </summary>
    [DbContext(typeof(BackupDbContext))]
    [Migration("BackupMigration")]
    public class BackupMigration : Migration
    {
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // One photo row per key user, keyed by KeyUserId, with the image bytes as a BLOB and
            // its file name; there is no foreign key to KeyUsers.
            migrationBuilder.CreateTable(
                name: "BackupPhotos",
                columns: table => new
                {
                    KeyUserId = table.Column<int>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    Photo = table.Column<byte[]>(type: "BLOB", nullable: true),
                    Filename = table.Column<string>(type: "TEXT", nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_BackupPhotos", x => x.KeyUserId);
                });

            // A text key-value table; Key is the primary key, so each key holds at most one value.
            migrationBuilder.CreateTable(
                name: "BackupStorage",
                columns: table => new
                {
                    Key = table.Column<string>(type: "TEXT", nullable: false),
                    Value = table.Column<string>(type: "TEXT", nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_BackupStorage", x => x.Key);
                });
        }

        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Down removes only the two backup tables; the main schema stays for
            // BackupInitialCreate's Down.
            migrationBuilder.DropTable(
                name: "BackupPhotos");

            migrationBuilder.DropTable(
                name: "BackupStorage");
        }
    }
}
