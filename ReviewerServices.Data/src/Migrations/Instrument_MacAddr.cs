/*
 * Adds a nullable text column, MacAddr, to the Instrument table, and drops it again on revert. Up
 * and Down each queue one schema operation on the builder, and EF Core turns those operations into
 * SQL. BuildTargetModel snapshots the full model after Up. That snapshot is the previous
 * migration's model with MacAddr added to Instrument, so this step builds on the FtpServer
 * public-key columns already being present.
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
    /// This Migration id sorts after FtpServer_PublicKey's id, so EF applies this step after that
    /// one. That order is why the snapshot below already lists PublicKey and PublicKeyFileName on
    /// FtpServer.
    /// </summary>
    [DbContext(typeof(ServicesDbContext))]
    [Migration("20181219094708_Instrument_MacAddr")]
    public class Instrument_MacAddr : Migration
    {
        /// <summary>
        /// Queues a single column addition. Existing instrument rows read null for MacAddr until
        /// something writes a value.
        /// </summary>
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // A null builder stops the method before anything is queued.
            if (migrationBuilder == null)
            {
                throw new ArgumentNullException("Missing argument");
            }
            // The positional arguments give rowVersion false and nullable true, with no type, max
            // length, default or schema. The database provider chooses the string column type.
            migrationBuilder.AddColumn<string>("MacAddr", "Instrument", (string)null, default(bool?), default(int?), false, (string)null, true, null, null, null, default(bool?), null, null, default(int?), default(int?), default(bool?));
        }

        /// <summary>
        /// Drops only MacAddr. The FtpServer public-key columns remain until FtpServer_PublicKey's
        /// Down also runs. Reverting both migrations runs this Down first, then the earlier one.
        /// </summary>
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            if (migrationBuilder == null)
            {
                throw new ArgumentNullException("Missing argument");
            }
            // A null schema targets Instrument in the default schema, matching where Up added the
            // column.
            migrationBuilder.DropColumn("MacAddr", "Instrument", (string)null);
        }

        /// <summary>
        /// Entities are referenced by name string, so this picture of the schema at this step stays
        /// fixed even if the model classes change later. Only Instrument differs from the previous
        /// snapshot.
        /// </summary>
        protected override void BuildTargetModel(ModelBuilder modelBuilder)
        {
            modelBuilder.HasAnnotation("ProductVersion", "2.0.2-rtm-10011");
            modelBuilder.Entity("ReviewerServices.Data.Models.ErrorNotification", delegate (EntityTypeBuilder b)
            {
                // The database generates Id on insert, and HasKey makes it the primary key.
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
                // These two FtpServer columns come from the earlier migration. This one does not
                // add them.
                b.Property<string>("PublicKey");
                b.Property<string>("PublicKeyFileName");
                b.Property<int>("TotalFailureCount");
                b.HasKey("Id");
                // Indexes the foreign key column used by the FtpServerGroup relationship declared
                // below.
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
                // InstrumentId here is an ordinary required int column. The entity's key is Id,
                // and the UhhFile relationship below targets Id, not this column.
                b.Property<int>("InstrumentId");
                // This is the model side of the column Up adds, optional like the AddColumn call.
                b.Property<string>("MacAddr");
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
            // This second FtpServer block adds the relationship, and EF merges it with the
            // property block above. Deleting a FtpServerGroup cascades to its FtpServers.
            modelBuilder.Entity("ReviewerServices.Data.Models.FtpServer", delegate (EntityTypeBuilder b)
            {
                b.HasOne("ReviewerServices.Data.Models.FtpServerGroup", "FtpServerGroup")
                    .WithMany("FtpServers")
                    .HasForeignKey("FtpServerGroupId")
                    .OnDelete(DeleteBehavior.Cascade);
            });
            modelBuilder.Entity("ReviewerServices.Data.Models.Instrument", delegate (EntityTypeBuilder b)
            {
                // Deleting a FtpServerGroup also deletes its Instruments. Through the next two
                // links, it then removes their UhhFiles and those files' details.
                b.HasOne("ReviewerServices.Data.Models.FtpServerGroup", "FtpServerGroup")
                    .WithMany("Instruments")
                    .HasForeignKey("FtpServerGroupId")
                    .OnDelete(DeleteBehavior.Cascade);
            });
            modelBuilder.Entity("ReviewerServices.Data.Models.UhhFile", delegate (EntityTypeBuilder b)
            {
                // Deleting an Instrument deletes its UhhFiles, matched on UhhFile.InstrumentId
                // against Instrument.Id. For example, an instrument with 4 files, each holding 2
                // details, removes 4 files and 8 details.
                b.HasOne("ReviewerServices.Data.Models.Instrument", "Instrument")
                    .WithMany("UhhFiles")
                    .HasForeignKey("InstrumentId")
                    .OnDelete(DeleteBehavior.Cascade);
            });
            modelBuilder.Entity("ReviewerServices.Data.Models.UhhFileDetail", delegate (EntityTypeBuilder b)
            {
                // Deleting a UhhFile deletes its UhhFileDetail rows. This is the last level of the
                // cascade chain.
                b.HasOne("ReviewerServices.Data.Models.UhhFile", "UhhFile")
                    .WithMany("UhhFileDetails")
                    .HasForeignKey("UhhFileId")
                    .OnDelete(DeleteBehavior.Cascade);
            });
        }
    }
}
