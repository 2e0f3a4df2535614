/*
 * Adds a nullable ProtocolKeyFileName string column to the FtpServer table and removes it again on
 * rollback. EF Core runs Up when the database moves forward past this migration and Down when it
 * is rolled back below it. Both methods only queue schema operations on the MigrationBuilder they
 * are given; they do not touch the database themselves. BuildTargetModel records the whole entity
 * model as it stands once Up has run, covering every table, key, index and cascade rule.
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
    /// Binds the migration to ServicesDbContext. The Migration id sets its place in the sequence,
    /// because EF Core orders migrations by id, and its leading digits put it after
    /// FtpServer_SFTP_parameters_2.
    /// </summary>
    [DbContext(typeof(ServicesDbContext))]
    [Migration("20181206165437_FtpServer_ProtocolKeyFileName")]
    public class FtpServer_ProtocolKeyFileName : Migration
    {
        /// <summary>
        /// Queues a single AddColumn operation, so FtpServer gains one column and no other table is
        /// touched.
        /// </summary>
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // A null builder throws here, before any operation is queued, so a failed call leaves
            // nothing half-applied.
            if (migrationBuilder == null)
            {
                throw new ArgumentNullException("Missing argument");
            }
            // Because the column is nullable, existing FtpServer rows get NULL in it and no
            // default value is needed.
            migrationBuilder.AddColumn<string>(
                name: "ProtocolKeyFileName",
                table: "FtpServer",
                nullable: true);
        }

        /// <summary>
        /// Undoes Up by dropping the same column from the same table, so the names here must match
        /// the AddColumn call exactly.
        /// </summary>
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            if (migrationBuilder == null)
            {
                throw new ArgumentNullException("Missing argument");
            }
            // Dropping the column discards any file names stored in it, and running Up again
            // brings the column back with NULL in every row.
            migrationBuilder.DropColumn(
                name: "ProtocolKeyFileName",
                table: "FtpServer");
        }

        /// <summary>
        /// Describes the model after Up. Entities are named by strings rather than CLR types, so
        /// this snapshot stays valid even if the model classes later change.
        /// </summary>
        protected override void BuildTargetModel(ModelBuilder modelBuilder)
        {
            // Records which EF Core build produced this model.
            modelBuilder
                .HasAnnotation("ProductVersion", "2.0.2-rtm-10011");

            // ErrorNotification has no relationships. Its three DateTime? columns may hold NULL,
            // while FirstErrorTime, being a plain DateTime, is required.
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
                    // The database assigns Id on insert, so new FtpServer rows are saved with no
                    // key set; the other entities below use the same pattern.
                    b.Property<int>("Id")
                        .ValueGeneratedOnAdd();

                    b.Property<int>("ConsecutiveFailureCount");

                    b.Property<bool>("Disabled");

                    b.Property<string>("FtpPassword");

                    b.Property<int>("FtpServerGroupId");

                    b.Property<string>("FtpUser");

                    b.Property<string>("NetAddress");

                    // NetPort is int?, matching the nullable column added by
                    // FtpServer_SFTP_parameters_2, so a server row may omit its port.
                    b.Property<int?>("NetPort");

                    b.Property<string>("Protocol");

                    b.Property<string>("ProtocolKey");

                    // This property is the only difference from the model recorded by
                    // FtpServer_SFTP_parameters_2, and it matches the column that Up adds.
                    b.Property<string>("ProtocolKeyFileName");

                    b.Property<int>("TotalFailureCount");

                    b.HasKey("Id");

                    // Indexes the foreign key column, which the FtpServerGroup relationship
                    // further down uses for lookups and cascade deletes.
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

                    // Stored as a TimeSpan, so the pull interval is a duration, not a point in
                    // time like the two DateTime columns above.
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

            // Relationships are set up in a second pass on entities already declared above; each
            // builder adds to the same entity rather than defining a new one.
            modelBuilder.Entity("ReviewerServices.Data.Models.FtpServer", b =>
                {
                    // Each FtpServer belongs to exactly one FtpServerGroup, because
                    // FtpServerGroupId is a non-nullable int. Deleting the group deletes its
                    // servers.
                    b.HasOne("ReviewerServices.Data.Models.FtpServerGroup", "FtpServerGroup")
                        .WithMany("FtpServers")
                        .HasForeignKey("FtpServerGroupId")
                        .OnDelete(DeleteBehavior.Cascade);
                });

            // Instruments hang off FtpServerGroup in the same way, so deleting one group removes
            // both its FtpServers and its Instruments.
            modelBuilder.Entity("ReviewerServices.Data.Models.Instrument", b =>
                {
                    b.HasOne("ReviewerServices.Data.Models.FtpServerGroup", "FtpServerGroup")
                        .WithMany("Instruments")
                        .HasForeignKey("FtpServerGroupId")
                        .OnDelete(DeleteBehavior.Cascade);
                });

            // Extends the cascade chain: deleting a group removes its Instruments, which removes
            // their UhhFiles, which in turn removes their UhhFileDetails through the next rule.
            modelBuilder.Entity("ReviewerServices.Data.Models.UhhFile", b =>
                {
                    b.HasOne("ReviewerServices.Data.Models.Instrument", "Instrument")
                        .WithMany("UhhFiles")
                        .HasForeignKey("InstrumentId")
                        .OnDelete(DeleteBehavior.Cascade);
                });

            // UhhFileDetail is the bottom of the chain, so each row is removed whenever its
            // UhhFile is deleted, whether directly or through a cascade from above.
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
