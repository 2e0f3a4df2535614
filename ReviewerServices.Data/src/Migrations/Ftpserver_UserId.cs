/*
 * Adds a nullable string UserId column to FtpServer and indexes the InstrumentName and Resolved
 * columns of ErrorNotification, and Down undoes both. Each direction throws if the builder is
 * null, before any schema change.
 */
using System;
using Microsoft.EntityFrameworkCore.Migrations;

namespace ReviewerServices.Data.Migrations
{
    public partial class Ftpserver_UserId : Migration
    {
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            if (migrationBuilder == null)
            {
                throw new ArgumentNullException("Missing argument");
            }
            // Because the column is nullable, existing rows simply hold null and no default value
            // is needed.
            migrationBuilder.AddColumn<string>(
                name: "UserId",
                table: "FtpServer",
                nullable: true);

            // These index names must match the ones passed to DropIndex in Down, or rollback will
            // not find them.
            migrationBuilder.CreateIndex(
                name: "IX_ErrorNotification_InstrumentName",
                table: "ErrorNotification",
                column: "InstrumentName");

            migrationBuilder.CreateIndex(
                name: "IX_ErrorNotification_Resolved",
                table: "ErrorNotification",
                column: "Resolved");
        }

        protected override void Down(MigrationBuilder migrationBuilder)
        {
            if (migrationBuilder == null)
            {
                throw new ArgumentNullException("Missing argument");
            }
            // Down runs the steps of Up in reverse, dropping the indexes before the column.
            migrationBuilder.DropIndex(
                name: "IX_ErrorNotification_InstrumentName",
                table: "ErrorNotification");

            migrationBuilder.DropIndex(
                name: "IX_ErrorNotification_Resolved",
                table: "ErrorNotification");

            // Dropping the column discards any UserId values stored since Up ran.
            migrationBuilder.DropColumn(
                name: "UserId",
                table: "FtpServer");
        }
    }
}
