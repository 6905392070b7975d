/*
 * Entity Framework context that takes its connection and model from the DataBaseEntities2
 * connection string; OnModelCreating throws, so Code First never builds the model.
 */
using System.Data.Entity;
using System.Data.Entity.Infrastructure;

namespace MvcApplication1.Models
{
    public class DataBaseEntities2 : DbContext
    {
        public DataBaseEntities2()
            : base("name=DataBaseEntities2")
        {
        }

        protected override void OnModelCreating(DbModelBuilder modelBuilder)
        {
            throw new UnintentionalCodeFirstException();
        }
        public DbSet<Login> Logins { get; set; }
        public DbSet<Record> Records { get; set; }

    }
}
