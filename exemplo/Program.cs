/*
 * Console example that finds or registers a taxpayer from the command-line arguments, lists its
 * PAF files for the given reference and packs the valid ones into a TED file. The taxpayer
 * returned by lookup or insert is reloaded by id before ObterListaArquivosPaf, and only entries
 * with Validacao 1 reach EmpacacotadorBo. Any exception from these calls is shown in a message
 * box.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using TED_PAF_ECF.Dominio.Modelo;
using TED_PAF_ECF.Dominio.Negocio;

namespace TED_PAF_ECF.Exemplo
{
    /// <summary>
    /// Exemplo: grava o contribuinte, lista seus arquivos PAF da referência e gera o arquivo TED
    /// </summary>
    static class Program
    {
        /// <summary>
        /// Argumentos: razão social, inscrição estadual, CNPJ, referência (MMAAAA) e os códigos dos
        /// equipamentos
        /// </summary>
        [STAThread]
        static void Main(string[] args)
        {
            // Equipment codes are optional, so four arguments are enough to run.
            if (args.Length < 4)
            {
                Console.WriteLine("Uso: Exemplo.exe <razão social> <inscrição estadual> <CNPJ> <referência MMAAAA> <equipamento>...");
                return;
            }

            try
            {
                // The filter also matches partial names or inscriptions, so FirstOrDefault keeps
                // only an exact state-inscription match.
                var lContribuinte = ContribuintesBo.RetornaContribuintes(args[1]).FirstOrDefault(x => x.COD_INSCRICAO_ESTADUAL == args[1]);
                // Equipment codes from the arguments are used only when the taxpayer is new; an
                // existing taxpayer keeps its stored equipment.
                if (lContribuinte == null)
                {
                    lContribuinte = new CONTRIBUINTES { NME_RAZAO_SOCIAL = args[0], COD_INSCRICAO_ESTADUAL = args[1], COD_CNPJ = args[2] };
                    foreach (var lCodigo in args.Skip(4))
                        lContribuinte.EQUIPAMENTOS.Add(new EQUIPAMENTOS { COD_FABRICACAO = lCodigo });
                    ContribuintesBo.IncluirContribuinte(lContribuinte);
                }

                Console.WriteLine("Contribuintes cadastrados:");
                foreach (var lCadastrado in ContribuintesBo.RetornaContribuintes())
                    Console.WriteLine("  {0} - {1} - {2}", lCadastrado.ID_CONTRIBUINTE, lCadastrado.COD_INSCRICAO_ESTADUAL, lCadastrado.NME_RAZAO_SOCIAL);

                // Reloading by id returns an object whose EQUIPAMENTOS can still be traversed
                // after the call.
                lContribuinte = ContribuintesBo.RetornaContribuintePorId(lContribuinte.ID_CONTRIBUINTE);
                var lListaArqPaf = ArquivoPafBo.ObterListaArquivosPaf(args[3], lContribuinte);
                foreach (var lArqPaf in lListaArqPaf)
                    Console.WriteLine("{0}: {1}, {2} arquivo(s). {3}", lArqPaf.Codigo, lArqPaf.DescricaoValidacao, lArqPaf.TotalArquivosEncontrados, lArqPaf.Descricao);

                // Validacao 1 marks equipment whose first file carries this taxpayer's
                // inscription; 0 (pending) and 2 (another taxpayer) are left out.
                var lValidos = lListaArqPaf.Where(x => x.Validacao == 1).ToList();
                if (lValidos.Count > 0)
                {
                    // The bar is never shown on a form; it only receives the progress values that
                    // are printed afterwards.
                    var lBarraProgresso = new ProgressBar();
                    // Every listed entry shares one reference, formatted like "03/2015", so the
                    // first valid one supplies it.
                    EmpacacotadorBo.GerarArquivoTedParaTransmissao(lContribuinte, lValidos, lValidos[0].Referencia, lBarraProgresso);
                    Console.WriteLine("Progresso: {0} de {1}", lBarraProgresso.Value, lBarraProgresso.Maximum);
                }
            }
            catch (Exception lErro)
            {
                MessageBox.Show(lErro.Message, "Mensagens");
            }
        }
    }
}
