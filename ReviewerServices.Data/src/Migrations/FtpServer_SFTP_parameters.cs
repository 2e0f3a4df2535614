/*
 * Adds Protocol and ProtocolKey string columns to the FtpServer table, and drops them on rollback,
 * as an EF Core migration bound to ServicesDbContext. Up and Down mirror each other, and each
 * rejects a null builder before changing the schema. BuildTargetModel repeats the whole model as
 * it stands after Up. It matches the model described by ErrorNotification_FirstErrorTime, except
 * that FtpServer now carries the two new properties. This migration therefore has to run after
 * that one, which its identifier ensures by sorting later.
 */
using System;


using Microsoft.EntityFrameworkCore;

using Microsoft.EntityFrameworkCore.Infrastructure;

using Microsoft.EntityFrameworkCore.Migrations;

using Microsoft.EntityFrameworkCore.Metadata;

using ReviewerServices.Data;



namespace ReviewerServices.Data.Migrations

{
    /// <summary>
    /// The identifier must stay unique and sort after ErrorNotification_FirstErrorTime's, because
    /// this migration's target model already contains FirstErrorTime.
    /// </summary>
    [DbContext(typeof(ServicesDbContext))]

    [Migration("20181203173512_FtpServer_SFTP_parameters")]

    public class FtpServer_SFTP_parameters : Migration

    {

        /// <summary>
        /// Both new columns are nullable, so existing FtpServer rows simply get NULL in each and no
        /// default value is needed. Code that reads Protocol or ProtocolKey must handle null for
        /// servers stored before this migration ran.
        /// </summary>
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            if (migrationBuilder == null)
            {
                throw new ArgumentNullException("Missing argument");
            }

            // The column type comes from the provider's default mapping for string, since no type
            // is given.
            migrationBuilder.AddColumn<string>(
                name: "Protocol",
                table: "FtpServer",
                nullable: true);

            // Independent of Protocol. Neither column is filled from the other, so a row can have
            // one set and the other null.
            migrationBuilder.AddColumn<string>(
                name: "ProtocolKey",
                table: "FtpServer",
                nullable: true);
        }

        

        /// <summary>
        /// Drops both columns added by Up. The two drops do not depend on each other, and whatever
        /// values the columns held are lost, so a later Up brings them back empty as NULL.
        /// </summary>
        protected override void Down(MigrationBuilder migrationBuilder)

        {
            if (migrationBuilder == null)
            {
                throw new ArgumentNullException("Missing argument");
            }

            migrationBuilder.DropColumn(
                name: "Protocol",
                table: "FtpServer");

            // The second drop completes the reversal. Once both drops have run, FtpServer has the
            // same columns it had before Up.
            migrationBuilder.DropColumn(
                name: "ProtocolKey",
                table: "FtpServer");
        }



        /// <summary>
        /// Describes the model after this migration, including FirstErrorTime from the earlier one.
        /// Editing it does not change the database, and names here are strings that do not follow
        /// renames in the model classes.
        /// </summary>
        protected override void BuildTargetModel(ModelBuilder modelBuilder)

        {
            modelBuilder
                .HasAnnotation("ProductVersion", "2.0.2-rtm-10011");

            modelBuilder.Entity("ReviewerServices.Data.Models.ErrorNotification", b =>
                {
                    // Keys throughout are database-generated ints, assigned on insert through
                    // ValueGeneratedOnAdd.
                    b.Property<int>("Id")
                        .ValueGeneratedOnAdd();

                    b.Property<bool>("Acknowledged");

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

                    b.ToTable("ErrorNotification");
                });

            // Protocol and ProtocolKey appear here as optional strings, matching the nullable
            // columns Up adds. The rest of FtpServer, including its index on FtpServerGroupId, is
            // the same as in ErrorNotification_FirstErrorTime's model.
            modelBuilder.Entity("ReviewerServices.Data.Models.FtpServer", b =>
                {
                    b.Property<int>("Id")
                        .ValueGeneratedOnAdd();

                    // The two failure counters are required ints, so every existing row holds a
                    // number in each and never null.
                    b.Property<int>("ConsecutiveFailureCount");

                    b.Property<bool>("Disabled");

                    b.Property<string>("FtpPassword");

                    b.Property<int>("FtpServerGroupId");

                    b.Property<string>("FtpUser");

                    b.Property<string>("NetAddress");

                    b.Property<string>("Protocol");

                    b.Property<string>("ProtocolKey");

                    b.Property<int>("TotalFailureCount");

                    b.HasKey("Id");

                    b.HasIndex("FtpServerGroupId");

                    b.ToTable("FtpServer");
                });

            // FtpLastPullTime and FtpLastSuccessPullTime are non-nullable, so a group that has
            // never pulled still holds some DateTime in both. FtpPullInterval is a TimeSpan whose
            // column type is left to the provider.
            modelBuilder.Entity("ReviewerServices.Data.Models.FtpServerGroup", b =>
                {
                    b.Property<int>("Id")
                        .ValueGeneratedOnAdd();

                    b.Property<bool>("Disabled");

                    b.Property<DateTime>("FtpLastPullTime");

                    b.Property<DateTime>("FtpLastSuccessPullTime");

                    b.Property<TimeSpan>("FtpPullInterval");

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

                    // A plain int column of Instrument, not the key that UhhFile's InstrumentId
                    // foreign key refers to; that foreign key targets Id.
                    b.Property<int>("InstrumentId");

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

            // UhhFile's sizes are 32-bit ints, limited to int.MaxValue. The pull and push times
            // are required, so a file not yet pulled or pushed still has to hold a DateTime value.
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

            // All four relationships cascade. Deleting one FtpServerGroup removes its FtpServers
            // and Instruments, then each of those Instruments' UhhFiles, and then each of those
            // files' UhhFileDetails.
            modelBuilder.Entity("ReviewerServices.Data.Models.FtpServer", b =>
                {
                    b.HasOne("ReviewerServices.Data.Models.FtpServerGroup", "FtpServerGroup")
                        .WithMany("FtpServers")
                        .HasForeignKey("FtpServerGroupId")
                        .OnDelete(DeleteBehavior.Cascade);
                });

            modelBuilder.Entity("ReviewerServices.Data.Models.Instrument", b =>
                {
                    b.HasOne("ReviewerServices.Data.Models.FtpServerGroup", "FtpServerGroup")
                        .WithMany("Instruments")
                        .HasForeignKey("FtpServerGroupId")
                        .OnDelete(DeleteBehavior.Cascade);
                });

            modelBuilder.Entity("ReviewerServices.Data.Models.UhhFile", b =>
                {
                    // With no HasPrincipalKey, the foreign key InstrumentId refers to
                    // Instrument.Id.
                    b.HasOne("ReviewerServices.Data.Models.Instrument", "Instrument")
                        .WithMany("UhhFiles")
                        .HasForeignKey("InstrumentId")
                        .OnDelete(DeleteBehavior.Cascade);
                });

            modelBuilder.Entity("ReviewerServices.Data.Models.UhhFileDetail", b =>
                {
                    // Deleting a UhhFile removes its UhhFileDetails, and nothing depends on a
                    // detail row, so the cascade chain ends here.
                    b.HasOne("ReviewerServices.Data.Models.UhhFile", "UhhFile")
                        .WithMany("UhhFileDetails")
                        .HasForeignKey("UhhFileId")
                        .OnDelete(DeleteBehavior.Cascade);
                });
        }
    }
}
