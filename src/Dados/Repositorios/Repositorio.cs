/*
 * Generic repository base for entity classes: one constructor passes an Entity Framework context
 * and lazy-loading flag to the inherited repository, and another keeps an ADO.NET helper instead.
 */
using System.Data.Entity;
using Helper.Data.ADONet;
using Helper.Data.EF;

namespace TED_PAF_ECF.Dominio.Dados.Repositorios
{
    abstract class Repositorio<TEntidade> : RepositorioGenerico<TEntidade> where TEntidade : class
    {
        private readonly ADONetHelper _adoHelper;
        
        public Repositorio(DbContext contexto, bool lazyLoading = true)
            : base(contexto, lazyLoading)
        {

        }

        public Repositorio(ADONetHelper contextoADO)
        {
            _adoHelper = contextoADO;
        }

        public Repositorio() { }


    }
}
