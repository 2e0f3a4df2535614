/*
 * Gives EF Core design-time tools, such as migration commands, a way to build ServicesDbContext.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Design;
using ReviewerServices.Data;

namespace ReviewerServices.Data
{
    public class ContextFactory : IDesignTimeDbContextFactory<ServicesDbContext>
    {
        public ServicesDbContext CreateDbContext(string[] args)
        {
            var builder = new DbContextOptionsBuilder<ServicesDbContext>();
            // Relative SQLite file, resolved from the working directory; building the context
            // migrates it.
            builder.UseSqlite("Data Source=reviewerconfig.db;");

            return new ServicesDbContext(builder.Options);
        }
    }
}
