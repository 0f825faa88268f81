using System.IO;

namespace TED_PAF_ECF.Dominio.Modelo
{
    /// <summary>
    /// One row per device for the chosen month, built by ArquivoPafBo; Arquivos stays null unless
    /// the device is validated.
    /// </summary>
    public class ArquivosPaf
    {
        /// <summary>
        /// Código do equipamento
        /// </summary>
        public string Codigo { get; set; }

        /// <summary>
        /// Referência utilizada para transmissão dos arquivos
        /// </summary>
        public string Referencia { get; set; }

        /// <summary>
        /// Validação do equipamento
        /// </summary>
        public int Validacao { get; set; }

        /// <summary>
        /// Descrição da validação escolhida
        /// </summary>
        public string DescricaoValidacao
        {
            get
            {
                // Same codes as EQUIPAMENTOS.FLG_VALIDACAO: 0 pending, 1 valid, 2 not the
                // taxpayer's; any other value also shows as pending.
                switch (this.Validacao)
                {
                    case 0:
                        return "Pendente";
                    case 1:
                        return "Valido";
                    case 2:
                        return "Inválido";
                    default:
                        return "Pendente";
                }
            }
        }

        /// <summary>
        /// Descrição para mostrar na tela caso pertencente ao contribuinte ou não
        /// </summary>
        public string Descricao { get; set; }

        /// <summary>
        /// Total de arquivos encontrados
        /// </summary>
        public int TotalArquivosEncontrados { get; set; }

        /// <summary>
        /// Arquivos paf para transmissão
        /// </summary>
        public FileInfo[] Arquivos { get; set; }
    }
}
