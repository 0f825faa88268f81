/*
 * Tests for ArquivoPafBo.ObterListaArquivosPaf against a temporary folder of PAF files. The folder
 * is chosen by answering the folder dialog through Dialogos. Each test starts from an empty
 * taxpayer table. Listar and CriarPastaPaf are also used by the packing tests.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using TED_PAF_ECF.Dominio.Modelo;
using TED_PAF_ECF.Dominio.Negocio;
using Xunit;

namespace TED_PAF_ECF.Dominio.Testes
{
    public class ArquivoPafBoTestes
    {
        public const string Inscricao = "082123456";

        /// <summary>
        /// xUnit creates a new instance for every test, so the shared database is cleared before
        /// each one.
        /// </summary>
        public ArquivoPafBoTestes()
        {
            ContribuintesBoTestes.Limpar();
        }

        /// <summary>
        /// Cria uma pasta com arquivos PAF de março de 2015: VALU1 (U1 do contribuinte, 2 arquivos),
        /// OUTRO (U1 de outra inscrição), VALR01 (R01 do contribuinte) e SEMARQ (sem arquivo), e um
        /// de abril de 2015 de VALU1 com a primeira linha curta
        /// </summary>
        public static string CriarPastaPaf()
        {
            // A GUID in the folder name gives every test its own folder, so files from other runs
            // are never listed.
            string lPasta = Path.Combine(Path.GetTempPath(), "paf" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(lPasta);
            // The file name starts with the equipment code and the MMAAAA reference; the
            // inscription follows a U1 line padded to 16 characters.
            File.WriteAllText(Path.Combine(lPasta, "VALU1_032015_1.txt"), "U1".PadRight(16) + Inscricao.PadRight(14) + "\nE2 dados\n");
            File.WriteAllText(Path.Combine(lPasta, "VALU1_032015_2.txt"), "E2 dados\n");
            // Same layout, but with another inscription, so OUTRO is expected to get Validacao 2.
            File.WriteAllText(Path.Combine(lPasta, "OUTRO_032015.txt"), "U1".PadRight(16) + "089999999".PadRight(14) + "\n");
            // In an R01 line the inscription comes after 112 characters, not 16.
            File.WriteAllText(Path.Combine(lPasta, "VALR01_032015.txt"), "R01".PadRight(112) + Inscricao.PadRight(14) + "\n");
            // The April file has only "U1", too short to hold an inscription, which the
            // pending-file test relies on.
            File.WriteAllText(Path.Combine(lPasta, "VALU1_042015.txt"), "U1\n");
            return lPasta;
        }

        /// <summary>
        /// Grava um contribuinte com os equipamentos VALU1, OUTRO, VALR01 e SEMARQ e lista seus
        /// arquivos PAF de março de 2015 na pasta dada, como o programa faz antes de gerar o TED
        /// </summary>
        internal static List<ArquivosPaf> Listar(string pPasta, out CONTRIBUINTES pContribuinte)
        {
            // SEMARQ has no file in the folder and ends up pending with zero files.
            int lId = ContribuintesBoTestes.Incluir("Loja", Inscricao, "VALU1", "OUTRO", "VALR01", "SEMARQ").ID_CONTRIBUINTE;
            pContribuinte = ContribuintesBo.RetornaContribuintePorId(lId);

            // The timer must run before the call, because the folder dialog opens inside it;
            // disposing it stops further answers.
            using (Dialogos.Responder(Dialogos.EscolherPasta(pPasta)))
            {
                return ArquivoPafBo.ObterListaArquivosPaf("032015", pContribuinte);
            }
        }

        [Fact]
        public void ObterListaArquivosPaf_ValidaOsEquipamentosPeloPrimeiroArquivo()
        {
            string lPasta = CriarPastaPaf();

            var lLista = Listar(lPasta, out _).OrderBy(x => x.Codigo).ToList();

            Assert.Equal(new[] { "OUTRO", "SEMARQ", "VALR01", "VALU1" }, lLista.Select(x => x.Codigo));
            // Codes are sorted, so OUTRO gets 2, SEMARQ 0, and VALR01 and VALU1 1; VALU1 counts
            // both of its March files.
            Assert.Equal(new[] { 2, 0, 1, 1 }, lLista.Select(x => x.Validacao));
            Assert.Equal(new[] { 0, 0, 1, 2 }, lLista.Select(x => x.TotalArquivosEncontrados));
            // The MMAAAA reference "032015" is returned as "03/2015".
            Assert.All(lLista, x => Assert.Equal("03/2015", x.Referencia));
            Assert.StartsWith("O equipamento não pertence", lLista[0].Descricao);
            Assert.StartsWith("O equipamento ainda não foi validado", lLista[1].Descricao);
            Assert.Null(lLista[1].Arquivos);
            var lGravado = ContribuintesBo.RetornaContribuintes(Inscricao).Single();
            // The chosen folder is saved on the taxpayer as DSC_ORIGEM, and each equipment's
            // result is saved as FLG_VALIDACAO.
            Assert.Equal(lPasta, lGravado.DSC_ORIGEM);
            Assert.Equal(new[] { 2, 0, 1, 1 }, lGravado.EQUIPAMENTOS.OrderBy(x => x.COD_FABRICACAO).Select(x => x.FLG_VALIDACAO));
        }

        [Fact]
        public void ObterListaArquivosPaf_PrimeiroArquivoVazioOuCurtoDeixaOEquipamentoPendente()
        {
            string lPasta = CriarPastaPaf();
            // An empty April file for VAZIO, next to VALU1's short April file, leaves both pending
            // (0).
            File.WriteAllText(Path.Combine(lPasta, "VAZIO_042015.txt"), "");
            var lContribuinte = ContribuintesBoTestes.Incluir("Loja", Inscricao, "VALU1", "VAZIO");

            using (Dialogos.Responder(Dialogos.EscolherPasta(lPasta)))
            {
                Assert.Equal(new[] { 0, 0 }, ArquivoPafBo.ObterListaArquivosPaf("042015", lContribuinte).Select(x => x.Validacao));
            }
        }

        [Fact]
        public void ObterListaArquivosPaf_CanceladoDevolveListaVazia()
        {
            var lContribuinte = ContribuintesBoTestes.Incluir("Loja", Inscricao, "VALU1");

            // Cancelling the folder dialog yields an empty list rather than an exception.
            using (Dialogos.Responder(Dialogos.Fechar(DialogResult.Cancel)))
            {
                Assert.Empty(ArquivoPafBo.ObterListaArquivosPaf("032015", lContribuinte));
            }
        }
    }
}
