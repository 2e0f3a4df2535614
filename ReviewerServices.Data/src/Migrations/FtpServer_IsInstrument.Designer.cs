using System;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using ReviewerServices.Data;

namespace ReviewerServices.Data.Migrations
{
    [DbContext(typeof(ServicesDbContext))]
    [Migration("20190314135718_FtpServer_IsInstrument")]
    partial class FtpServer_IsInstrument
    {
        protected override void BuildTargetModel(ModelBuilder modelBuilder)
        {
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

                    b.Property<int?>("NetPort");

                    b.Property<string>("Protocol");

                    b.Property<string>("ProtocolKey");

                    b.Property<string>("ProtocolKeyFileName");

                    b.Property<string>("PublicKey");

                    b.Property<string>("PublicKeyFileName");

                    b.Property<int>("TotalFailureCount");

                    b.Property<string>("UserId");

                    b.HasKey("Id");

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
        }
    }
}
