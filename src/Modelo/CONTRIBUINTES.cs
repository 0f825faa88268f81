using System.Collections.Generic;

namespace TED_PAF_ECF.Dominio.Modelo
{
    /// <summary>
    /// Taxpayer row; DSC_ORIGEM and DSC_DESTINO are rewritten with the folders last chosen in the
    /// dialogs, so each run starts where the previous one ended.
    /// </summary>
    public class CONTRIBUINTES
    {
        public CONTRIBUINTES()
        {
            // Starts with an empty set so code that walks EQUIPAMENTOS never meets null on a newly
            // built taxpayer.
            this.EQUIPAMENTOS = new HashSet<EQUIPAMENTOS>();
        }

        /// <summary>
        /// Identificador do contribuinte
        /// </summary>
        public int ID_CONTRIBUINTE { get; set; }

        /// <summary>
        /// Raza social do contribuinte
        /// </summary>
        public string NME_RAZAO_SOCIAL { get; set; }

        /// <summary>
        /// Inscrição estadual do contribuinte
        /// </summary>
        public string COD_INSCRICAO_ESTADUAL { get; set; }

        /// <summary>
        /// CNPJ do contribuinte
        /// </summary>
        public string COD_CNPJ { get; set; }

        /// <summary>
        /// Pasta do sped cópia fiscal
        /// </summary>
        public string DSC_ORIGEM { get; set; }

        /// <summary>
        /// Pasta onde será salvo o arquivo TED
        /// </summary>
        public string DSC_DESTINO { get; set; }

        /// <summary>
        /// Lista de equipmanetos pertencentes ao contribuinte
        /// </summary>
        public virtual ICollection<EQUIPAMENTOS> EQUIPAMENTOS { get; set; }
    }
}
