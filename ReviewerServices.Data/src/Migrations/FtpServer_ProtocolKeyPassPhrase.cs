/*
 * Adds a nullable string column, EncryptedProtocolKeyPassPhrase, to the FtpServer table, and drops
 * it when the migration is reverted. Up and Down are mirror images that EF Core calls to move
 * forward and back. BuildTargetModel records the entity model as it stands after Up. Because its
 * ID sorts before FtpServerGroup_Manual_Name, its FtpServerGroup entity still lacks the Manual and
 * Name properties that the later migration adds.
 */
using System;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Metadata;
using Microsoft.EntityFrameworkCore.Migrations;
using ReviewerServices.Data;

namespace ReviewerServices.Data.Migrations
{
    /// <summary>
    /// EF applies migrations in the order of their Migration ID strings and records each applied ID
    /// in its history table, so renaming the ID would make EF treat this as a new migration.
    /// </summary>
    [DbContext(typeof(ServicesDbContext))]
    [Migration("20181207102119_FtpServer_ProtocolKeyPassPhrase")]
    public class FtpServer_ProtocolKeyPassPhrase : Migration
    {
        /// <summary>
        /// The operation is only queued on the builder and becomes SQL after Up returns.
        /// </summary>
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // A null builder is rejected before any column operation is queued.
            if (migrationBuilder == null)
            {
                throw new ArgumentNullException("Missing argument");
            }

            // The column is nullable and has no default, so every FtpServer row that already
            // exists gets NULL. Code that reads it must allow for servers that have no passphrase
            // stored.
            migrationBuilder.AddColumn<string>(
                name: "EncryptedProtocolKeyPassPhrase",
                table: "FtpServer",
                nullable: true);
        }

        /// <summary>
        /// Reverting removes the column, and any passphrases already stored in it are discarded.
        /// </summary>
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            if (migrationBuilder == null)
            {
                throw new ArgumentNullException("Missing argument");
            }

            // Dropping only this column leaves ProtocolKey and ProtocolKeyFileName untouched.
            migrationBuilder.DropColumn(
                name: "EncryptedProtocolKeyPassPhrase",
                table: "FtpServer");
        }

        /// <summary>
        /// Entities are referred to by name string, so this snapshot of the model does not change
        /// when the model classes are later edited.
        /// </summary>
        protected override void BuildTargetModel(ModelBuilder modelBuilder)
        {
            // Stores the EF Core product version that the model was built with.
            modelBuilder
                .HasAnnotation("ProductVersion", "2.0.2-rtm-10011");

            modelBuilder.Entity("ReviewerServices.Data.Models.ErrorNotification", b =>
                {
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

            // The FtpServer entity here already includes EncryptedProtocolKeyPassPhrase, matching
            // what Up adds.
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

                    b.Property<string>("NetAddress");

                    // NetPort is the only nullable number on a server. The counters and the group
                    // key are plain ints, so they are required.
                    b.Property<int?>("NetPort");

                    b.Property<string>("Protocol");

                    b.Property<string>("ProtocolKey");

                    b.Property<string>("ProtocolKeyFileName");

                    b.Property<int>("TotalFailureCount");

                    b.HasKey("Id");

                    // Indexes the foreign key so that queries for the servers of one group can use
                    // the index instead of scanning the table.
                    b.HasIndex("FtpServerGroupId");

                    b.ToTable("FtpServer");
                });

            // The FtpServerGroup entity has only Disabled, the two pull times and the pull
            // interval besides Id, which is the shape Manual and Name are later added to.
            modelBuilder.Entity("ReviewerServices.Data.Models.FtpServerGroup", b =>
                {
                    b.Property<int>("Id")
                        .ValueGeneratedOnAdd();

                    b.Property<bool>("Disabled");

                    b.Property<DateTime>("FtpLastPullTime");

                    b.Property<DateTime>("FtpLastSuccessPullTime");

                    // FtpPullInterval is stored as a TimeSpan and is required, like both pull
                    // times.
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

            // Each detail row belongs to one UhhFile through the indexed UhhFileId.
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

            // Because the delete behaviour is Cascade, deleting a group removes its FtpServer rows
            // and its Instrument rows.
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

            // Cascades carry on down the chain: deleting an Instrument removes its UhhFile rows,
            // and the next relationship removes their UhhFileDetail rows, so one group delete can
            // clear all four dependent tables.
            modelBuilder.Entity("ReviewerServices.Data.Models.UhhFile", b =>
                {
                    b.HasOne("ReviewerServices.Data.Models.Instrument", "Instrument")
                        .WithMany("UhhFiles")
                        .HasForeignKey("InstrumentId")
                        .OnDelete(DeleteBehavior.Cascade);
                });

            modelBuilder.Entity("ReviewerServices.Data.Models.UhhFileDetail", b =>
                {
                    b.HasOne("ReviewerServices.Data.Models.UhhFile", "UhhFile")
                        .WithMany("UhhFileDetails")
                        .HasForeignKey("UhhFileId")
                        .OnDelete(DeleteBehavior.Cascade);
                });
#pragma warning restore 612, 618
        }
    }
}
