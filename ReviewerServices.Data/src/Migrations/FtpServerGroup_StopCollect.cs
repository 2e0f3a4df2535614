/*
 * Adds a non-nullable boolean StopCollect column to the FtpServerGroup table and describes the
 * whole model as it stands once that column exists. EF Core calls Up when it applies the migration
 * and Down when it reverts it, so each must undo the other exactly. BuildTargetModel sends nothing
 * to the database; EF Core reads it as the model this migration leaves behind. That is why
 * FtpServerGroup lists StopCollect there while FtpServer has no RootDirectory yet. Migrations run
 * in order of their identifiers, and this one sorts before FtpServer_RootDirectory.
 */
using System;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using Microsoft.EntityFrameworkCore.Storage.ValueConversion;

namespace ReviewerServices.Data.Migrations
{
    /// <summary>
    /// Binds the migration to ServicesDbContext, so it is found only among that context's
    /// migrations. EF Core records the identifier in the Migration attribute as applied once Up
    /// succeeds.
    /// </summary>
    [DbContext(typeof(ServicesDbContext))]
    [Migration("20190314140820_FtpServerGroup_StopCollect")]
    public class FtpServerGroup_StopCollect : Migration
    {
        /// <summary>
        /// Rejects a null builder up front with ArgumentNullException, before any schema operation
        /// is queued.
        /// </summary>
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            if (migrationBuilder == null)
                throw new ArgumentNullException("Missing argument");

            // The default of false gives every existing FtpServerGroup row a value, which a
            // non-nullable column needs. Groups that existed before the migration therefore read
            // StopCollect as false until something sets it.
            migrationBuilder.AddColumn<bool>(
                name: "StopCollect",
                table: "FtpServerGroup",
                nullable: false,
                defaultValue: false);
        }

        /// <summary>
        /// Down reverses Up by dropping the column. Any StopCollect values set since Up ran are
        /// lost, and applying Up again resets every row to false.
        /// </summary>
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            if (migrationBuilder == null)
                throw new ArgumentNullException("Missing argument");

            migrationBuilder.DropColumn(
                name: "StopCollect",
                table: "FtpServerGroup");
        }

        /// <summary>
        /// Every entity is named by a type-name string rather than a CLR type, so later changes to
        /// the model classes do not alter this description of the model at this point.
        /// </summary>
        protected override void BuildTargetModel(ModelBuilder modelBuilder)
        {
            modelBuilder
                .HasAnnotation("ProductVersion", "2.0.2-rtm-10011");

            modelBuilder.Entity("ReviewerServices.Data.Models.ErrorNotification", b =>
                {
                    // Each entity here keys on an int Id generated on insert. A new row added with
                    // Id left at 0 gets its value from the database.
                    b.Property<int>("Id")
                        .ValueGeneratedOnAdd();

                    b.Property<bool>("Acknowledged");

                    // DateTime? properties such as AcknowledgedTime map to nullable columns, while
                    // FirstErrorTime is a plain DateTime and so required. String properties
                    // without IsRequired, such as Message, are nullable.
                    b.Property<DateTime?>("AcknowledgedTime");

                    b.Property<DateTime?>("AttemptCollectedTime");

                    b.Property<DateTime>("FirstErrorTime");

                    b.Property<string>("InstrumentName");

                    b.Property<string>("Message");

                    b.Property<bool>("Resolved");

                    b.Property<DateTime?>("ResolvedTime");

                    b.Property<string>("ServerAddresses");

                    b.Property<string>("UserName");

                    b.HasKey("Id");

                    // InstrumentName and Resolved each get their own index, so filtering on one of
                    // them can use an index without scanning the table.
                    b.HasIndex("InstrumentName");

                    b.HasIndex("Resolved");

                    b.ToTable("ErrorNotification");
                });

            modelBuilder.Entity("ReviewerServices.Data.Models.FtpServer", b =>
                {
                    b.Property<int>("Id")
                        .ValueGeneratedOnAdd();

                    b.Property<int>("ConsecutiveFailureCount");

                    b.Property<bool>("Disabled");

                    b.Property<string>("EncryptedProtocolKeyPassPhrase");

                    b.Property<string>("FtpPassword");

                    b.Property<int>("FtpServerGroupId");

                    b.Property<string>("FtpUser");

                    b.Property<bool>("IsInstrument");

                    b.Property<string>("NetAddress");

                    // NetPort is int?, so a server row may have no port. The failure counters are
                    // non-nullable ints.
                    b.Property<int?>("NetPort");

                    b.Property<string>("Protocol");

                    b.Property<string>("ProtocolKey");

                    b.Property<string>("ProtocolKeyFileName");

                    b.Property<string>("PublicKey");

                    b.Property<string>("PublicKeyFileName");

                    b.Property<int>("TotalFailureCount");

                    b.Property<string>("UserId");

                    b.HasKey("Id");

                    // Indexes the foreign key that the FtpServer-to-group relationship near the
                    // end of this method uses.
                    b.HasIndex("FtpServerGroupId");

                    b.ToTable("FtpServer");
                });

            modelBuilder.Entity("ReviewerServices.Data.Models.FtpServerGroup", b =>
                {
                    b.Property<int>("Id")
                        .ValueGeneratedOnAdd();

                    b.Property<bool>("Disabled");

                    b.Property<DateTime>("FtpLastPullTime");

                    b.Property<DateTime>("FtpLastSuccessPullTime");

                    b.Property<TimeSpan>("FtpPullInterval");

                    b.Property<bool>("Manual");

                    b.Property<string>("Name");

                    // StopCollect is the property Up adds. It belongs in this target model because
                    // the column exists once Up has run, and removing it would leave the model out
                    // of step with the schema.
                    b.Property<bool>("StopCollect");

                    b.HasKey("Id");

                    b.ToTable("FtpServerGroup");
                });

            modelBuilder.Entity("ReviewerServices.Data.Models.Instrument", b =>
                {
                    b.Property<int>("Id")
                        .ValueGeneratedOnAdd();

                    b.Property<bool>("Deleted");

                    b.Property<string>("Directory");

                    b.Property<bool>("Disabled");

                    b.Property<int>("FtpServerGroupId");

                    b.Property<int>("InstrumentId");

                    b.Property<string>("MacAddr");

                    b.Property<string>("Name");

                    b.Property<int>("PullCount");

                    b.Property<string>("Type");

                    b.HasKey("Id");

                    b.HasIndex("FtpServerGroupId");

                    b.ToTable("Instrument");
                });

            modelBuilder.Entity("ReviewerServices.Data.Models.Printer", b =>
                {
                    b.Property<int>("Id")
                        .ValueGeneratedOnAdd();

                    b.Property<string>("PrinterName");

                    b.Property<bool>("Selected");

                    b.HasKey("Id");

                    b.ToTable("Printer");
                });

            modelBuilder.Entity("ReviewerServices.Data.Models.PrintServer", b =>
                {
                    b.Property<int>("Id")
                        .ValueGeneratedOnAdd();

                    b.Property<string>("ServerId");

                    b.HasKey("Id");

                    b.ToTable("PrintServer");
                });

            modelBuilder.Entity("ReviewerServices.Data.Models.UhhFile", b =>
                {
                    b.Property<int>("Id")
                        .ValueGeneratedOnAdd();

                    b.Property<int>("ConsecutiveUploadFailureCount");

                    b.Property<bool>("DeletedInServer");

                    b.Property<string>("Directory");

                    b.Property<bool>("ForceFtpPull");

                    b.Property<bool>("ForcePush");

                    b.Property<int>("InstrumentId");

                    b.Property<DateTime>("LastFtpPull");

                    b.Property<int>("LastFtpPullSize");

                    b.Property<DateTime>("LastPush");

                    b.Property<int>("LastPushSize");

                    b.Property<string>("Name");

                    b.HasKey("Id");

                    b.HasIndex("InstrumentId");

                    b.ToTable("UhhFile");
                });

            modelBuilder.Entity("ReviewerServices.Data.Models.UhhFileDetail", b =>
                {
                    b.Property<int>("Id")
                        .ValueGeneratedOnAdd();

                    b.Property<string>("Location");

                    b.Property<int>("Size");

                    b.Property<int>("UhhFileId");

                    b.HasKey("Id");

                    b.HasIndex("UhhFileId");

                    b.ToTable("UhhFileDetail");
                });

            // Relationships are configured in a second pass over entities already declared. EF
            // Core merges configuration given under the same entity name into one entity type.
            modelBuilder.Entity("ReviewerServices.Data.Models.FtpServer", b =>
                {
                    // Each FtpServer belongs to exactly one group through the required
                    // FtpServerGroupId. With Cascade, deleting a group deletes its servers too.
                    b.HasOne("ReviewerServices.Data.Models.FtpServerGroup", "FtpServerGroup")
                        .WithMany("FtpServers")
                        .HasForeignKey("FtpServerGroupId")
                        .OnDelete(DeleteBehavior.Cascade);
                });

            modelBuilder.Entity("ReviewerServices.Data.Models.Instrument", b =>
                {
                    // Instruments hang off a group the same way and are deleted along with it.
                    b.HasOne("ReviewerServices.Data.Models.FtpServerGroup", "FtpServerGroup")
                        .WithMany("Instruments")
                        .HasForeignKey("FtpServerGroupId")
                        .OnDelete(DeleteBehavior.Cascade);
                });

            modelBuilder.Entity("ReviewerServices.Data.Models.UhhFile", b =>
                {
                    // UhhFile.InstrumentId refers to Instrument's key Id, not to the separate
                    // Instrument.InstrumentId column, because no principal key other than the
                    // primary key is named.
                    b.HasOne("ReviewerServices.Data.Models.Instrument", "Instrument")
                        .WithMany("UhhFiles")
                        .HasForeignKey("InstrumentId")
                        .OnDelete(DeleteBehavior.Cascade);
                });

            modelBuilder.Entity("ReviewerServices.Data.Models.UhhFileDetail", b =>
                {
                    // Completes a cascade chain. Deleting one FtpServerGroup removes its
                    // FtpServers and Instruments, then those Instruments' UhhFiles, then those
                    // files' UhhFileDetails, so a single delete can touch five tables.
                    b.HasOne("ReviewerServices.Data.Models.UhhFile", "UhhFile")
                        .WithMany("UhhFileDetails")
                        .HasForeignKey("UhhFileId")
                        .OnDelete(DeleteBehavior.Cascade);
                });
        }
    }
}
