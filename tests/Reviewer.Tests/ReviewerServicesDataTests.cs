using Microsoft.Data.Sqlite;
using Microsoft.EntityFrameworkCore;
using ReviewerServices.Data;
using ReviewerServices.Data.Models;
using ReviewerServices.FtpServices;
using Xunit;

namespace Reviewer.Tests;

/// <summary>
/// The data-collection service's settings database: a SQLite file in a temporary folder, opened
/// the way WindowService.ConfigureServices opens it, so the context applies the migrations.
/// </summary>
public class ReviewerServicesDataTests : IDisposable
{
    /// <summary>
    /// xUnit builds a new instance of the class for each test, so every test gets its own empty
    /// folder and database file, and Dispose removes them.
    /// </summary>
    private readonly string _folder = Directory.CreateTempSubdirectory("reviewer-settings-").FullName;

    private ServicesDbContext OpenContext()
    {
        // ReadWriteCreate lets the first open create the file, which the migrations then fill.
        var builder = new SqliteConnectionStringBuilder
        {
            Mode = SqliteOpenMode.ReadWriteCreate,
            DataSource = Path.Combine(_folder, "reviewerconfig.db")
        };
        // The migrations are looked for in the ReviewerServices.Data assembly, as in the service's
        // own setup.
        var options = new DbContextOptionsBuilder<ServicesDbContext>()
            .UseSqlite(builder.ToString(), b => b.MigrationsAssembly("ReviewerServices.Data")).Options;
        return new ServicesDbContext(options);
    }

    [Fact]
    public void FtpServerSettingIsStoredWithItsPasswordEncryptedAndReadBack()
    {
        using (var context = OpenContext())
        {
            // Nothing pending shows that opening the context migrated the new file.
            Assert.Empty(context.Database.GetPendingMigrations());
            var group = new FtpServerGroup { Name = "Line 1", FtpPullInterval = TimeSpan.FromMinutes(15) };
            context.FtpServerGroup.Add(group);
            context.FtpServer.Add(new FtpServer
            {
                FtpServerGroup = group,
                Protocol = "SFTP",
                NetAddress = "127.0.0.1",
                NetPort = 2222,
                FtpUser = "recorder",
                Password = "s3cret Päss",
                RootDirectory = "/history"
            });
            context.SaveChanges();
        }

        // A second context reads from the file, so the values below do not come from entities the
        // first context still tracks.
        using (var context = OpenContext())
        {
            var server = context.FtpServer.Include(x => x.FtpServerGroup).Single();
            Assert.Equal("s3cret Päss", server.Password);
            // FtpPassword is the stored form, and it must not hold the clear text that Password
            // gives back.
            Assert.DoesNotContain("s3cret", server.FtpPassword);
            Assert.Equal("SFTP", server.Protocol);
            Assert.Equal(2222, server.NetPort);
            Assert.Equal("Line 1", server.FtpServerGroup.Name);
            Assert.Equal(TimeSpan.FromMinutes(15), server.FtpServerGroup.FtpPullInterval);
        }
    }

    [Fact]
    public async Task InstrumentIdIsRefusedTwiceUnlessTheFirstIsDeleted()
    {
        using var context = OpenContext();
        var group = new FtpServerGroup { Name = "Line 2" };
        context.FtpServerGroup.Add(group);
        context.SaveChanges();
        var service = new InstrumentService(context, new UhhFilename(null));

        var first = await service.CreateAsync(group, "Recorder A", 0x00A1F3, "/history/a", "6100A");
        await Assert.ThrowsAsync<FtpServicesException>(() => service.CreateAsync(group, "Recorder B", 0x00A1F3, "/history/b", "6100A"));
        // The unknown id (0) is never a duplicate.
        await service.CreateAsync(group, "Recorder C", InstrumentService.InstrumentIdUnknown, "/history/c", "6100A");
        await service.CreateAsync(group, "Recorder D", InstrumentService.InstrumentIdUnknown, "/history/d", "6100A");

        // A deleted instrument no longer holds its instrument id, so the next CreateAsync with
        // 0x00A1F3 must succeed.
        first.Deleted = true;
        await service.WriteAsync(first);
        var again = await service.CreateAsync(group, "Recorder A", 0x00A1F3, "/history/a", "6100A");

        // The lookup gives the new instrument, not the deleted one with the same id.
        Assert.Equal(again.Id, (await service.FindByInstrumentIdAsync(0x00A1F3))!.Id);
    }

    [Fact]
    public void AnEditedModbusConfigurationKeepsAMatchedChannelAndTheBatchSettingsOfANewGroup()
    {
        // Channel 1 is stored as types 0 and 1; the edit drops type 1 and adds group 2 in batch mode.
        var kept = new ModbusChannel { ChannelNo = 1, ChannelType = 0 };
        var stored = new ModbusInstrumentInfo();
        stored.ModbusGroupsInfo.Add(new ModbusGroupInfo { GroupNo = 1, ModbusChannels = { kept, new ModbusChannel { ChannelNo = 1, ChannelType = 1 } } });
        var edited = new ModbusInstrumentInfo();
        edited.ModbusGroupsInfo.Add(new ModbusGroupInfo { GroupNo = 1, ModbusChannels = { new ModbusChannel { ChannelNo = 1, ChannelType = 0 } } });
        edited.ModbusGroupsInfo.Add(new ModbusGroupInfo { GroupNo = 2, BatchActive = true, ModbusBatchFields = { new ModbusBatchField { FieldNo = 1, Description = "Lot" } } });

        ModbusInstrumentInfo.UpdateInstrumentInfo(stored, edited);

        // Same, not Equal: the matched channel object is kept rather than replaced by the edited
        // copy.
        Assert.Same(kept, Assert.Single(stored.ModbusGroupsInfo[0].ModbusChannels));
        Assert.True(stored.ModbusGroupsInfo[1].BatchActive);
        Assert.Equal("Lot", Assert.Single(stored.ModbusGroupsInfo[1].ModbusBatchFields).Description);
    }

    public void Dispose()
    {
        // Pooled connections keep the database file open, and the folder cannot be deleted while
        // they do.
        SqliteConnection.ClearAllPools();
        Directory.Delete(_folder, true);
    }
}
