/*
 * Gives the partial Liveview migration class an explicit public constructor that takes no
 * arguments.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace ReviewerServices.Data.Migrations
{
    public partial class Liveview : Migration
    {
        /// <summary>
        /// The empty body leaves all construction to the base Migration constructor, which runs
        /// implicitly.
        /// </summary>
        public Liveview()
        {
        }
    }
}
