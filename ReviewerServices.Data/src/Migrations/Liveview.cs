/*
 * Applies one Entity Framework Core migration that adds Modbus settings to the existing FtpServer
 * table and creates nine Modbus tables, each with a SQLite autoincrement integer key. The tables
 * form a tree rooted at ModbusService: data sources and instrument info rows point to a service,
 * group infos hang off an instrument, batch fields and channels hang off a group, and alarms hang
 * off a channel. ModbusDataSourceValue rows link to both a data source and an instrument info row.
 * Up runs its steps in order: column additions first, then tables with each principal created
 * before its dependents, then one index per foreign key column.
 */
using System;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace ReviewerServices.Data.Migrations
{
    /// <inheritdoc />
    [DbContext(typeof(ServicesDbContext))]
    [Migration("20231211150933_Liveview")]
    public partial class Liveview : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // Nullable, so every FtpServer row that already exists gets NULL here and no default
            // value is needed.
            migrationBuilder.AddColumn<int>(
                name: "ModbusNetPort",
                table: "FtpServer",
                nullable: true);

            // Also nullable, so existing rows get NULL, the same as the port column above.
            migrationBuilder.AddColumn<int>(
                name: "ModbusSlaveAddress",
                table: "FtpServer",
                nullable: true);

            // Non-nullable, so a default is required. SQLite rejects adding a NOT NULL column
            // without one to a table that already has rows. With the default, every existing
            // FtpServer row reads false.
            migrationBuilder.AddColumn<bool>(
                name: "UseModbus",
                table: "FtpServer",
                nullable: false,
                defaultValue: false);

            // This table declares no foreign key and no index. Its ServiceId is a plain long,
            // while the other tables use nullable int ServiceId columns that reference
            // ModbusService. No database constraint ties these rows to a service.
            migrationBuilder.CreateTable(
                name: "ModbusDeviceDll",
                columns: table => new
                {
                    Id = table.Column<int>(nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    Name = table.Column<string>(nullable: true),
                    ServiceId = table.Column<long>(nullable: false),
                    Selected = table.Column<bool>(nullable: false),
                    IsInstalled = table.Column<bool>(nullable: false)
                },
                constraints: table =>
                {
                    // In SQLite, the Autoincrement annotation on this key gives INTEGER PRIMARY
                    // KEY AUTOINCREMENT. Ids keep rising and are not reused after rows are
                    // deleted.
                    table.PrimaryKey("PK_ModbusDeviceDll", x => x.Id);
                });

            // This is the root principal table and must exist before ModbusDataSource and
            // ModbusInstrumentInfo, whose foreign keys name it. FromDateTime and ToDateTime are
            // non-nullable, so every inserted row needs both values.
            migrationBuilder.CreateTable(
                name: "ModbusService",
                columns: table => new
                {
                    Id = table.Column<int>(nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    Name = table.Column<string>(nullable: true),
                    ReferenceNumber = table.Column<int>(nullable: false),
                    PauseConnection = table.Column<bool>(nullable: false),
                    BatchResetEnabled = table.Column<bool>(nullable: false),
                    Status = table.Column<string>(nullable: true),
                    ConnectionState = table.Column<string>(nullable: true),
                    SlaveAddress = table.Column<int>(nullable: true),
                    ModbusDeviceDll = table.Column<string>(nullable: true),
                    IpAddress = table.Column<string>(nullable: true),
                    Description = table.Column<string>(nullable: true),
                    FromDateTime = table.Column<DateTime>(nullable: false),
                    Comment = table.Column<string>(nullable: true),
                    ToDateTime = table.Column<DateTime>(nullable: false),
                    UseDeviceTime = table.Column<bool>(nullable: false),
                    SerialNumber = table.Column<string>(nullable: true),
                    SwVersion = table.Column<string>(nullable: true),
                    IsActive = table.Column<bool>(nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_ModbusService", x => x.Id);
                });

            // ModbusChannelId is a plain nullable int with no foreign key declared. The database
            // does not check it against ModbusChannel, which is created later in this method. Only
            // ServiceId is constrained.
            migrationBuilder.CreateTable(
                name: "ModbusDataSource",
                columns: table => new
                {
                    Id = table.Column<int>(nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    Name = table.Column<string>(nullable: true),
                    Unit = table.Column<string>(nullable: true),
                    ModbusChannelId = table.Column<int>(nullable: true),
                    Kind = table.Column<int>(nullable: false),
                    ReferenceNumber = table.Column<int>(nullable: false),
                    Enabled = table.Column<bool>(nullable: false),
                    IsLogged = table.Column<bool>(nullable: false),
                    Category = table.Column<int>(nullable: false),
                    Acknowledged = table.Column<bool>(nullable: false),
                    Type = table.Column<int>(nullable: false),
                    AlarmMessage = table.Column<string>(nullable: true),
                    Active = table.Column<bool>(nullable: false),
                    Priority = table.Column<int>(nullable: false),
                    ServiceId = table.Column<int>(nullable: true),
                    Format = table.Column<string>(nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_ModbusDataSource", x => x.Id);
                    // Restrict means a ModbusService row cannot be deleted while any data source
                    // still points to it. Those data sources must be removed or have ServiceId set
                    // to NULL first. A NULL ServiceId is allowed and satisfies the constraint.
                    table.ForeignKey(
                        name: "FK_ModbusDataSource_ModbusService_ServiceId",
                        column: x => x.ServiceId,
                        principalTable: "ModbusService",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Restrict);
                });

            // SlaveAddress is non-nullable here, but ModbusService.SlaveAddress is nullable, so
            // the two columns accept different values.
            migrationBuilder.CreateTable(
                name: "ModbusInstrumentInfo",
                columns: table => new
                {
                    Id = table.Column<int>(nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    IsConnected = table.Column<bool>(nullable: false),
                    IsSimulated = table.Column<bool>(nullable: false),
                    Kind = table.Column<int>(nullable: false),
                    ReferenceNumber = table.Column<int>(nullable: false),
                    Name = table.Column<string>(nullable: true),
                    Category = table.Column<int>(nullable: false),
                    SerialNumber = table.Column<string>(nullable: true),
                    GroupCount = table.Column<int>(nullable: false),
                    TemplateId = table.Column<int>(nullable: true),
                    SwVersion = table.Column<string>(nullable: true),
                    ChannelCount = table.Column<int>(nullable: false),
                    AlarmCount = table.Column<int>(nullable: false),
                    BatchFieldCount = table.Column<int>(nullable: false),
                    InstrumentType = table.Column<string>(nullable: true),
                    TableCount = table.Column<int>(nullable: false),
                    SlaveAddress = table.Column<int>(nullable: false),
                    ServiceId = table.Column<int>(nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_ModbusInstrumentInfo", x => x.Id);
                    // This is the same Restrict rule as for data sources. Deleting a service fails
                    // while an instrument info row references it, so the service's cascades never
                    // reach groups, channels or alarms.
                    table.ForeignKey(
                        name: "FK_ModbusInstrumentInfo_ModbusService_ServiceId",
                        column: x => x.ServiceId,
                        principalTable: "ModbusService",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Restrict);
                });

            // Created after both ModbusDataSource and ModbusInstrumentInfo because it holds
            // foreign keys to each. Both links are nullable, so a value row may reference either
            // one, both or neither.
            migrationBuilder.CreateTable(
                name: "ModbusDataSourceValue",
                columns: table => new
                {
                    Id = table.Column<int>(nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    DataSourceId = table.Column<int>(nullable: true),
                    ModbusInstrumentInfoId = table.Column<int>(nullable: true),
                    ParameterName = table.Column<string>(nullable: true),
                    BlockNumberInGroup = table.Column<int>(nullable: false),
                    BlockNumberInTable = table.Column<int>(nullable: false),
                    Kind = table.Column<int>(nullable: false),
                    GroupNumber = table.Column<int>(nullable: false),
                    AuditEntryId = table.Column<int>(nullable: false),
                    Changed = table.Column<bool>(nullable: false),
                    BatchName = table.Column<string>(nullable: true),
                    Unit = table.Column<string>(nullable: true),
                    Line = table.Column<int>(nullable: false),
                    Order = table.Column<int>(nullable: false),
                    ValueBeforeChange = table.Column<float>(nullable: false),
                    Value = table.Column<float>(nullable: false),
                    Section = table.Column<string>(nullable: true),
                    Header = table.Column<string>(nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_ModbusDataSourceValue", x => x.Id);
                    // Restrict blocks deleting a data source that still has value rows pointing to
                    // it.
                    table.ForeignKey(
                        name: "FK_ModbusDataSourceValue_ModbusDataSource_DataSourceId",
                        column: x => x.DataSourceId,
                        principalTable: "ModbusDataSource",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Restrict);
                    // Restrict here overrides the cascades below. For example, an instrument info
                    // row with one value row pointing to it cannot be deleted, so its groups,
                    // channels and alarms stay as they are.
                    table.ForeignKey(
                        name: "FK_ModbusDataSourceValue_ModbusInstrumentInfo_ModbusInstrumentInfoId",
                        column: x => x.ModbusInstrumentInfoId,
                        principalTable: "ModbusInstrumentInfo",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Restrict);
                });

            // A group belongs to at most one instrument info row through ModbusInstrumentInfoId.
            // The column is nullable, so a group with NULL there is not tied to any instrument.
            migrationBuilder.CreateTable(
                name: "ModbusGroupInfo",
                columns: table => new
                {
                    Id = table.Column<int>(nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    ReferenceNumber = table.Column<int>(nullable: false),
                    NamePrefix = table.Column<string>(nullable: true),
                    IsRepeated = table.Column<bool>(nullable: false),
                    RepetitionCount = table.Column<int>(nullable: false),
                    StartAddress = table.Column<int>(nullable: false),
                    ModbusInstrumentInfoId = table.Column<int>(nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_ModbusGroupInfo", x => x.Id);
                    // Cascade deletes an instrument's groups when the instrument is deleted, and
                    // that in turn triggers the batch field and channel cascades below.
                    table.ForeignKey(
                        name: "FK_ModbusGroupInfo_ModbusInstrumentInfo_ModbusInstrumentInfoId",
                        column: x => x.ModbusInstrumentInfoId,
                        principalTable: "ModbusInstrumentInfo",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            // Must follow ModbusGroupInfo, since its only foreign key names that table.
            migrationBuilder.CreateTable(
                name: "ModbusBatchField",
                columns: table => new
                {
                    Id = table.Column<int>(nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    ReferenceNumber = table.Column<int>(nullable: false),
                    Name = table.Column<string>(nullable: true),
                    ModbusGroupInfoId = table.Column<int>(nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_ModbusBatchField", x => x.Id);
                    // Cascade removes a group's batch fields along with the group.
                    table.ForeignKey(
                        name: "FK_ModbusBatchField_ModbusGroupInfo_ModbusGroupInfoId",
                        column: x => x.ModbusGroupInfoId,
                        principalTable: "ModbusGroupInfo",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            // Created before ModbusAlarm because alarms reference channels.
            migrationBuilder.CreateTable(
                name: "ModbusChannel",
                columns: table => new
                {
                    Id = table.Column<int>(nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    ReferenceNumber = table.Column<int>(nullable: false),
                    Name = table.Column<string>(nullable: true),
                    Type = table.Column<int>(nullable: false),
                    Decimals = table.Column<int>(nullable: false),
                    Unit = table.Column<string>(nullable: true),
                    Address = table.Column<int>(nullable: false),
                    ModbusGroupInfoId = table.Column<int>(nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_ModbusChannel", x => x.Id);
                    // Cascade removes a group's channels, which then removes their alarms. For
                    // example, deleting an instrument info row with 2 groups, each holding 3
                    // channels with 1 alarm each, deletes 2 groups, 6 channels and 6 alarms,
                    // provided no value row blocks it.
                    table.ForeignKey(
                        name: "FK_ModbusChannel_ModbusGroupInfo_ModbusGroupInfoId",
                        column: x => x.ModbusGroupInfoId,
                        principalTable: "ModbusGroupInfo",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            // This is the deepest table in the tree and is created last. Threshold is a
            // non-nullable float.
            migrationBuilder.CreateTable(
                name: "ModbusAlarm",
                columns: table => new
                {
                    Id = table.Column<int>(nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    ReferenceNumber = table.Column<int>(nullable: false),
                    Type = table.Column<int>(nullable: false),
                    Priority = table.Column<int>(nullable: false),
                    Threshold = table.Column<float>(nullable: false),
                    ModbusChannelId = table.Column<int>(nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_ModbusAlarm", x => x.Id);
                    // Cascade is the last link of the chain that runs from instrument info through
                    // group and channel to alarm.
                    table.ForeignKey(
                        name: "FK_ModbusAlarm_ModbusChannel_ModbusChannelId",
                        column: x => x.ModbusChannelId,
                        principalTable: "ModbusChannel",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            // Each index in this group covers exactly one foreign key column created above: eight
            // foreign keys and eight indexes. The indexes speed up finding a parent's children and
            // the checks the database runs when a parent row is deleted.
            migrationBuilder.CreateIndex(
                name: "IX_ModbusAlarm_ModbusChannelId",
                table: "ModbusAlarm",
                column: "ModbusChannelId");

            // This index serves the batch field cascade from ModbusGroupInfo.
            migrationBuilder.CreateIndex(
                name: "IX_ModbusBatchField_ModbusGroupInfoId",
                table: "ModbusBatchField",
                column: "ModbusGroupInfoId");

            // This index serves the channel cascade from ModbusGroupInfo.
            migrationBuilder.CreateIndex(
                name: "IX_ModbusChannel_ModbusGroupInfoId",
                table: "ModbusChannel",
                column: "ModbusGroupInfoId");

            // This index is used when checking the Restrict rule as a ModbusService row is
            // deleted.
            migrationBuilder.CreateIndex(
                name: "IX_ModbusDataSource_ServiceId",
                table: "ModbusDataSource",
                column: "ServiceId");

            // This index serves the Restrict check when a data source row is deleted.
            migrationBuilder.CreateIndex(
                name: "IX_ModbusDataSourceValue_DataSourceId",
                table: "ModbusDataSourceValue",
                column: "DataSourceId");

            // This is the second index on the value table, one for each of its two foreign keys.
            migrationBuilder.CreateIndex(
                name: "IX_ModbusDataSourceValue_ModbusInstrumentInfoId",
                table: "ModbusDataSourceValue",
                column: "ModbusInstrumentInfoId");

            // This index serves the group cascade when an instrument info row is deleted.
            migrationBuilder.CreateIndex(
                name: "IX_ModbusGroupInfo_ModbusInstrumentInfoId",
                table: "ModbusGroupInfo",
                column: "ModbusInstrumentInfoId");

            // This is the final step of Up. ModbusDeviceDll.ServiceId and
            // ModbusDataSource.ModbusChannelId carry no foreign key and get no index here.
            migrationBuilder.CreateIndex(
                name: "IX_ModbusInstrumentInfo_ServiceId",
                table: "ModbusInstrumentInfo",
                column: "ServiceId");
        }
    }
}
