using System;
using System.Collections.Generic;
using System.Linq;
using TED_PAF_ECF.Dominio.Dados;
using TED_PAF_ECF.Dominio.Dados.Repositorios;
using TED_PAF_ECF.Dominio.Modelo;

namespace TED_PAF_ECF.Dominio.Negocio
{
    public static class ContribuintesBo
    {
        /// <summary>
        /// Kept in static fields shared by the whole application.
        /// </summary>
        public static int IdContribuinteAtual { get; set; }
        public static bool NovoContribuinte { get; set; }

        /// <summary>
        /// Método para incluir um contribuinte na base de dados
        /// </summary>
        /// <param name="pContribuinte">Contribuinte com os dados</param>
        public static void IncluirContribuinte(CONTRIBUINTES pContribuinte)
        {
            // Each call opens its own context; disposing the repository leaves it open, so the
            // entities stay attached to it afterwards.
            using (RepositorioContribuinte repContribuinte = new RepositorioContribuinte(new BDEntities(), lazyLoading: true))
            {
                repContribuinte.InserirContribuinte(pContribuinte);
            }
        }

        /// <summary>
        /// Método para excluir um contribuinte na base de dados
        /// </summary>
        /// <param name="pId">Id do contribuinte</param>
        public static void ExcluirContribuinte(int pId)
        {
            using (RepositorioContribuinte repContribuinte = new RepositorioContribuinte(new BDEntities(), lazyLoading: true))
            {
                repContribuinte.ExcluirContribuinte(pId);
            }
        }

        /// <summary>
        /// Método para atualizar os dados do contribuinte
        /// </summary>
        /// <param name="pContribuinte">Contribuinte</param>
        public static void AtualizarContribuinte(CONTRIBUINTES pContribuinte)
        {
            using (RepositorioContribuinte repContribuinte = new RepositorioContribuinte(new BDEntities(), lazyLoading: true))
            {
                repContribuinte.AtualizarContribuinte(pContribuinte);
            }
        }

        /// <summary>
        /// Método para retornar os contribuintes cadastrados
        /// </summary>
        /// <returns>Lista de contribuintes cadastrados</returns>
        public static List<CONTRIBUINTES> RetornaContribuintes()
        {
            using (RepositorioContribuinte repContribuinte = new RepositorioContribuinte(new BDEntities(), lazyLoading: true))
            {
                // The repository's Dispose leaves the context open, so EQUIPAMENTOS can still be
                // lazily loaded from the list returned.
                return repContribuinte.ObterContribuintesCadastrados();
            }
        }


        /// <summary>
        /// Método para retornar os contribuintes cadastrados baseado em um parâmetro passado
        /// </summary>
        /// <param name="pParam">Parâmetro para procura</param>
        /// <returns>Lista de contribuintes filtrada</returns>
        public static List<CONTRIBUINTES> RetornaContribuintes(string pParam)
        {
            using (RepositorioContribuinte repContribuinte = new RepositorioContribuinte(new BDEntities(), lazyLoading: true))
            {
                var lstContrib = repContribuinte.ObterContribuintesCadastrados();
                // The filter runs in memory after every taxpayer is loaded. The name match ignores
                // case, the registration match is case-sensitive, and a null name or registration
                // throws.
                return lstContrib.Where(x => x.NME_RAZAO_SOCIAL.ToUpper().Contains(pParam.ToUpper()) || x.COD_INSCRICAO_ESTADUAL.Contains(pParam)).OrderBy(x=>x.COD_INSCRICAO_ESTADUAL).ToList();
            }
        }

        /// <summary>
        /// Método para retornar o contribuinte com Id específico
        /// </summary>
        /// <param name="pId">Identificador do contribuinte na tabela de contribuintes</param>
        /// <returns>Contribuinte</returns>
        public static CONTRIBUINTES RetornaContribuintePorId(int pId)
        {
            using (RepositorioContribuinte repContribuinte = new RepositorioContribuinte(new BDEntities(), lazyLoading: true))
            {
                return repContribuinte.ObterContribuintesCadastradoPorId(pId);
            }
        }
    }
}
