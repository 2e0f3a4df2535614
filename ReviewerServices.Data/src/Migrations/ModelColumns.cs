using System;
using System.Linq;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using Microsoft.EntityFrameworkCore.Migrations.Operations;

#nullable disable

namespace ReviewerServices.Data.Migrations
{
    /// <summary>
    /// Brings the tables the earlier migrations build to the model of ServicesDbContext: the
    /// FtpServer, FtpServerGroup, Instrument and UhhFile columns the model has and no migration
    /// adds, and the Modbus tables, which Liveview creates with other columns, built anew as the
    /// model has them (their rows are lost).
    /// </summary>
    [DbContext(typeof(ServicesDbContext))]
    [Migration("20261213110000_ModelColumns")]
    public partial class ModelColumns : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // These AddColumn calls only append columns, which SQLite's ALTER TABLE ADD COLUMN
            // does in place. Existing FtpServer, FtpServerGroup, Instrument and UhhFile rows are
            // therefore kept, and the nullable columns come in as NULL on them.
            migrationBuilder.AddColumn<int>(
                name: "Timeout",
                table: "FtpServer",
                type: "INTEGER",
                nullable: true);

            // SQLite adds a NOT NULL column to a table that has rows only when the column carries
            // a non-null default. Every existing server reads false here, and in the other bool
            // columns below, until it is written.
            migrationBuilder.AddColumn<bool>(
                name: "R_Enable",
                table: "FtpServer",
                type: "INTEGER",
                nullable: false,
                defaultValue: false);

            migrationBuilder.AddColumn<bool>(
                name: "R_Tested",
                table: "FtpServer",
                type: "INTEGER",
                nullable: false,
                defaultValue: false);

            migrationBuilder.AddColumn<bool>(
                name: "R_IsOnline",
                table: "FtpServer",
                type: "INTEGER",
                nullable: false,
                defaultValue: false);

            migrationBuilder.AddColumn<bool>(
                name: "R_IsPrimary",
                table: "FtpServer",
                type: "INTEGER",
                nullable: false,
                defaultValue: false);

            migrationBuilder.AddColumn<string>(
                name: "R_NetAddress",
                table: "FtpServer",
                type: "TEXT",
                nullable: true);

            migrationBuilder.AddColumn<string>(
                name: "R_MacAddress",
                table: "FtpServer",
                type: "TEXT",
                nullable: true);

            migrationBuilder.AddColumn<int>(
                name: "R_NetPort",
                table: "FtpServer",
                type: "INTEGER",
                nullable: true);

            migrationBuilder.AddColumn<string>(
                name: "R_FtpUser",
                table: "FtpServer",
                type: "TEXT",
                nullable: true);

            migrationBuilder.AddColumn<string>(
                name: "R_FtpPassword",
                table: "FtpServer",
                type: "TEXT",
                nullable: true);

            migrationBuilder.AddColumn<string>(
                name: "R_EncryptedProtocolKeyPassPhrase",
                table: "FtpServer",
                type: "TEXT",
                nullable: true);

            migrationBuilder.AddColumn<string>(
                name: "R_PublicKey",
                table: "FtpServer",
                type: "TEXT",
                nullable: true);

            migrationBuilder.AddColumn<string>(
                name: "R_PublicKeyFileName",
                table: "FtpServer",
                type: "TEXT",
                nullable: true);

            migrationBuilder.AddColumn<bool>(
                name: "R_EnableIndividualCards",
                table: "FtpServer",
                type: "INTEGER",
                nullable: false,
                defaultValue: false);

            migrationBuilder.AddColumn<bool>(
                name: "IsOnline",
                table: "FtpServer",
                type: "INTEGER",
                nullable: false,
                defaultValue: false);

            migrationBuilder.AddColumn<bool>(
                name: "WasOnline",
                table: "FtpServer",
                type: "INTEGER",
                nullable: false,
                defaultValue: false);

            migrationBuilder.AddColumn<string>(
                name: "SiteId",
                table: "FtpServer",
                type: "TEXT",
                nullable: true);

            migrationBuilder.AddColumn<bool>(
                name: "Daily",
                table: "FtpServerGroup",
                type: "INTEGER",
                nullable: false,
                defaultValue: false);

            // Existing groups get DateTime.MinValue, stored as text like the other DateTime
            // columns. Code reading this column sees year 1, not an empty value, for rows made
            // before this migration.
            migrationBuilder.AddColumn<DateTime>(
                name: "FirstDailyStartDate",
                table: "FtpServerGroup",
                type: "TEXT",
                nullable: false,
                defaultValue: new DateTime(1, 1, 1, 0, 0, 0, 0, DateTimeKind.Unspecified));

            migrationBuilder.AddColumn<bool>(
                name: "DailyWasSet",
                table: "FtpServerGroup",
                type: "INTEGER",
                nullable: false,
                defaultValue: false);

            // IntervalDay, DailyHour and DailyMin start at 0 on every existing group, so the code
            // that reads them has to accept 0.
            migrationBuilder.AddColumn<int>(
                name: "IntervalDay",
                table: "FtpServerGroup",
                type: "INTEGER",
                nullable: false,
                defaultValue: 0);

            migrationBuilder.AddColumn<int>(
                name: "DailyHour",
                table: "FtpServerGroup",
                type: "INTEGER",
                nullable: false,
                defaultValue: 0);

            migrationBuilder.AddColumn<int>(
                name: "DailyMin",
                table: "FtpServerGroup",
                type: "INTEGER",
                nullable: false,
                defaultValue: 0);

            migrationBuilder.AddColumn<string>(
                name: "RecStatus",
                table: "Instrument",
                type: "TEXT",
                nullable: true);

            // Every UhhFile row already in the database reads false.
            migrationBuilder.AddColumn<bool>(
                name: "RedundantInstrument",
                table: "UhhFile",
                type: "INTEGER",
                nullable: false,
                defaultValue: false);

            // The old Modbus tables are dropped rather than altered, so every row in them is gone
            // after Up. Tables holding a foreign key are dropped ahead of the tables they point to
            // in the layout built below, ending with ModbusService. While SQLite enforces foreign
            // keys, dropping a table that rows still point to fails.
            migrationBuilder.DropTable(
                name: "ModbusAlarm");

            migrationBuilder.DropTable(
                name: "ModbusBatchField");

            migrationBuilder.DropTable(
                name: "ModbusDataSourceValue");

            migrationBuilder.DropTable(
                name: "ModbusDeviceDll");

            migrationBuilder.DropTable(
                name: "ModbusChannel");

            migrationBuilder.DropTable(
                name: "ModbusDataSource");

            migrationBuilder.DropTable(
                name: "ModbusGroupInfo");

            migrationBuilder.DropTable(
                name: "ModbusInstrumentInfo");

            migrationBuilder.DropTable(
                name: "ModbusService");

            // Creation runs the other way: each table comes after every table it references.
            // ModbusService comes before ModbusDataSource and ModbusInstrumentInfo, those come
            // before ModbusDataSourceValue, and ModbusGroupInfo, ModbusBatchField, ModbusChannel
            // and ModbusAlarm follow down the chain. ModbusDeviceDll references nothing.
            migrationBuilder.CreateTable(
                name: "ModbusDeviceDll",
                columns: table => new
                {
                    Id = table.Column<int>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    Name = table.Column<string>(type: "TEXT", nullable: true),
                    DllTimestamp = table.Column<long>(type: "INTEGER", nullable: false),
                    IsValid = table.Column<bool>(type: "INTEGER", nullable: false),
                    IsSigned = table.Column<bool>(type: "INTEGER", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_ModbusDeviceDll", x => x.Id);
                });

            migrationBuilder.CreateTable(
                name: "ModbusService",
                columns: table => new
                {
                    Id = table.Column<int>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    Name = table.Column<string>(type: "TEXT", nullable: true),
                    ServiceType = table.Column<int>(type: "INTEGER", nullable: false),
                    IsReviewer = table.Column<bool>(type: "INTEGER", nullable: false),
                    IsAutomaticOne = table.Column<bool>(type: "INTEGER", nullable: false),
                    ReviewerVersion = table.Column<string>(type: "TEXT", nullable: true),
                    NetAddress = table.Column<string>(type: "TEXT", nullable: true),
                    NetPort = table.Column<int>(type: "INTEGER", nullable: true),
                    OpcUaUser = table.Column<string>(type: "TEXT", nullable: true),
                    EncryptedPassword = table.Column<string>(type: "TEXT", nullable: true),
                    CreatedBy = table.Column<string>(type: "TEXT", nullable: true),
                    CreationDate = table.Column<DateTime>(type: "TEXT", nullable: false),
                    UpdatedBy = table.Column<string>(type: "TEXT", nullable: true),
                    UpdatedDate = table.Column<DateTime>(type: "TEXT", nullable: false),
                    BestSecureProfile = table.Column<bool>(type: "INTEGER", nullable: false),
                    LastTestResult = table.Column<string>(type: "TEXT", nullable: true),
                    Namespaces = table.Column<string>(type: "TEXT", nullable: true),
                    IsRunning = table.Column<bool>(type: "INTEGER", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_ModbusService", x => x.Id);
                });

            migrationBuilder.CreateTable(
                name: "ModbusDataSource",
                columns: table => new
                {
                    Id = table.Column<int>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    Name = table.Column<string>(type: "TEXT", nullable: true),
                    NetAddress = table.Column<string>(type: "TEXT", nullable: true),
                    ModbusPort = table.Column<int>(type: "INTEGER", nullable: true),
                    ModbusSlaveAddr = table.Column<int>(type: "INTEGER", nullable: false),
                    SampleRate = table.Column<int>(type: "INTEGER", nullable: false),
                    IsOnline = table.Column<bool>(type: "INTEGER", nullable: false),
                    Enable = table.Column<bool>(type: "INTEGER", nullable: false),
                    RecordingTimespan = table.Column<int>(type: "INTEGER", nullable: false),
                    EnableUhhRecording = table.Column<bool>(type: "INTEGER", nullable: false),
                    UhhGroupNumber = table.Column<int>(type: "INTEGER", nullable: false),
                    UhhGroupName = table.Column<string>(type: "TEXT", nullable: true),
                    EnableInstrumentTimeStamp = table.Column<bool>(type: "INTEGER", nullable: false),
                    InstrumentTimeStampAddress = table.Column<int>(type: "INTEGER", nullable: false),
                    ServiceId = table.Column<int>(type: "INTEGER", nullable: true),
                    ModbusDeviceName = table.Column<string>(type: "TEXT", nullable: true),
                    SiteId = table.Column<string>(type: "TEXT", nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_ModbusDataSource", x => x.Id);
                    // No onDelete is given, so the key takes EF's default of no action. Deleting a
                    // ModbusService that a data source still points to is refused while SQLite
                    // enforces foreign keys. ServiceId is nullable, so a data source may belong to
                    // no service.
                    table.ForeignKey(
                        name: "FK_ModbusDataSource_ModbusService_ServiceId",
                        column: x => x.ServiceId,
                        principalTable: "ModbusService",
                        principalColumn: "Id");
                });

            migrationBuilder.CreateTable(
                name: "ModbusInstrumentInfo",
                columns: table => new
                {
                    Id = table.Column<int>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    Enable = table.Column<bool>(type: "INTEGER", nullable: false),
                    IsOnline = table.Column<bool>(type: "INTEGER", nullable: false),
                    SampleRate = table.Column<int>(type: "INTEGER", nullable: false),
                    RecordingTimespan = table.Column<int>(type: "INTEGER", nullable: false),
                    NetAddr = table.Column<string>(type: "TEXT", nullable: true),
                    NetPort = table.Column<int>(type: "INTEGER", nullable: false),
                    MacAddr = table.Column<string>(type: "TEXT", nullable: true),
                    ModbusSlaveAddr = table.Column<int>(type: "INTEGER", nullable: false),
                    ServiceId = table.Column<int>(type: "INTEGER", nullable: true),
                    Message = table.Column<string>(type: "TEXT", nullable: true),
                    CompanyId = table.Column<int>(type: "INTEGER", nullable: false),
                    ProductId = table.Column<int>(type: "INTEGER", nullable: false),
                    ProductType = table.Column<int>(type: "INTEGER", nullable: false),
                    InstrumentName = table.Column<string>(type: "TEXT", nullable: true),
                    ConfigCounter = table.Column<int>(type: "INTEGER", nullable: false),
                    OffsetCount = table.Column<int>(type: "INTEGER", nullable: false),
                    FtpServerId = table.Column<int>(type: "INTEGER", nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_ModbusInstrumentInfo", x => x.Id);
                    // Same rule as for data sources: no cascade, so a service with instruments
                    // pointing at it cannot be deleted, and an instrument may have no service.
                    table.ForeignKey(
                        name: "FK_ModbusInstrumentInfo_ModbusService_ServiceId",
                        column: x => x.ServiceId,
                        principalTable: "ModbusService",
                        principalColumn: "Id");
                });

            migrationBuilder.CreateTable(
                name: "ModbusDataSourceValue",
                columns: table => new
                {
                    Id = table.Column<int>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    ModbusInstrumentInfoId = table.Column<int>(type: "INTEGER", nullable: true),
                    DataSourceId = table.Column<int>(type: "INTEGER", nullable: true),
                    Name = table.Column<string>(type: "TEXT", nullable: true),
                    Address = table.Column<int>(type: "INTEGER", nullable: false),
                    Length = table.Column<int>(type: "INTEGER", nullable: false),
                    DataSourceValueType = table.Column<int>(type: "INTEGER", nullable: false),
                    DigitalPrecision = table.Column<int>(type: "INTEGER", nullable: false),
                    BitPosition = table.Column<int>(type: "INTEGER", nullable: false),
                    WithHistory = table.Column<bool>(type: "INTEGER", nullable: false),
                    Namespace = table.Column<string>(type: "TEXT", nullable: true),
                    NodeId = table.Column<string>(type: "TEXT", nullable: true),
                    FieldNo = table.Column<int>(type: "INTEGER", nullable: false),
                    InstanceNo = table.Column<int>(type: "INTEGER", nullable: false),
                    ScaleLow = table.Column<float>(type: "REAL", nullable: false),
                    ScaleHigh = table.Column<float>(type: "REAL", nullable: false),
                    Color = table.Column<string>(type: "TEXT", nullable: true),
                    Unit = table.Column<string>(type: "TEXT", nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_ModbusDataSourceValue", x => x.Id);
                    // Both keys are nullable and neither cascades. A value may hang off a data
                    // source, an instrument, both or neither, and deleting either parent is
                    // refused while values point to it.
                    table.ForeignKey(
                        name: "FK_ModbusDataSourceValue_ModbusDataSource_DataSourceId",
                        column: x => x.DataSourceId,
                        principalTable: "ModbusDataSource",
                        principalColumn: "Id");
                    table.ForeignKey(
                        name: "FK_ModbusDataSourceValue_ModbusInstrumentInfo_ModbusInstrumentInfoId",
                        column: x => x.ModbusInstrumentInfoId,
                        principalTable: "ModbusInstrumentInfo",
                        principalColumn: "Id");
                });

            migrationBuilder.CreateTable(
                name: "ModbusGroupInfo",
                columns: table => new
                {
                    Id = table.Column<int>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    GroupNo = table.Column<int>(type: "INTEGER", nullable: false),
                    GroupName = table.Column<string>(type: "TEXT", nullable: true),
                    BatchActive = table.Column<bool>(type: "INTEGER", nullable: false),
                    BatchMode = table.Column<int>(type: "INTEGER", nullable: false),
                    BatchField1Type = table.Column<int>(type: "INTEGER", nullable: false),
                    ModbusInstrumentInfoId = table.Column<int>(type: "INTEGER", nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_ModbusGroupInfo", x => x.Id);
                    // Cascade chain: deleting a ModbusInstrumentInfo deletes its groups, and
                    // through the keys below their batch fields, their channels and the channels'
                    // alarms. Rows in ModbusDataSourceValue do not cascade and block the delete
                    // instead.
                    table.ForeignKey(
                        name: "FK_ModbusGroupInfo_ModbusInstrumentInfo_ModbusInstrumentInfoId",
                        column: x => x.ModbusInstrumentInfoId,
                        principalTable: "ModbusInstrumentInfo",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            migrationBuilder.CreateTable(
                name: "ModbusBatchField",
                columns: table => new
                {
                    Id = table.Column<int>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    FieldNo = table.Column<int>(type: "INTEGER", nullable: false),
                    Description = table.Column<string>(type: "TEXT", nullable: true),
                    ModbusGroupInfoId = table.Column<int>(type: "INTEGER", nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_ModbusBatchField", x => x.Id);
                    table.ForeignKey(
                        name: "FK_ModbusBatchField_ModbusGroupInfo_ModbusGroupInfoId",
                        column: x => x.ModbusGroupInfoId,
                        principalTable: "ModbusGroupInfo",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            migrationBuilder.CreateTable(
                name: "ModbusChannel",
                columns: table => new
                {
                    Id = table.Column<int>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    ChannelNo = table.Column<int>(type: "INTEGER", nullable: false),
                    ChannelName = table.Column<string>(type: "TEXT", nullable: true),
                    ChannelType = table.Column<int>(type: "INTEGER", nullable: false),
                    Color = table.Column<int>(type: "INTEGER", nullable: false),
                    Unit = table.Column<string>(type: "TEXT", nullable: true),
                    DP = table.Column<int>(type: "INTEGER", nullable: false),
                    ModbusGroupInfoId = table.Column<int>(type: "INTEGER", nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_ModbusChannel", x => x.Id);
                    table.ForeignKey(
                        name: "FK_ModbusChannel_ModbusGroupInfo_ModbusGroupInfoId",
                        column: x => x.ModbusGroupInfoId,
                        principalTable: "ModbusGroupInfo",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            migrationBuilder.CreateTable(
                name: "ModbusAlarm",
                columns: table => new
                {
                    Id = table.Column<int>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    AlarmNo = table.Column<int>(type: "INTEGER", nullable: false),
                    EnableStatus = table.Column<int>(type: "INTEGER", nullable: false),
                    AlarmType = table.Column<int>(type: "INTEGER", nullable: false),
                    AlarmSetPoint = table.Column<float>(type: "REAL", nullable: false),
                    ModbusChannelId = table.Column<int>(type: "INTEGER", nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_ModbusAlarm", x => x.Id);
                    table.ForeignKey(
                        name: "FK_ModbusAlarm_ModbusChannel_ModbusChannelId",
                        column: x => x.ModbusChannelId,
                        principalTable: "ModbusChannel",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            // SQLite does not index foreign key columns by itself. These indexes keep lookups by
            // parent, and the cascade deletes above, from scanning whole tables. The names follow
            // EF's IX_Table_Column pattern, which later migrations use to drop or rename an index.
            migrationBuilder.CreateIndex(
                name: "IX_ModbusAlarm_ModbusChannelId",
                table: "ModbusAlarm",
                column: "ModbusChannelId");

            migrationBuilder.CreateIndex(
                name: "IX_ModbusBatchField_ModbusGroupInfoId",
                table: "ModbusBatchField",
                column: "ModbusGroupInfoId");

            migrationBuilder.CreateIndex(
                name: "IX_ModbusChannel_ModbusGroupInfoId",
                table: "ModbusChannel",
                column: "ModbusGroupInfoId");

            migrationBuilder.CreateIndex(
                name: "IX_ModbusDataSource_ServiceId",
                table: "ModbusDataSource",
                column: "ServiceId");

            migrationBuilder.CreateIndex(
                name: "IX_ModbusDataSourceValue_DataSourceId",
                table: "ModbusDataSourceValue",
                column: "DataSourceId");

            migrationBuilder.CreateIndex(
                name: "IX_ModbusDataSourceValue_ModbusInstrumentInfoId",
                table: "ModbusDataSourceValue",
                column: "ModbusInstrumentInfoId");

            migrationBuilder.CreateIndex(
                name: "IX_ModbusGroupInfo_ModbusInstrumentInfoId",
                table: "ModbusGroupInfo",
                column: "ModbusInstrumentInfoId");

            migrationBuilder.CreateIndex(
                name: "IX_ModbusInstrumentInfo_ServiceId",
                table: "ModbusInstrumentInfo",
                column: "ServiceId");
        }

        /// <summary>
        /// Drops what Up added and builds the Modbus tables again as Liveview creates them. The
        /// columns go by SQLite's own DROP COLUMN, since this migration carries no target model
        /// for EF's table rebuild.
        /// </summary>
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // SQLite's ALTER TABLE drops one column per statement, and it needs a SQLite build
            // that supports DROP COLUMN. DROP COLUMN is refused for a column that is indexed, part
            // of a key or named in a constraint. None of these are, and an index later put on one
            // of them has to be dropped before its column here. Values in these columns are lost.
            migrationBuilder.Sql("ALTER TABLE \"FtpServer\" DROP COLUMN \"Timeout\";");
            migrationBuilder.Sql("ALTER TABLE \"FtpServer\" DROP COLUMN \"R_Enable\";");
            migrationBuilder.Sql("ALTER TABLE \"FtpServer\" DROP COLUMN \"R_Tested\";");
            migrationBuilder.Sql("ALTER TABLE \"FtpServer\" DROP COLUMN \"R_IsOnline\";");
            migrationBuilder.Sql("ALTER TABLE \"FtpServer\" DROP COLUMN \"R_IsPrimary\";");
            migrationBuilder.Sql("ALTER TABLE \"FtpServer\" DROP COLUMN \"R_NetAddress\";");
            migrationBuilder.Sql("ALTER TABLE \"FtpServer\" DROP COLUMN \"R_MacAddress\";");
            migrationBuilder.Sql("ALTER TABLE \"FtpServer\" DROP COLUMN \"R_NetPort\";");
            migrationBuilder.Sql("ALTER TABLE \"FtpServer\" DROP COLUMN \"R_FtpUser\";");
            migrationBuilder.Sql("ALTER TABLE \"FtpServer\" DROP COLUMN \"R_FtpPassword\";");
            migrationBuilder.Sql("ALTER TABLE \"FtpServer\" DROP COLUMN \"R_EncryptedProtocolKeyPassPhrase\";");
            migrationBuilder.Sql("ALTER TABLE \"FtpServer\" DROP COLUMN \"R_PublicKey\";");
            migrationBuilder.Sql("ALTER TABLE \"FtpServer\" DROP COLUMN \"R_PublicKeyFileName\";");
            migrationBuilder.Sql("ALTER TABLE \"FtpServer\" DROP COLUMN \"R_EnableIndividualCards\";");
            migrationBuilder.Sql("ALTER TABLE \"FtpServer\" DROP COLUMN \"IsOnline\";");
            migrationBuilder.Sql("ALTER TABLE \"FtpServer\" DROP COLUMN \"WasOnline\";");
            migrationBuilder.Sql("ALTER TABLE \"FtpServer\" DROP COLUMN \"SiteId\";");
            migrationBuilder.Sql("ALTER TABLE \"FtpServerGroup\" DROP COLUMN \"Daily\";");
            migrationBuilder.Sql("ALTER TABLE \"FtpServerGroup\" DROP COLUMN \"FirstDailyStartDate\";");
            migrationBuilder.Sql("ALTER TABLE \"FtpServerGroup\" DROP COLUMN \"DailyWasSet\";");
            migrationBuilder.Sql("ALTER TABLE \"FtpServerGroup\" DROP COLUMN \"IntervalDay\";");
            migrationBuilder.Sql("ALTER TABLE \"FtpServerGroup\" DROP COLUMN \"DailyHour\";");
            migrationBuilder.Sql("ALTER TABLE \"FtpServerGroup\" DROP COLUMN \"DailyMin\";");
            migrationBuilder.Sql("ALTER TABLE \"Instrument\" DROP COLUMN \"RecStatus\";");
            migrationBuilder.Sql("ALTER TABLE \"UhhFile\" DROP COLUMN \"RedundantInstrument\";");

            // Drops the tables Up built, in the same referencing-before-referenced order as in Up,
            // so all Modbus rows written since Up are lost.
            migrationBuilder.DropTable(
                name: "ModbusAlarm");

            migrationBuilder.DropTable(
                name: "ModbusBatchField");

            migrationBuilder.DropTable(
                name: "ModbusDataSourceValue");

            migrationBuilder.DropTable(
                name: "ModbusDeviceDll");

            migrationBuilder.DropTable(
                name: "ModbusChannel");

            migrationBuilder.DropTable(
                name: "ModbusDataSource");

            migrationBuilder.DropTable(
                name: "ModbusGroupInfo");

            migrationBuilder.DropTable(
                name: "ModbusInstrumentInfo");

            migrationBuilder.DropTable(
                name: "ModbusService");

            // Creating a Liveview instance and reading UpOperations runs its Up against a fresh
            // builder and returns the operations without executing them. Only create-table and
            // create-index operations are taken, so nothing else that Liveview's Up does is
            // repeated. Every table and index it creates is taken, not only the Modbus ones. This
            // therefore holds only while those are exactly the tables dropped above, because any
            // other table would still exist and its create would fail.
            foreach (var operation in new Liveview().UpOperations.Where(x => x is CreateTableOperation || x is CreateIndexOperation))
            {
                // Appended after the drops, these run after them and in Liveview's own order, and
                // the Modbus tables come back empty.
                migrationBuilder.Operations.Add(operation);
            }
        }
    }
}
