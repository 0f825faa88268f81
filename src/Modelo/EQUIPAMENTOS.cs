namespace TED_PAF_ECF.Dominio.Modelo
{
    /// <summary>
    /// Device of a taxpayer. FLG_VALIDACAO starts at 0 and is set to 1 or 2 once a file for the
    /// device has been read.
    /// </summary>
    public class EQUIPAMENTOS
    {
        /// <summary>
        /// Identificador do equipamento
        /// </summary>
        public int ID_EQUIPAMENTO { get; set; }

        /// <summary>
        /// Identificador do contribuinte
        /// </summary>
        public int ID_CONTRIBUINTE { get; set; }

        /// <summary>
        /// Código do equipamento
        /// </summary>
        public string COD_FABRICACAO { get; set; }

        /// <summary>
        /// Validar equipamento
        /// </summary>
        public int FLG_VALIDACAO { get; set; }
        
        /// <summary>
        /// Contribuinte que pertence o equipamento
        /// </summary>
        public virtual CONTRIBUINTES CONTRIBUINTES { get; set; }
    }
}
