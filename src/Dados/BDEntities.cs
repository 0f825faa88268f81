/*
 * Entity Framework context that reads its connection string from the configuration entry named
 * BDEntities and exposes contributor and equipment sets.
 */
using System.Data.Entity;
using System.Data.Entity.Infrastructure;
using TED_PAF_ECF.Dominio.Modelo;

namespace TED_PAF_ECF.Dominio.Dados
{
    public class BDEntities : DbContext
    {
        public BDEntities()
            : base("name=BDEntities")
        {
        }

        protected override void OnModelCreating(DbModelBuilder modelBuilder)
        {
            // Blocks Code First model building, so the model has to come from the connection
            // string's mapping.
            throw new UnintentionalCodeFirstException();
        }

        public DbSet<CONTRIBUINTES> CONTRIBUINTES { get; set; }
        public DbSet<EQUIPAMENTOS> EQUIPAMENTOS { get; set; }
    }
}
