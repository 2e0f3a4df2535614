/*
 * Adds a required FirstErrorTime date-time column to the ErrorNotification table, and removes it
 * again on rollback, as an EF Core migration bound to ServicesDbContext. Up and Down are inverse
 * steps that the EF Core migrator runs against the database, and each rejects a null builder
 * before touching the schema. BuildTargetModel never touches the database. It describes every
 * entity, key, index and relationship of the model as it stands once Up has run, with
 * FirstErrorTime now on ErrorNotification.
 */
using Microsoft.EntityFrameworkCore;

using Microsoft.EntityFrameworkCore.Infrastructure;

using Microsoft.EntityFrameworkCore.Metadata;

using Microsoft.EntityFrameworkCore.Migrations;

using ReviewerServices.Data;

using System;




namespace ReviewerServices.Data.Migrations

{
    /// <summary>
    /// DbContext ties this migration to ServicesDbContext. The Migration attribute's identifier is
    /// what EF Core orders migrations by and records in its history table, so it must stay unique
    /// and sort after the migrations this one builds on.
    /// </summary>
    [DbContext(typeof(ServicesDbContext))]

    [Migration("20181129100932_ErrorNotification_FirstErrorTime")]

    public class ErrorNotification_FirstErrorTime : Migration

    {

        /// <summary>
        /// The new column is non-nullable, so every row already in ErrorNotification needs a value.
        /// The defaultValue below supplies it.
        /// </summary>
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            if (migrationBuilder == null)
            {
                throw new ArgumentNullException("Missing argument");
            }

            // The default equals DateTime.MinValue with an unspecified kind. A notification stored
            // before this migration therefore reads back with FirstErrorTime at year 1, midnight,
            // rather than a real time, and code reading the column has to treat that value as "not
            // recorded".
            migrationBuilder.AddColumn<DateTime>(
                name: "FirstErrorTime",
                table: "ErrorNotification",
                nullable: false,
                defaultValue: new DateTime(1, 1, 1, 0, 0, 0, 0, DateTimeKind.Unspecified));
        }



        /// <summary>
        /// Reverses Up by dropping the column, which loses every value it held. Running Up again
        /// refills existing rows with the year-1 default, not the times they had before.
        /// </summary>
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            if (migrationBuilder == null)
            {
                throw new ArgumentNullException("Missing argument");
            }

            migrationBuilder.DropColumn(
                name: "FirstErrorTime",
                table: "ErrorNotification");
        }



        /// <summary>
        /// Changing this description does not alter the database; only Up and Down do that. Entity
        /// and property names are plain strings, so renaming a model class or property does not
        /// update them here.
        /// </summary>
        protected override void BuildTargetModel(ModelBuilder modelBuilder)

        {
            // Model-level metadata only; it creates no table or column.
            modelBuilder
                .HasAnnotation("ProductVersion", "2.0.2-rtm-10011");

            // ErrorNotification takes part in no relationship. The DateTime? properties map to
            // nullable columns, and the string properties have no IsRequired, so they accept null
            // too. Acknowledged, Resolved and FirstErrorTime are required.
            modelBuilder.Entity("ReviewerServices.Data.Models.ErrorNotification", b =>
                {
                    // Id is the key, and ValueGeneratedOnAdd has the database assign it on insert,
                    // so a new entity is added with Id left at its default of zero.
                    b.Property<int>("Id")
                        .ValueGeneratedOnAdd();

                    b.Property<bool>("Acknowledged");

                    b.Property<DateTime?>("AcknowledgedTime");

                    b.Property<DateTime?>("AttemptCollectedTime");

                    // The property added by Up, declared as a non-nullable DateTime to match the
                    // column.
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

            // The index on FtpServerGroupId backs the foreign key to FtpServerGroup that is
            // declared near the end of this method.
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

                    b.Property<int>("TotalFailureCount");

                    b.HasKey("Id");

                    b.HasIndex("FtpServerGroupId");

                    b.ToTable("FtpServer");
                });

            modelBuilder.Entity("ReviewerServices.Data.Models.FtpServerGroup", b =>
                {
                    b.Property<int>("Id")
                        .ValueGeneratedOnAdd();

                    b.Property<bool>("Disabled");

                    // Both pull times are non-nullable, so a group that has never pulled still has
                    // to hold some DateTime value in each.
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

                    // This InstrumentId is an ordinary int column of Instrument, not its key. The
                    // UhhFile foreign key that is also named InstrumentId points at Instrument.Id
                    // instead.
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

                    // LastFtpPull and LastPush are required, and the size columns are 32-bit ints,
                    // so a recorded size cannot exceed int.MaxValue.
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

            // Every relationship here cascades on delete. Removing one FtpServerGroup removes its
            // FtpServers and Instruments, then those Instruments' UhhFiles, and then those files'
            // UhhFileDetails.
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
                    // No HasPrincipalKey is given, so UhhFile.InstrumentId references Instrument's
                    // primary key Id, not its InstrumentId column.
                    b.HasOne("ReviewerServices.Data.Models.Instrument", "Instrument")
                        .WithMany("UhhFiles")
                        .HasForeignKey("InstrumentId")
                        .OnDelete(DeleteBehavior.Cascade);
                });

            modelBuilder.Entity("ReviewerServices.Data.Models.UhhFileDetail", b =>
                {
                    // UhhFileDetail is the last link in the cascade chain, and nothing else in the
                    // model depends on it.
                    b.HasOne("ReviewerServices.Data.Models.UhhFile", "UhhFile")
                        .WithMany("UhhFileDetails")
                        .HasForeignKey("UhhFileId")
                        .OnDelete(DeleteBehavior.Cascade);
                });
        }
    }
}
