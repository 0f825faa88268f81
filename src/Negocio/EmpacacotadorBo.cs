/*
 * Packages the files chosen for a contributor and reference into a TED file. The entry method
 * writes a text receipt under RECIBO, zips every PAF file plus that receipt under TEMP, asks where
 * to save, and passes the zip and receipt to the native GerarMidiaTedEx. A progress bar shared by
 * these steps advances once per PAF file zipped and once after the TED is generated. The save
 * folder is remembered on the contributor, and the user may open the TED program on the result.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using ICSharpCode.SharpZipLib.Core;
using ICSharpCode.SharpZipLib.Zip;
using TED_PAF_ECF.Dominio.Modelo;

namespace TED_PAF_ECF.Dominio.Negocio
{
    public static class EmpacacotadorBo
    {
        /// <summary>
        /// Método para empacotar os arquivos para transmissão
        /// </summary>
        /// <param name="pContribuinte">Dados do contribuinte</param>
        /// <param name="pListaArqPaf">Lista de arquivos PAF</param>
        /// <param name="pReferencia">Referência da transmissão</param>
        /// <param name="pBarraProgresso">Barra de progresso atualizada</param>
        public static void GerarArquivoTedParaTransmissao(CONTRIBUINTES pContribuinte, List<ArquivosPaf> pListaArqPaf, string pReferencia, ProgressBar pBarraProgresso)
        {
            try
            {
                // One step per PAF file plus one for TED generation, so lists with 2 and 3 files
                // give a maximum of 6; the receipt is zipped without a step.
                pBarraProgresso.Maximum = pListaArqPaf.Sum(x => x.TotalArquivosEncontrados) + 1;
                pBarraProgresso.Value = 0;

                // The registration without dots or dashes is followed by the reference without its
                // slash, so 12.345-6 and 01/2345 give 123456012345.
                string nomeTedFinal = pContribuinte.COD_INSCRICAO_ESTADUAL.Replace(".","").Replace("-","") + pReferencia.Replace("/","");
                var arqRecibo = CriarComprovante(pContribuinte, pListaArqPaf, pReferencia);
                var arqZip = EmpacotarArquivosPafParaZip(pListaArqPaf, arqRecibo, pReferencia.Replace("/",""), pContribuinte.COD_INSCRICAO_ESTADUAL.Replace(".", "").Replace("-", ""), pBarraProgresso);

                GerarArquivoTED(arqZip, arqRecibo, nomeTedFinal, pBarraProgresso, pContribuinte);
                // The zip and receipt are deleted whenever GerarArquivoTED returns, even after a
                // cancelled save; if it throws, they stay until the next run clears TEMP and
                // replaces the receipt.
                File.Delete(arqZip);
                File.Delete(arqRecibo);
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Método para criar o arquivo de recibo
        /// </summary>
        /// <param name="pContribuinte">Dados do contribuinte</param>
        /// <param name="pListaArqPaf">Lista de arquivos PAF para transmissão</param>
        /// <param name="pReferencia">Referência utilizada pelo arquivo</param>
        /// <returns>Caminho do arquivo</returns>
        private static string CriarComprovante(CONTRIBUINTES pContribuinte, List<ArquivosPaf> pListaArqPaf, string pReferencia)
        {
            // RECIBO and TEMP are relative to the current directory, not to the executable's
            // location.
            if (!Directory.Exists(Environment.CurrentDirectory + "\\RECIBO\\"))
            {
                Directory.CreateDirectory(Environment.CurrentDirectory + "\\RECIBO\\");
            }

            string destino = Environment.CurrentDirectory + "\\RECIBO\\RECIBO.TED";
            if (File.Exists(destino))
            {
                // The writer below opens in append mode, so the old receipt is removed first;
                // otherwise this run's text would be added after the previous one.
                File.Delete(destino);
            }

            StreamWriter arquivoRecibo = null;
            try
            {
                // If a write throws, the writer is closed and the caller gets only the generic
                // message.
                arquivoRecibo = new StreamWriter(destino, true, Encoding.Default);
                // Text is written with Encoding.Default, so how the accented labels are stored
                // depends on the platform's default encoding.
                arquivoRecibo.WriteLine("RAZÃO SOCIAL: " + pContribuinte.NME_RAZAO_SOCIAL.ToUpper());
                arquivoRecibo.WriteLine(" ");
                arquivoRecibo.WriteLine("INSCRICÃO ESTADUAL: " + pContribuinte.COD_INSCRICAO_ESTADUAL + "  REFERÊNCIA: " + pReferencia);
                arquivoRecibo.WriteLine(" ");
                arquivoRecibo.WriteLine("DATA DA GERAÇÃO: " + DateTime.Now.ToString());
                arquivoRecibo.WriteLine(" ");
                arquivoRecibo.WriteLine("----------------------------------------------------------------------");
                arquivoRecibo.WriteLine(" ");
                arquivoRecibo.WriteLine("EQUIPAMENTOS");
                arquivoRecibo.WriteLine(" ");

                // Equipment is listed by code and each equipment's files by name, so the receipt's
                // order does not depend on the input list.
                foreach (var paf in pListaArqPaf.OrderBy(x=>x.Codigo).ToList())
                {
                    arquivoRecibo.WriteLine("CÓDIGO: " + paf.Codigo + " TOTAL DE ARQUIVOS: " + paf.TotalArquivosEncontrados);
                    arquivoRecibo.WriteLine(" ");

                    foreach (var arq in paf.Arquivos.OrderBy(x=>x.Name).ToList())
                    {
                        // Integer division rounds sizes down to whole kilobytes: 2500 bytes shows
                        // as 2 KB, and files under 1024 bytes show as 0 KB; N0 adds the culture's
                        // group separators.
                        arquivoRecibo.WriteLine("ARQUIVO: " + arq.Name + "    TAMANHO: "+(arq.Length / 1024).ToString("N0") + " KB");
                    }
                    arquivoRecibo.WriteLine(" ");
                    arquivoRecibo.WriteLine("----------------------------------------------------------------------");
                }

                arquivoRecibo.WriteLine("");
                arquivoRecibo.WriteLine("");
                arquivoRecibo.WriteLine("");
                arquivoRecibo.WriteLine("CONFIRMAMOS O RECEBIMENTO DOS ARQUIVOS.");
                arquivoRecibo.WriteLine("SECRETÁRIA DE ESTADO DA FAZENDA DO ESPÍRITO SANTO");
                arquivoRecibo.WriteLine("GERÊNCIA DE TECNOLOGIA DA INFORMAÇÃO");
                // Closing flushes the text so the finished file can be zipped and handed on as the
                // receipt.
                arquivoRecibo.Close();

                return destino;
            }
            catch
            {
                arquivoRecibo?.Close();
                throw new Exception("Não foi possível gerar o recibo.");
            }
        }
        
        /// <summary>
        /// Método para empacotar os arquivos para transmissão
        /// </summary>
        /// <param name="pListaArqsPaf">Lista de Arquivos paf</param>
        /// <param name="pArqRecibo">Caminho do recibo</param>
        /// <param name="pReferencia">Referência para o nome do arquivo</param>
        /// <param name="pInscricaoEstadual">Inscrição estadual para o nome do arquivo</param>
        /// <returns>Caminho do arquivo zip</returns>
        private static string EmpacotarArquivosPafParaZip(List<ArquivosPaf> pListaArqsPaf, string pArqRecibo, string pReferencia, string pInscricaoEstadual, ProgressBar pBarraProgresso)
        {
            if (!Directory.Exists(Environment.CurrentDirectory + "\\TEMP\\"))
            {
                Directory.CreateDirectory(Environment.CurrentDirectory + "\\TEMP\\");
            }

            string destino = Environment.CurrentDirectory + "\\TEMP\\";
            // Files left by earlier runs are deleted.
            foreach (string arqTemp in Directory.GetFiles(destino, "*.*"))
            {
                File.Delete(arqTemp);
            }

            // With the example above the archive is PAF123456012345.zip inside TEMP.
            string nomearquivo = "PAF" + pInscricaoEstadual + pReferencia + ".zip";
            string arquivo = destino + nomearquivo;
            
            FileStream fileWriter = File.Create(arquivo);
            ZipOutputStream zipStream = new ZipOutputStream(fileWriter);
            // SharpZipLib levels run from 0 to 9, and 3 favours speed over size.
            zipStream.SetLevel(3);
            zipStream.Password = null;
            
            // COMPACTACAO DOS ARQUIVOS
            foreach (ArquivosPaf paf in pListaArqsPaf)
            {
                CompactarArquivos(paf.Arquivos, zipStream, pBarraProgresso);
            }

            // The receipt goes in last through the overload that leaves the progress bar alone,
            // which matches the maximum set by the caller.
            CompactarArquivos(new FileInfo(pArqRecibo), zipStream);

            // FINALIZADOR
            zipStream.IsStreamOwner = true;
            // Closing writes the zip's central directory and, with IsStreamOwner set, also closes
            // the FileStream, so the archive is complete before the TED step reads it.
            zipStream.Close();

            return arquivo;
        }

        /// <summary>
        /// Adds each file as an entry named by its file name only, without folders, keeping its
        /// last write time and size, and then advances the progress bar by one.
        /// </summary>
        private static void CompactarArquivos(FileInfo[] pArqsOri, ZipOutputStream zipStream, ProgressBar pBarraProgresso)
        {
            foreach (FileInfo arq in pArqsOri)
            {
                var arquivo = arq.Name;

                arquivo = ZipEntry.CleanName(arquivo);
                ZipEntry theEntry = new ZipEntry(arquivo);
                theEntry.DateTime = arq.LastWriteTime;
                theEntry.Size = arq.Length;

                // Time and size are set on the entry before PutNextEntry writes its header.
                zipStream.PutNextEntry(theEntry);

                byte[] buffer = new byte[4096];

                using (FileStream streamReader = File.OpenRead(arq.FullName))
                {
                    // Copies through a 4096-byte buffer, and the using block closes the source
                    // file even if the copy throws.
                    StreamUtils.Copy(streamReader, zipStream, buffer);
                }
                zipStream.CloseEntry();
                pBarraProgresso.Value += 1;
            }
        }

        /// <summary>
        /// Writes one entry the same way for a single file, without touching the progress bar.
        /// </summary>
        private static void CompactarArquivos(FileInfo pArqOri, ZipOutputStream zipStream)
        {
                var arquivo = pArqOri.Name;

                arquivo = ZipEntry.CleanName(arquivo);
                ZipEntry theEntry = new ZipEntry(arquivo);
                theEntry.DateTime = pArqOri.LastWriteTime;
                theEntry.Size = pArqOri.Length;

                zipStream.PutNextEntry(theEntry);

                byte[] buffer = new byte[4096];

                using (FileStream streamReader = File.OpenRead(pArqOri.FullName))
                {
                    StreamUtils.Copy(streamReader, zipStream, buffer);
                }
                zipStream.CloseEntry();
        }

        /// <summary>
        /// Método que gera arquivo TED para transmissão à SEFAZ ES
        /// </summary>
        /// <param name="pArqZip">Caminho do arquivo .zip</param>
        /// <param name="pArqRecibo">Caminho do arquivo de recibo</param>
        /// <param name="pNomeArqTed">Nome do arquivo trasmitido</param>
        /// <param name="pBarraProgresso">Barra de progresso do formulário principal</param>
        /// <param name="pContribuinte">Dados do contribuinte</param>
        private static void GerarArquivoTED(string pArqZip, string pArqRecibo, string pNomeArqTed, ProgressBar pBarraProgresso, CONTRIBUINTES pContribuinte)
        {
            // Suggests PAF plus the TED name with a .TED extension and starts in the contributor's
            // saved destination folder.
            SaveFileDialog fileTedName = new SaveFileDialog();
            fileTedName.DefaultExt = "TED";
            fileTedName.Filter = "Arquivo TED (PAF*.TED)|PAF*.TED";
            fileTedName.FileName = "PAF"+pNomeArqTed+".TED";
            fileTedName.InitialDirectory = pContribuinte.DSC_DESTINO;

            if (fileTedName.ShowDialog() == DialogResult.OK)
            {
                StringBuilder lMsgErro = new StringBuilder(1024);
                // The zip path goes in with the suffix ,zip,0 and the receipt path as the proof
                // file; lMsgErro is a 1024-character buffer that the native call fills with error
                // text.
                int result = GerarMidiaTedBo.GerarMidiaTedEx(pArqZip + ",zip,0", fileTedName.FileName, pArqRecibo, "CL_ESPECIAL", "PAF_ECF", "PAF_ECF", "PAF" + "#es" + "#SEFAZ", "1", "1", "0", "0", "ES", "", "", lMsgErro);
                // A result of 1 means failure, and the thrown message appends the text the native
                // call put in the buffer.
                if (result == 1)
                {
                    throw new Exception("Não foi possível gerar o arquivo TED " + lMsgErro);
                }
                pBarraProgresso.Value += 1;

                // The question comes only after the TED exists, and declining still saves the
                // chosen folder below.
                if (MessageBox.Show("Arquivo gerado com sucesso! Deseja transmitir o arquivo TED agora? ", "Mensagens", MessageBoxButtons.YesNo) == DialogResult.Yes)
                {
                    AbrirProgramaTED(fileTedName.FileName);
                }

                FileInfo localDoArquivo = new FileInfo(fileTedName.FileName);

                /*Gravar o diretório onde o arquivo foi salvo para a próxima vez que abrir o programa*/
                if (pContribuinte.DSC_DESTINO == null || 
                    !pContribuinte.DSC_DESTINO.Equals(localDoArquivo.DirectoryName))
                {
                    // Stores the folder of the saved TED as the new destination and updates the
                    // contributor, so the next save dialog opens there.
                    pContribuinte.DSC_DESTINO = localDoArquivo.DirectoryName;

                    ContribuintesBo.AtualizarContribuinte(pContribuinte);
                }
            }else
            {
                // A cancelled save resets the bar, and the caller still deletes the zip and
                // receipt.
                pBarraProgresso.Value = 0;
            }
        }

        /// <summary>
        /// Método que abre o programa de assinatura TED
        /// </summary>
        private static void AbrirProgramaTED(string pFileDestino)
        {
            // Starts the TED program from its fixed path with the saved TED as its only argument,
            // or lets the user locate the executable when it is not there.
            OpenFileDialog lSefanet = new OpenFileDialog();
            string caminhoTed = "C:\\SefaNet\\Ted.exe";

            if (File.Exists(caminhoTed))
            {
                System.Diagnostics.Process.Start(caminhoTed, pFileDestino);
            }
            else
            {
                // Declining, or cancelling the file dialog, leaves the TED file generated but not
                // opened.
                if (MessageBox.Show("Programa TED não encontrado! Deseja localizar o programa TED manualmente?", "Mensagens", MessageBoxButtons.YesNo) == DialogResult.Yes)
                {
                    if (lSefanet.ShowDialog() == DialogResult.OK)
                    {
                        caminhoTed = lSefanet.FileName;

                        System.Diagnostics.Process.Start(caminhoTed, pFileDestino);
                    }
                }
            }
        }
    }
}
