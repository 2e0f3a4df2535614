/*
 * Adds a nullable integer NetPort column to the FtpServer table and drops it again on rollback. Up
 * and Down are mirror images and work only through the MigrationBuilder they receive, queuing
 * operations that EF Core then applies. BuildTargetModel records the full entity model as it
 * stands once this migration has run. The FtpServer model here has no ProtocolKeyFileName, which a
 * later migration adds.
 */
using System;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata;
using Microsoft.EntityFrameworkCore.Migrations;
using Microsoft.EntityFrameworkCore.Infrastructure;
using ReviewerServices.Data;

namespace ReviewerServices.Data.Migrations
{
    /// <summary>
    /// EF Core orders migrations by the id in the Migration attribute. This id sorts before
    /// FtpServer_ProtocolKeyFileName, so this migration is applied before that one and reverted
    /// after it.
    /// </summary>
    [DbContext(typeof(ServicesDbContext))]
    [Migration("20181204090031_FtpServer_SFTP_parameters_2")]
    public class FtpServer_SFTP_parameters_2 : Migration
    {
        /// <summary>
        /// Only FtpServer changes. The single AddColumn gives every existing server row a NULL
        /// port.
        /// </summary>
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // Checking for null first means no operation is queued when the builder is missing.
            if (migrationBuilder == null)
            {
                throw new ArgumentNullException("Missing argument");
            }
            // Declared nullable so the column can be added to a table that already holds rows, and
            // so a server may be stored without a port.
            migrationBuilder.AddColumn<int>(
                name: "NetPort",
                table: "FtpServer",
                nullable: true);
        }

        /// <summary>
        /// Reverses Up, using the same column and table names as the AddColumn call.
        /// </summary>
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            if (migrationBuilder == null)
            {
                throw new ArgumentNullException("Missing argument");
            }
            // Any stored ports are lost when the column is dropped, and running Up again restores
            // the column with every value NULL.
            migrationBuilder.DropColumn(
                name: "NetPort",
                table: "FtpServer");
        }

        /// <summary>
        /// Snapshot of the model after Up. Entities are named by strings, and relationships are
        /// added in a second group of Entity calls after all properties are declared.
        /// </summary>
        protected override void BuildTargetModel(ModelBuilder modelBuilder)
        {
            // Records which EF Core build produced this snapshot.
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

            modelBuilder.Entity("ReviewerServices.Data.Models.FtpServer", b =>
                {
                    b.Property<int>("Id")
                        .ValueGeneratedOnAdd();

                    b.Property<int>("ConsecutiveFailureCount");

                    b.Property<bool>("Disabled");

                    b.Property<string>("FtpPassword");

                    b.Property<int>("FtpServerGroupId");

                    b.Property<string>("FtpUser");

                    b.Property<string>("NetAddress");

                    // int? here corresponds to nullable: true in Up. A mismatch would make EF Core
                    // treat the model as having changed.
                    b.Property<int?>("NetPort");

                    b.Property<string>("Protocol");

                    // ProtocolKey is the last protocol field in this model; no ProtocolKeyFileName
                    // property exists yet at this point.
                    b.Property<string>("ProtocolKey");

                    b.Property<int>("TotalFailureCount");

                    b.HasKey("Id");

                    // Index on the foreign key used by the FtpServerGroup relationship declared
                    // below.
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

                    // A TimeSpan duration, separate from the two DateTime timestamps above it.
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

                    // Same foreign key column name as on FtpServer, so both tables point to
                    // FtpServerGroup through an indexed FtpServerGroupId.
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

            // Required link from each server to its group, since the key is a non-nullable int.
            // Deleting a group also deletes its servers.
            modelBuilder.Entity("ReviewerServices.Data.Models.FtpServer", b =>
                {
                    b.HasOne("ReviewerServices.Data.Models.FtpServerGroup", "FtpServerGroup")
                        .WithMany("FtpServers")
                        .HasForeignKey("FtpServerGroupId")
                        .OnDelete(DeleteBehavior.Cascade);
                });

            // Instruments also cascade from their group, so removing one FtpServerGroup deletes
            // both collections.
            modelBuilder.Entity("ReviewerServices.Data.Models.Instrument", b =>
                {
                    b.HasOne("ReviewerServices.Data.Models.FtpServerGroup", "FtpServerGroup")
                        .WithMany("Instruments")
                        .HasForeignKey("FtpServerGroupId")
                        .OnDelete(DeleteBehavior.Cascade);
                });

            // For example, deleting group 1 removes its Instrument rows, then each of their
            // UhhFile rows, then through the next rule every UhhFileDetail row of those files.
            modelBuilder.Entity("ReviewerServices.Data.Models.UhhFile", b =>
                {
                    b.HasOne("ReviewerServices.Data.Models.Instrument", "Instrument")
                        .WithMany("UhhFiles")
                        .HasForeignKey("InstrumentId")
                        .OnDelete(DeleteBehavior.Cascade);
                });

            // Last link in the cascade chain; detail rows cannot outlive their UhhFile.
            modelBuilder.Entity("ReviewerServices.Data.Models.UhhFileDetail", b =>
                {
                    b.HasOne("ReviewerServices.Data.Models.UhhFile", "UhhFile")
                        .WithMany("UhhFileDetails")
                        .HasForeignKey("UhhFileId")
                        .OnDelete(DeleteBehavior.Cascade);
                });
        }
    }
}
