/*
 * Adds a non-nullable boolean IsInstrument column to the FtpServer table and removes it on
 * rollback. Each direction throws before touching the schema if the builder is null.
 */
using System;
using Microsoft.EntityFrameworkCore.Migrations;

namespace ReviewerServices.Data.Migrations
{
    public partial class FtpServer_IsInstrument : Migration
    {
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            if (migrationBuilder == null)
            {
                throw new ArgumentNullException("Missing argument");
            }
            // The false default is what lets a NOT NULL column be added to a table that already
            // has rows, since each existing row gets false.
            migrationBuilder.AddColumn<bool>(
                name: "IsInstrument",
                table: "FtpServer",
                nullable: false,
                defaultValue: false);
        }

        protected override void Down(MigrationBuilder migrationBuilder)
        {
            if (migrationBuilder == null)
            {
                throw new ArgumentNullException("Missing argument");
            }
            migrationBuilder.DropColumn(
                name: "IsInstrument",
                table: "FtpServer");
        }
    }
}
