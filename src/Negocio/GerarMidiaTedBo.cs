using System.Runtime.InteropServices;
using System.Text;

namespace TED_PAF_ECF.Dominio.Negocio
{
    /// <summary>
    /// Wrapper for the native library that writes the TED file.
    /// </summary>
    class GerarMidiaTedBo
    {
        /// <summary>
        /// The native library must be found next to the executable or on the search path; the
        /// string arguments are passed in the default marshaling, and PmsgErro is a buffer that
        /// receives the error text when the function returns 1.
        /// </summary>
        [DllImport("GerarMidiaTED.dll", EntryPoint = "GerarMidiaTedEx", SetLastError=true)]
        public static extern int GerarMidiaTedEx(string PListaArqEntradas, string PArqSaida, string PArqComprovante, string PTipoClasse, string PTipoDoc, string PDescricaoDoc, string PChaveSeguranca, string POpcoes, string PVersaoDoc, string PReleaseDoc, string PComplementoReleaseDoc, string PUF_Destino, string PInfoAdicionais, string PSenhaMidia, StringBuilder PmsgErro);
    }
}
