/*
 * Tests for EmpacacotadorBo.GerarArquivoTedParaTransmissao, using the PAF folder and taxpayer
 * prepared by ArquivoPafBoTestes. The save dialog and any later dialog are answered through
 * Dialogos. Results are checked by reading the TED file's zip contents, the progress bar and the
 * stored destination.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using ICSharpCode.SharpZipLib.Zip;
using TED_PAF_ECF.Dominio.Negocio;
using Xunit;

namespace TED_PAF_ECF.Dominio.Testes
{
    public class EmpacacotadorBoTestes
    {
        public EmpacacotadorBoTestes()
        {
            ContribuintesBoTestes.Limpar();
        }

        [Fact]
        public void GerarArquivoTedParaTransmissao_EmpacotaOsArquivosEORecibo()
        {
            // Only entries with Validacao 1 are passed, matching what the example program sends.
            var lLista = ArquivoPafBoTestes.Listar(ArquivoPafBoTestes.CriarPastaPaf(), out var lContribuinte).Where(x => x.Validacao == 1).ToList();
            string lDestino = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "ted" + Guid.NewGuid().ToString("N"))).FullName;
            var lBarra = new ProgressBar();

            // The first answer saves into the new folder; the second answers the next dialog that
            // opens with No.
            using (Dialogos.Responder(Dialogos.SalvarNaPasta(lDestino), Dialogos.Fechar(DialogResult.No)))
            {
                EmpacacotadorBo.GerarArquivoTedParaTransmissao(lContribuinte, lLista, lLista[0].Referencia, lBarra);
            }

            byte[] lTed = File.ReadAllBytes(Path.Combine(lDestino, "PAF082123456032015.TED"));
            // The TED file starts with a text line, and the zip data begins right after the first
            // line feed.
            int lInicioZip = Array.IndexOf(lTed, (byte)'\n') + 1;
            var lEntradas = new List<string>();
            using (var lZip = new ZipInputStream(new MemoryStream(lTed, lInicioZip, lTed.Length - lInicioZip)))
            {
                for (ZipEntry lEntrada; (lEntrada = lZip.GetNextEntry()) != null;)
                    lEntradas.Add(lEntrada.Name);
            }
            // The archive holds the receipt plus the three valid March files; OUTRO's file is not
            // included.
            Assert.Equal(new[] { "RECIBO.TED", "VALR01_032015.txt", "VALU1_032015_1.txt", "VALU1_032015_2.txt" }, lEntradas.OrderBy(x => x));
            // Four entries give a maximum and final value of 4.
            Assert.Equal(4, lBarra.Maximum);
            Assert.Equal(4, lBarra.Value);
            Assert.Equal(lDestino, ContribuintesBo.RetornaContribuintes(ArquivoPafBoTestes.Inscricao).Single().DSC_DESTINO);
            // The temporary receipt and zip must not be left in the working directory.
            Assert.False(File.Exists(Path.Combine(Environment.CurrentDirectory, "RECIBO", "RECIBO.TED")));
            Assert.False(File.Exists(Path.Combine(Environment.CurrentDirectory, "TEMP", "PAF082123456032015.zip")));
        }

        [Fact]
        public void GerarArquivoTedParaTransmissao_CanceladoZeraABarra()
        {
            var lLista = ArquivoPafBoTestes.Listar(ArquivoPafBoTestes.CriarPastaPaf(), out var lContribuinte).Where(x => x.Validacao == 1).ToList();
            var lBarra = new ProgressBar();

            using (Dialogos.Responder(Dialogos.Fechar(DialogResult.Cancel)))
            {
                EmpacacotadorBo.GerarArquivoTedParaTransmissao(lContribuinte, lLista, "03/2015", lBarra);
            }

            // Cancelling the save dialog sets the bar back to 0.
            Assert.Equal(0, lBarra.Value);
        }

        [Fact]
        public void GerarArquivoTedParaTransmissao_FalhaDoGeradorTrazSuaMensagem()
        {
            var lLista = ArquivoPafBoTestes.Listar(ArquivoPafBoTestes.CriarPastaPaf(), out var lContribuinte).Where(x => x.Validacao == 1).ToList();

            // Saving under /proc is expected to fail when the file is written.
            using (Dialogos.Responder(Dialogos.SalvarNaPasta("/proc")))
            {
                var lErro = Assert.Throws<Exception>(() => EmpacacotadorBo.GerarArquivoTedParaTransmissao(lContribuinte, lLista, "03/2015", new ProgressBar()));
                // The error message starts with the full TED path, followed by the underlying
                // message.
                Assert.StartsWith("Não foi possível gerar o arquivo TED /proc/PAF082123456032015.TED: ", lErro.Message);
            }
        }

        [Fact]
        public void GerarArquivoTedParaTransmissao_FalhaComEquipamentoNaoValidado()
        {
            // The unfiltered list still includes the equipment with Validacao 0 and 2.
            var lLista = ArquivoPafBoTestes.Listar(ArquivoPafBoTestes.CriarPastaPaf(), out var lContribuinte);

            // The failure comes before any dialog opens, since no answers are set up.
            var lErro = Assert.Throws<Exception>(() => EmpacacotadorBo.GerarArquivoTedParaTransmissao(lContribuinte, lLista, "03/2015", new ProgressBar()));

            Assert.Equal("Não foi possível gerar o recibo.", lErro.Message);
        }
    }
}
