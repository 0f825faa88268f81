/*
 * Keeps taxpayer records and their equipment through the generic base repository, and lists,
 * fetches by id, inserts, deletes and updates them. Inserting sets ids in code: the taxpayer gets
 * one above the largest stored id, and its equipment gets consecutive ids starting from a value
 * read through a second repository on its own new context. Updating reuses the other two writes:
 * it copies the record, deletes the stored one and inserts the copy.
 */
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using TED_PAF_ECF.Dominio.Modelo;

namespace TED_PAF_ECF.Dominio.Dados.Repositorios
{
    class RepositorioContribuinte : Repositorio<CONTRIBUINTES>
    {
        public RepositorioContribuinte(DbContext contexto, bool lazyLoading = true) : base(contexto, lazyLoading) { }
        public RepositorioContribuinte(Helper.Data.ADONet.ADONetHelper contextoADO) : base(contextoADO) { }
        public RepositorioContribuinte() : base() { }

        public List<CONTRIBUINTES> ObterContribuintesCadastrados()
        {
            List<CONTRIBUINTES> retorno = base.Obter(x => true).ToList();

            // Sorting by state registration runs in memory, after every stored record has been
            // read.
            return retorno.OrderBy(x => x.COD_INSCRICAO_ESTADUAL).ToList();
        }

        public CONTRIBUINTES ObterContribuintesCadastradoPorId(int pId)
        {
            return base.ObterPrimeiro(x => x.ID_CONTRIBUINTE == pId);
        }

        public void InserirContribuinte(CONTRIBUINTES pContribuinte)
        {
            // Ids are set here, not by the database. With stored ids 3 and 7, the new taxpayer
            // gets 8. With no records stored, it gets 0.
            if (base.Obter(x => true).Count > 0)
                pContribuinte.ID_CONTRIBUINTE = base.Obter(x => true).Max(x => x.ID_CONTRIBUINTE) + 1;
            else
                pContribuinte.ID_CONTRIBUINTE = 0;


            RepositorioEquipamento lRepEquip = new RepositorioEquipamento(new BDEntities(), true);
            // Equipment items are numbered from this value upward. If it is 5 and there are two
            // items, they get 5 and 6.
            int lIdEquip = lRepEquip.ObterIdMax();
            foreach(var item in pContribuinte.EQUIPAMENTOS)
            {
                item.ID_EQUIPAMENTO = lIdEquip;
                lIdEquip++;
            }


            base.Adicionar(pContribuinte);
            base.Salvar();
        }

        public void ExcluirContribuinte(int pId)
        {
            var lContribuinte = ObterContribuintesCadastradoPorId(pId);

            base.Deletar(lContribuinte);
            base.Salvar();
        }

        public void AtualizarContribuinte(CONTRIBUINTES pContribuinte)
        {
            // The update deletes the stored taxpayer and inserts a fresh copy, so the record comes
            // back under a new id and its equipment under new ids.
            // Only the fields copied below carry over. Any other field of the taxpayer or its
            // equipment is not kept.
            CONTRIBUINTES lNovoContribuinte = new CONTRIBUINTES();
            lNovoContribuinte.COD_CNPJ = pContribuinte.COD_CNPJ;
            lNovoContribuinte.COD_INSCRICAO_ESTADUAL = pContribuinte.COD_INSCRICAO_ESTADUAL;
            lNovoContribuinte.DSC_DESTINO = pContribuinte.DSC_DESTINO;
            lNovoContribuinte.DSC_ORIGEM = pContribuinte.DSC_ORIGEM;
            lNovoContribuinte.NME_RAZAO_SOCIAL = pContribuinte.NME_RAZAO_SOCIAL;
            lNovoContribuinte.EQUIPAMENTOS = new List<EQUIPAMENTOS>();

            foreach (var x in pContribuinte.EQUIPAMENTOS)
            {
                EQUIPAMENTOS lNovoEquipamento = new EQUIPAMENTOS();
                lNovoEquipamento.COD_FABRICACAO = x.COD_FABRICACAO;
                lNovoEquipamento.FLG_VALIDACAO = x.FLG_VALIDACAO;
                lNovoContribuinte.EQUIPAMENTOS.Add(lNovoEquipamento);
            }

            // Deleted only once the equipment is copied: lazy loading would find none after it.
            ExcluirContribuinte(pContribuinte.ID_CONTRIBUINTE);
            InserirContribuinte(lNovoContribuinte);
            // The caller's object takes the new id, so later lookups by its id find the
            // re-inserted record.
            pContribuinte.ID_CONTRIBUINTE = lNovoContribuinte.ID_CONTRIBUINTE;
        }
    }
}
