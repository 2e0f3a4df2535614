/*
 * Adds two columns to the FtpServerGroup table, a required boolean Manual and a nullable string
 * Name, and removes them again when the migration is reverted. EF Core calls Up when migrating
 * forward and Down when rolling back, and the two mirror each other so that each column Up adds is
 * dropped by Down. BuildTargetModel records the whole entity model as it stands once Up has run.
 * Its FtpServerGroup entity differs from the model in FtpServer_ProtocolKeyPassPhrase only by the
 * Manual and Name properties.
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
    /// The DbContext attribute binds this migration to ServicesDbContext. EF orders migrations by
    /// the Migration ID string and writes that ID to its migrations history table once Up has been
    /// applied, so the ID must stay unique and unchanged.
    /// </summary>
    [DbContext(typeof(ServicesDbContext))]
    [Migration("20181210105629_ftpServerGroup_Manual_Name")]
    public class FtpServerGroup_Manual_Name : Migration
    {
        /// <summary>
        /// Operations here are only queued on the builder and turned into SQL after the method
        /// returns, so nothing reaches the database while it runs.
        /// </summary>
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // The guard throws before any operation is queued, so a null builder leaves no
            // half-added column behind.
            if (migrationBuilder == null)
            {
                throw new ArgumentNullException("Missing argument");
            }

            // Manual is non-nullable, so rows that already exist need a value. The default of
            // false is written into every existing FtpServerGroup row and also serves as the
            // column default for inserts that leave Manual out.
            migrationBuilder.AddColumn<bool>(
                name: "Manual",
                table: "FtpServerGroup",
                nullable: false,
                defaultValue: false);

            // Name is nullable and has no default, so existing groups get NULL and readers must
            // allow for a missing name.
            migrationBuilder.AddColumn<string>(
                name: "Name",
                table: "FtpServerGroup",
                nullable: true);
        }

        /// <summary>
        /// Reverting drops both columns, and any Manual flags or names stored in them are lost.
        /// </summary>
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            if (migrationBuilder == null)
            {
                throw new ArgumentNullException("Missing argument");
            }

            // The two drops are independent of each other, so their order does not matter.
            migrationBuilder.DropColumn(
                name: "Manual",
                table: "FtpServerGroup");

            migrationBuilder.DropColumn(
                name: "Name",
                table: "FtpServerGroup");
        }

        /// <summary>
        /// Entities are named by string rather than by CLR type, so this model stays fixed even if
        /// the model classes change later.
        /// </summary>
        protected override void BuildTargetModel(ModelBuilder modelBuilder)
        {
            // Records the EF Core product version that the model was built against.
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

            // Integer properties declared as int are required. NetPort is the one optional number,
            // so a server row may have no port stored.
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

                    b.Property<int?>("NetPort");

                    b.Property<string>("Protocol");

                    b.Property<string>("ProtocolKey");

                    b.Property<string>("ProtocolKeyFileName");

                    b.Property<int>("TotalFailureCount");

                    b.HasKey("Id");

                    // Indexes the foreign key to the group, so queries for all the servers in one
                    // group can use the index instead of scanning the table.
                    b.HasIndex("FtpServerGroupId");

                    b.ToTable("FtpServer");
                });

            // This entity now carries Manual and Name, which matches the two columns that Up adds.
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

            // Each UhhFile row refers to one Instrument through InstrumentId, and that column is
            // indexed for lookups per instrument.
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

            // A group owns its FtpServer and Instrument rows. Because the delete behaviour is
            // Cascade, deleting one group deletes its servers and instruments, and through the
            // UhhFile relationships every file and file detail under those instruments as well.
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

            // The cascade chain continues here: deleting an Instrument deletes its UhhFile rows,
            // and each of those deletes its UhhFileDetail rows.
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
