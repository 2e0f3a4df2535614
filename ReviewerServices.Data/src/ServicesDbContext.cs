/*
 * EF Core context over one DbSet per entity, with relationships declared in OnModelCreating.
 * FtpServer and Instrument both hang off FtpServerGroup, UhhFile off Instrument and UhhFileDetail
 * off UhhFile. The Modbus instrument tree (instrument info, groups, channels and batch fields,
 * alarms) is held together by cascade-deleting one-to-many links. The database provider comes from
 * the options passed in.
 */
using Microsoft.EntityFrameworkCore;
using ReviewerServices.Data.Models;
using System;


namespace ReviewerServices.Data
{
    public class ServicesDbContext : DbContext
    {
        /// <summary>
        /// Applies any pending migrations every time a context is constructed, so each new instance
        /// touches the database and the first one creates it; this also happens when ContextFactory
        /// builds a context at design time.
        /// </summary>
        public ServicesDbContext(DbContextOptions<ServicesDbContext> options) : base(options)
        {
            Database.Migrate();
        }

        public DbSet<FtpServer> FtpServer { get; set; }
        public DbSet<FtpServerGroup> FtpServerGroup { get; set; }
        public DbSet<Instrument> Instrument { get; set; }
        public DbSet<UhhFile> UhhFile { get; set; }
        public DbSet<UhhFileDetail> UhhFileDetail { get; set; }
        public DbSet<Printer> Printer { get; set; }
        public DbSet<PrintServer> PrintServer { get; set; }
        public DbSet<ErrorNotification> ErrorNotification { get; set; }
        public DbSet<ModbusService> ModbusService { get; set; }
        public DbSet<ModbusDataSource> ModbusDataSource { get; set; }
        public DbSet<ModbusDataSourceValue> ModbusDataSourceValue { get; set; }
        public DbSet<ModbusInstrumentInfo> ModbusInstrumentInfo { get; set; }
        public DbSet<ModbusGroupInfo> ModbusGroupInfo { get; set; }
        public DbSet<ModbusChannel> ModbusChannel { get; set; }
        public DbSet<ModbusAlarm> ModbusAlarm { get; set; }
        public DbSet<ModbusDeviceDll> ModbusDeviceDll { get; set; }

        protected override void OnModelCreating(ModelBuilder builder)
        {
            if (builder == null)
                throw new ArgumentNullException("Missing argument");

            base.OnModelCreating(builder);

            // Initiate all main models
            builder.Entity<FtpServerGroup>();
            // FtpServer's FtpServerGroupId is a non-nullable int, so EF Core treats this link as
            // required, and by convention a deleted group takes its servers with it.
            builder.Entity<FtpServer>()
                .HasOne(g => g.FtpServerGroup)
                .WithMany(s => s.FtpServers);
            builder.Entity<Instrument>()
                .HasOne(g => g.FtpServerGroup)
                .WithMany(i => i.Instruments);
            builder.Entity<UhhFile>()
                .HasOne(i => i.Instrument)
                .WithMany(u => u.UhhFiles);
            builder.Entity<UhhFileDetail>()
                .HasOne(f => f.UhhFile)
                .WithMany(u => u.UhhFileDetails);
            builder.Entity<Printer>();
            builder.Entity<PrintServer>();
            // Two separate non-unique indexes, so any number of notifications may share an
            // instrument name or a Resolved value.
            builder.Entity<ErrorNotification>().HasIndex(p => p.Resolved).IsUnique(false);
            builder.Entity<ErrorNotification>().HasIndex(p => p.InstrumentName).IsUnique(false);

            builder.Entity<ModbusService>()
                .HasMany(d => d.DataSources)
                .WithOne(s => s.Service);

            builder.Entity<ModbusDataSource>()
                .HasMany(v => v.DataSourceValues)
                .WithOne(d => d.DataSource);

            builder.Entity<ModbusDataSourceValue>()
                .HasOne(d => d.DataSource)
                .WithMany(v => v.DataSourceValues);

            // WithOne() with no argument gives children no navigation back to the parent; deleting
            // an instrument info deletes its groups, their channels and batch fields, and the
            // channels' alarms.
            builder.Entity<ModbusInstrumentInfo>()
                .HasMany(v => v.ModbusGroupsInfo)
                .WithOne()
                .OnDelete(DeleteBehavior.Cascade);

            builder.Entity<ModbusGroupInfo>()
                .HasMany(v => v.ModbusChannels)
                .WithOne()
                .OnDelete(DeleteBehavior.Cascade);

            builder.Entity<ModbusGroupInfo>()
                .HasMany(v => v.ModbusBatchFields)
                .WithOne()
                .OnDelete(DeleteBehavior.Cascade);

            builder.Entity<ModbusChannel>()
                .HasMany(v => v.Alarms)
                .WithOne()
                .OnDelete(DeleteBehavior.Cascade);

            builder.Entity<ModbusDeviceDll>();
        }

        public void RefreshAll()
        {
        }
    }
}
