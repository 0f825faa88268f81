// Stand-in for the outside library Helper.Data, which no registry serves: the type alone, since
// TED_PAF_ECF.Dominio calls no member of it.
namespace Helper.Data.ADONet
{
    /// <summary>
    /// Acesso a dados por ADO.NET
    /// </summary>
    public class ADONetHelper
    {
    }
}
