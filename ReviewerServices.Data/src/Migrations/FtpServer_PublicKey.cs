/*
 * Adds two nullable text columns, PublicKey and PublicKeyFileName, to the FtpServer table, and
 * removes them again when the migration is reverted. EF Core calls Up to apply the migration and
 * Down to revert it. Both methods only queue schema operations on the builder, and the framework
 * turns those operations into SQL. BuildTargetModel describes the whole model as it stands once Up
 * has run: seven entities and the cascade-delete links between them. That gives the migrations
 * tooling a fixed picture of the schema at this step.
 */
using System;
using ReviewerServices.Data;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Metadata;
using Microsoft.EntityFrameworkCore.Metadata.Builders;
using Microsoft.EntityFrameworkCore.Migrations;

namespace ReviewerServices.Data.Migrations
{
    /// <summary>
    /// The DbContext attribute ties this migration to ServicesDbContext. EF sorts migrations by the
    /// Migration id, so the id decides where this step runs among the others.
    /// </summary>
    [DbContext(typeof(ServicesDbContext))]
    [Migration("20181213123250_FtpServer_PublicKey")]
    public class FtpServer_PublicKey : Migration
    {
        /// <summary>
        /// Queues two column additions on FtpServer. They run in the order written, inside the same
        /// migration.
        /// </summary>
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // A null builder stops the method before any operation is queued.
            if (migrationBuilder == null)
            {
                throw new System.ArgumentNullException("Missing argument");
            }
            // The positional arguments give rowVersion false and nullable true, with no column
            // type, max length, default value or schema. Existing FtpServer rows therefore get
            // null in the new column, and the database provider chooses the column type for a
            // string.
            migrationBuilder.AddColumn<string>("PublicKey", "FtpServer", (string)null, default(bool?), default(int?), false, (string)null, true, null, null, null, default(bool?), null, null, default(int?), default(int?), default(bool?));
            migrationBuilder.AddColumn<string>("PublicKeyFileName", "FtpServer", (string)null, default(bool?), default(int?), false, (string)null, true, null, null, null, default(bool?), null, null, default(int?), default(int?), default(bool?));
        }

        /// <summary>
        /// Reverses Up by dropping both columns. Any key text stored in them is lost, and nothing
        /// in Down keeps or restores it.
        /// </summary>
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            if (migrationBuilder == null)
            {
                throw new System.ArgumentNullException("Missing argument");
            }
            // A null schema targets the table in the default schema, which is the same place Up
            // added the columns.
            migrationBuilder.DropColumn("PublicKey", "FtpServer", (string)null);
            migrationBuilder.DropColumn("PublicKeyFileName", "FtpServer", (string)null);
        }

        /// <summary>
        /// Entities are named by string rather than by CLR type, so this snapshot keeps describing
        /// the schema at this step even if the model classes change later. Nullability follows the
        /// declared types. DateTime? and int? allow null. Plain DateTime, int, bool and TimeSpan do
        /// not. Strings have no IsRequired, so they allow null.
        /// </summary>
        protected override void BuildTargetModel(ModelBuilder modelBuilder)
        {
            // Records which EF Core version produced this snapshot.
            modelBuilder.HasAnnotation("ProductVersion", "2.0.2-rtm-10011");
            modelBuilder.Entity("ReviewerServices.Data.Models.ErrorNotification", delegate (EntityTypeBuilder b)
            {
                // The database generates Id on insert, and HasKey below makes it the primary key.
                b.Property<int>("Id").ValueGeneratedOnAdd();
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
            modelBuilder.Entity("ReviewerServices.Data.Models.FtpServer", delegate (EntityTypeBuilder b)
            {
                b.Property<int>("Id").ValueGeneratedOnAdd();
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
                // This is the model side of the two columns Up adds. Its string type and optional
                // nullability match the AddColumn calls.
                b.Property<string>("PublicKey");
                b.Property<string>("PublicKeyFileName");
                b.Property<int>("TotalFailureCount");
                b.HasKey("Id");
                // Indexes the column that the FtpServerGroup relationship, declared further down,
                // uses as its foreign key.
                b.HasIndex("FtpServerGroupId");
                b.ToTable("FtpServer");
            });
            modelBuilder.Entity("ReviewerServices.Data.Models.FtpServerGroup", delegate (EntityTypeBuilder b)
            {
                b.Property<int>("Id").ValueGeneratedOnAdd();
                b.Property<bool>("Disabled");
                b.Property<DateTime>("FtpLastPullTime");
                b.Property<DateTime>("FtpLastSuccessPullTime");
                b.Property<TimeSpan>("FtpPullInterval");
                b.Property<bool>("Manual");
                b.Property<string>("Name");
                b.HasKey("Id");
                b.ToTable("FtpServerGroup");
            });
            modelBuilder.Entity("ReviewerServices.Data.Models.Instrument", delegate (EntityTypeBuilder b)
            {
                b.Property<int>("Id").ValueGeneratedOnAdd();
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
            modelBuilder.Entity("ReviewerServices.Data.Models.Printer", delegate (EntityTypeBuilder b)
            {
                b.Property<int>("Id").ValueGeneratedOnAdd();
                b.Property<string>("PrinterName");
                b.Property<bool>("Selected");
                b.HasKey("Id");
                b.ToTable("Printer");
            });
            modelBuilder.Entity("ReviewerServices.Data.Models.PrintServer", delegate (EntityTypeBuilder b)
            {
                b.Property<int>("Id").ValueGeneratedOnAdd();
                b.Property<string>("ServerId");
                b.HasKey("Id");
                b.ToTable("PrintServer");
            });
            modelBuilder.Entity("ReviewerServices.Data.Models.UhhFile", delegate (EntityTypeBuilder b)
            {
                b.Property<int>("Id").ValueGeneratedOnAdd();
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
            modelBuilder.Entity("ReviewerServices.Data.Models.UhhFileDetail", delegate (EntityTypeBuilder b)
            {
                b.Property<int>("Id").ValueGeneratedOnAdd();
                b.Property<string>("Location");
                b.Property<int>("Size");
                b.Property<int>("UhhFileId");
                b.HasKey("Id");
                b.HasIndex("UhhFileId");
                b.ToTable("UhhFileDetail");
            });
            // This is a second block for FtpServer. EF merges blocks that share an entity name, so
            // the properties above and this relationship describe one entity.
            modelBuilder.Entity("ReviewerServices.Data.Models.FtpServer", delegate (EntityTypeBuilder b)
            {
                // Deleting a FtpServerGroup deletes its FtpServers. Through the Instrument,
                // UhhFile and UhhFileDetail links below, it also removes everything beneath it.
                // For example, a group with 2 instruments, each holding 3 UhhFiles with 1 detail
                // each, takes 2 instruments, 6 files and 6 details with it.
                b.HasOne("ReviewerServices.Data.Models.FtpServerGroup", "FtpServerGroup")
                    .WithMany("FtpServers")
                    .HasForeignKey("FtpServerGroupId")
                    .OnDelete(DeleteBehavior.Cascade);
            });
            modelBuilder.Entity("ReviewerServices.Data.Models.Instrument", delegate (EntityTypeBuilder b)
            {
                b.HasOne("ReviewerServices.Data.Models.FtpServerGroup", "FtpServerGroup")
                    .WithMany("Instruments")
                    .HasForeignKey("FtpServerGroupId")
                    .OnDelete(DeleteBehavior.Cascade);
            });
            modelBuilder.Entity("ReviewerServices.Data.Models.UhhFile", delegate (EntityTypeBuilder b)
            {
                // The UhhFile InstrumentId foreign key points at Instrument's primary key Id, not
                // at Instrument's own InstrumentId property.
                b.HasOne("ReviewerServices.Data.Models.Instrument", "Instrument")
                    .WithMany("UhhFiles")
                    .HasForeignKey("InstrumentId")
                    .OnDelete(DeleteBehavior.Cascade);
            });
            modelBuilder.Entity("ReviewerServices.Data.Models.UhhFileDetail", delegate (EntityTypeBuilder b)
            {
                b.HasOne("ReviewerServices.Data.Models.UhhFile", "UhhFile")
                    .WithMany("UhhFileDetails")
                    .HasForeignKey("UhhFileId")
                    .OnDelete(DeleteBehavior.Cascade);
            });
        }
    }
}
