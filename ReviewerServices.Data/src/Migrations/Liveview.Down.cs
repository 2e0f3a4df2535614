/*
 * Reverts the Liveview migration's schema when EF Core rolls back past it, dropping nine Modbus
 * tables and then removing three Modbus columns from FtpServer.
 */
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace ReviewerServices.Data.Migrations
{
    public partial class Liveview : Migration
    {
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Tables are dropped one at a time in the listed order, and any rows they hold are
            // lost on rollback.
            migrationBuilder.DropTable(
                name: "ModbusAlarm");

            migrationBuilder.DropTable(
                name: "ModbusBatchField");

            migrationBuilder.DropTable(
                name: "ModbusDataSourceValue");

            migrationBuilder.DropTable(
                name: "ModbusDeviceDll");

            migrationBuilder.DropTable(
                name: "ModbusChannel");

            migrationBuilder.DropTable(
                name: "ModbusDataSource");

            migrationBuilder.DropTable(
                name: "ModbusGroupInfo");

            migrationBuilder.DropTable(
                name: "ModbusInstrumentInfo");

            migrationBuilder.DropTable(
                name: "ModbusService");

            // The FtpServer table itself stays, and only its Modbus setting columns are removed
            // along with their stored values.
            migrationBuilder.DropColumn(
                name: "ModbusNetPort",
                table: "FtpServer");

            migrationBuilder.DropColumn(
                name: "ModbusSlaveAddress",
                table: "FtpServer");

            migrationBuilder.DropColumn(
                name: "UseModbus",
                table: "FtpServer");
        }
    }
}
