/*
 * Builds and tears down the SQLite schema for error notifications, FTP server groups and their
 * servers, instruments, their files and file details, printers and print servers. Up creates each
 * table with its primary key and any foreign key, then adds one index per foreign-key column; Down
 * drops the same eight tables. Both methods order their steps so that a referenced table exists
 * before any table pointing at it and outlives it on the way down. The designer half of this
 * partial class describes the same tables, columns and cascading relationships as the model this
 * migration produces.
 */
using System;
using Microsoft.EntityFrameworkCore.Migrations;

namespace ReviewerServices.Data.Migrations
{
    public partial class InitialNewMigration : Migration
    {
        /// <summary>
        /// Creates the schema in dependency order: the four tables with no foreign keys first, then
        /// FtpServer and Instrument, which reference FtpServerGroup, then UhhFile, which references
        /// Instrument, and last UhhFileDetail, which references UhhFile.
        /// </summary>
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // Rejects a null builder before any operation is queued, so a failed call changes no
            // part of the schema.
            if (migrationBuilder == null)
            {
                throw new ArgumentNullException("Missing argument");
            }
            
            // Every table's Id carries the Sqlite:Autoincrement annotation, so SQLite assigns the
            // key on insert; value columns such as bools and counts are non-nullable, while
            // strings and the optional timestamps here accept null.
            migrationBuilder.CreateTable(
                name: "ErrorNotification",
                columns: table => new
                {
                    Id = table.Column<int>(nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    Acknowledged = table.Column<bool>(nullable: false),
                    AcknowledgedTime = table.Column<DateTime>(nullable: true),
                    AttemptCollectedTime = table.Column<DateTime>(nullable: true),
                    InstrumentName = table.Column<string>(nullable: true),
                    Message = table.Column<string>(nullable: true),
                    Resolved = table.Column<bool>(nullable: false),
                    ResolvedTime = table.Column<DateTime>(nullable: true),
                    ServerAddresses = table.Column<string>(nullable: true),
                    UserName = table.Column<string>(nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_ErrorNotification", x => x.Id);
                });

            // FtpServerGroup must be created before FtpServer and Instrument, because both declare
            // foreign keys whose principal table is this one.
            migrationBuilder.CreateTable(
                name: "FtpServerGroup",
                columns: table => new
                {
                    Id = table.Column<int>(nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    Disabled = table.Column<bool>(nullable: false),
                    FtpLastPullTime = table.Column<DateTime>(nullable: false),
                    FtpLastSuccessPullTime = table.Column<DateTime>(nullable: false),
                    FtpPullInterval = table.Column<TimeSpan>(nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_FtpServerGroup", x => x.Id);
                });

            // Printer and PrintServer have no relationships to other tables, so their position in
            // the sequence does not matter.
            migrationBuilder.CreateTable(
                name: "Printer",
                columns: table => new
                {
                    Id = table.Column<int>(nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    PrinterName = table.Column<string>(nullable: true),
                    Selected = table.Column<bool>(nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_Printer", x => x.Id);
                });

            migrationBuilder.CreateTable(
                name: "PrintServer",
                columns: table => new
                {
                    Id = table.Column<int>(nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    ServerId = table.Column<string>(nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_PrintServer", x => x.Id);
                });

            migrationBuilder.CreateTable(
                name: "FtpServer",
                columns: table => new
                {
                    Id = table.Column<int>(nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    ConsecutiveFailureCount = table.Column<int>(nullable: false),
                    Disabled = table.Column<bool>(nullable: false),
                    FtpPassword = table.Column<string>(nullable: true),
                    FtpServerGroupId = table.Column<int>(nullable: false),
                    FtpUser = table.Column<string>(nullable: true),
                    NetAddress = table.Column<string>(nullable: true),
                    TotalFailureCount = table.Column<int>(nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_FtpServer", x => x.Id);
                    // With cascade delete, removing an FtpServerGroup row also removes every
                    // FtpServer row whose FtpServerGroupId matches it.
                    table.ForeignKey(
                        name: "FK_FtpServer_FtpServerGroup_FtpServerGroupId",
                        column: x => x.FtpServerGroupId,
                        principalTable: "FtpServerGroup",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            migrationBuilder.CreateTable(
                name: "Instrument",
                columns: table => new
                {
                    Id = table.Column<int>(nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    Deleted = table.Column<bool>(nullable: false),
                    Directory = table.Column<string>(nullable: true),
                    Disabled = table.Column<bool>(nullable: false),
                    FtpServerGroupId = table.Column<int>(nullable: false),
                    InstrumentId = table.Column<int>(nullable: false),
                    Name = table.Column<string>(nullable: true),
                    PullCount = table.Column<int>(nullable: false),
                    Type = table.Column<string>(nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_Instrument", x => x.Id);
                    // Cascades from the group as well; for example, deleting group 3 removes its
                    // instruments, and through the rules below their UhhFile rows and those files'
                    // UhhFileDetail rows, in one chain.
                    table.ForeignKey(
                        name: "FK_Instrument_FtpServerGroup_FtpServerGroupId",
                        column: x => x.FtpServerGroupId,
                        principalTable: "FtpServerGroup",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            // Depends on Instrument already existing; InstrumentId here is the foreign key to
            // Instrument.Id, not to the Instrument table's own InstrumentId column.
            migrationBuilder.CreateTable(
                name: "UhhFile",
                columns: table => new
                {
                    Id = table.Column<int>(nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    ConsecutiveUploadFailureCount = table.Column<int>(nullable: false),
                    DeletedInServer = table.Column<bool>(nullable: false),
                    Directory = table.Column<string>(nullable: true),
                    ForceFtpPull = table.Column<bool>(nullable: false),
                    ForcePush = table.Column<bool>(nullable: false),
                    InstrumentId = table.Column<int>(nullable: false),
                    LastFtpPull = table.Column<DateTime>(nullable: false),
                    LastFtpPullSize = table.Column<int>(nullable: false),
                    LastPush = table.Column<DateTime>(nullable: false),
                    LastPushSize = table.Column<int>(nullable: false),
                    Name = table.Column<string>(nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_UhhFile", x => x.Id);
                    // Deleting an Instrument row removes all of its UhhFile rows, which in turn
                    // triggers the UhhFileDetail cascade.
                    table.ForeignKey(
                        name: "FK_UhhFile_Instrument_InstrumentId",
                        column: x => x.InstrumentId,
                        principalTable: "Instrument",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            // Last table in the chain; each detail row belongs to exactly one UhhFile through the
            // non-nullable UhhFileId.
            migrationBuilder.CreateTable(
                name: "UhhFileDetail",
                columns: table => new
                {
                    Id = table.Column<int>(nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    Location = table.Column<string>(nullable: true),
                    Size = table.Column<int>(nullable: false),
                    UhhFileId = table.Column<int>(nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_UhhFileDetail", x => x.Id);
                    table.ForeignKey(
                        name: "FK_UhhFileDetail_UhhFile_UhhFileId",
                        column: x => x.UhhFileId,
                        principalTable: "UhhFile",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            // Indexes are added after all tables exist, one per foreign-key column, to speed up
            // lookups and the cascade deletes that search the child table by parent Id.
            migrationBuilder.CreateIndex(
                name: "IX_FtpServer_FtpServerGroupId",
                table: "FtpServer",
                column: "FtpServerGroupId");

            migrationBuilder.CreateIndex(
                name: "IX_Instrument_FtpServerGroupId",
                table: "Instrument",
                column: "FtpServerGroupId");

            migrationBuilder.CreateIndex(
                name: "IX_UhhFile_InstrumentId",
                table: "UhhFile",
                column: "InstrumentId");

            migrationBuilder.CreateIndex(
                name: "IX_UhhFileDetail_UhhFileId",
                table: "UhhFileDetail",
                column: "UhhFileId");
        }

        /// <summary>
        /// Reverses Up by dropping every table it created; child tables are dropped before the
        /// parents they reference so no drop runs while a foreign key still points at its table.
        /// </summary>
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Same guard as in Up: a null builder throws before any table is dropped.
            if (migrationBuilder == null)
            {
                throw new ArgumentNullException("Missing argument");
            }
            
            // ErrorNotification has no relationships, so dropping it first has no effect on the
            // others.
            migrationBuilder.DropTable(
                name: "ErrorNotification");

            // FtpServer references FtpServerGroup, so it has to be dropped before FtpServerGroup
            // at the end of this method.
            migrationBuilder.DropTable(
                name: "FtpServer");

            migrationBuilder.DropTable(
                name: "Printer");

            migrationBuilder.DropTable(
                name: "PrintServer");

            // UhhFileDetail is dropped ahead of UhhFile because its foreign key references
            // UhhFile.
            migrationBuilder.DropTable(
                name: "UhhFileDetail");

            // UhhFile goes next, before Instrument, which it references.
            migrationBuilder.DropTable(
                name: "UhhFile");

            migrationBuilder.DropTable(
                name: "Instrument");

            // FtpServerGroup is dropped last, once both FtpServer and Instrument, the tables that
            // reference it, are gone; the indexes created in Up are removed together with their
            // tables, so no separate DropIndex step is needed.
            migrationBuilder.DropTable(
                name: "FtpServerGroup");
        }
    }
}
