// Stand-in for the outside library Helper.Data, which no registry serves: only the members that
// TED_PAF_ECF.Dominio calls, doing the Entity Framework work on the context it is handed.
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using System.Linq.Expressions;

namespace Helper.Data.EF
{
    /// <summary>
    /// Repositório genérico de uma entidade sobre o contexto do chamador
    /// </summary>
    public abstract class RepositorioGenerico<TEntidade> : IDisposable where TEntidade : class
    {
        private readonly DbContext _contexto;

        public RepositorioGenerico(DbContext contexto, bool lazyLoading = true)
        {
            _contexto = contexto;
            _contexto.Configuration.LazyLoadingEnabled = lazyLoading;
        }

        public RepositorioGenerico() { }

        /// <summary>
        /// Retorna as entidades que atendem ao filtro
        /// </summary>
        public List<TEntidade> Obter(Expression<Func<TEntidade, bool>> predicate)
        {
            return _contexto.Set<TEntidade>().Where(predicate).ToList();
        }

        /// <summary>
        /// Retorna a primeira entidade que atende ao filtro, ou null
        /// </summary>
        public TEntidade ObterPrimeiro(Expression<Func<TEntidade, bool>> predicate)
        {
            return _contexto.Set<TEntidade>().FirstOrDefault(predicate);
        }

        /// <summary>
        /// Marca a entidade para inclusão
        /// </summary>
        public void Adicionar(TEntidade pEntidade)
        {
            _contexto.Set<TEntidade>().Add(pEntidade);
        }

        /// <summary>
        /// Marca a entidade para exclusão
        /// </summary>
        public void Deletar(TEntidade pEntidade)
        {
            _contexto.Set<TEntidade>().Remove(pEntidade);
        }

        /// <summary>
        /// Grava as alterações no banco de dados
        /// </summary>
        public void Salvar()
        {
            _contexto.SaveChanges();
        }

        /// <summary>
        /// O contexto pertence a quem o criou: fica aberto, para que as entidades retornadas ainda
        /// carreguem suas coleções
        /// </summary>
        public void Dispose()
        {
        }
    }
}
