/*
 * Equipment repository built on the generic base, adding the next-identifier calculation.
 */
using System.Linq;
using System.Data.Entity;
using Helper.Data.ADONet;
using TED_PAF_ECF.Dominio.Modelo;

namespace TED_PAF_ECF.Dominio.Dados.Repositorios
{
    class RepositorioEquipamento : Repositorio<EQUIPAMENTOS>
    {
        public RepositorioEquipamento(DbContext contexto, bool lazyLoading = true) : base(contexto, lazyLoading) {}
        public RepositorioEquipamento(ADONetHelper contextoADO) : base(contextoADO) { }
        public RepositorioEquipamento() { }

        /// <summary>
        /// Adds one to the largest ID_EQUIPAMENTO, so IDs 3 and 7 give 8; with no equipment it
        /// returns 0.
        /// </summary>
        public int ObterIdMax()
        {
            if (Obter(x => true).Count > 0)
                return Obter(x => true).Max(x => x.ID_EQUIPAMENTO) + 1;

            return 0;
        }
    }
}
