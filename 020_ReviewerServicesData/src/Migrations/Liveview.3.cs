using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace ReviewerServices.Data.Migrations
{
    [DbContext(typeof(ServicesDbContext))]
    [Migration("20231211150933_Liveview")]
    public partial class Liveview : Migration
    {
        /// <summary>
        /// Empty on purpose: the migration adds no schema changes but stays in history for existing
        /// databases.
        /// </summary>
        public Liveview()
        {
        }
    }
}
