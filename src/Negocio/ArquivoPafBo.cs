/*
 * Lets the user pick the folder holding a contributor's PAF text files, then builds the list shown
 * before packaging. When the chosen folder differs from the saved one, it is saved as the
 * contributor's origin. For each equipment still flagged 0, the header of a matching file is
 * compared with the contributor's state registration, which sets the flag to 1 or 2; the
 * contributor is then updated once. Finally one ArquivosPaf is built per equipment, and only valid
 * equipment carries its matching files.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using TED_PAF_ECF.Dominio.Modelo;

namespace TED_PAF_ECF.Dominio.Negocio
{ 
    public static class ArquivoPafBo
    {
        /// <summary>
        /// Método para carregar os arquivos da referência no diretório escolhido pelo usuário
        /// </summary>
        public static List<ArquivosPaf> ObterListaArquivosPaf(string pReferencia, CONTRIBUINTES pContribuinte)
        {
            FolderBrowserDialog folderBrowserDialog = new FolderBrowserDialog();
            List<ArquivosPaf> lstRetorno = new List<ArquivosPaf>();

            // Opens the dialog at the last folder saved for this contributor.
            folderBrowserDialog.SelectedPath = pContribuinte.DSC_ORIGEM;
            
            // On cancel nothing is validated or saved, and an empty list is returned.
            if (folderBrowserDialog.ShowDialog() == DialogResult.OK)
            {
                // The null check keeps the first use, with no saved origin, from failing on
                // Equals.
                if (pContribuinte.DSC_ORIGEM == null || !pContribuinte.DSC_ORIGEM.Equals(folderBrowserDialog.SelectedPath))
                {
                    pContribuinte.DSC_ORIGEM = folderBrowserDialog.SelectedPath;

                    // Persists the new origin so the next call starts there.
                    ContribuintesBo.AtualizarContribuinte(pContribuinte);
                }

                DirectoryInfo diretorioSintegra = new DirectoryInfo(folderBrowserDialog.SelectedPath);

                //Verifica se existe algum equipamento que ainda não foi validado
                if (pContribuinte.EQUIPAMENTOS.Where(p => p.FLG_VALIDACAO == 0).Count() > 0)
                {
                    //Lista todos os equipamentos não válidos
                    foreach (var e in pContribuinte.EQUIPAMENTOS.Where(p => p.FLG_VALIDACAO == 0).ToList())
                    {
                        //Salvar arquivos do equipamento
                        FileInfo[] arquivos = diretorioSintegra.GetFiles(e.COD_FABRICACAO + "*" + pReferencia + "*.txt");

                        //Verifica se tem algum arquivo para o equipamento na pasta selecionado
                        if (arquivos.Count() > 0)
                        {
                            // Only the first matching file is read, so with several matches the
                            // order returned by GetFiles decides which one.
                            using (StreamReader sr = new StreamReader(arquivos[0].FullName))
                            {
                                // An empty file, or a first line too short to hold the
                                // registration, leaves the device pending.
                                var strArquivo = sr.ReadLine() ?? "";

                                // Verifica se mostrou o registro U1 ou R01
                                if (strArquivo.Length >= 30 && strArquivo.Substring(0, 2) == "U1")
                                {
                                    // Equipamento valido!
                                    if (strArquivo.Substring(16, 14).Contains(pContribuinte.COD_INSCRICAO_ESTADUAL))
                                    {
                                        // A U1 header carries the registration in the 14
                                        // characters starting at index 16, and a match anywhere in
                                        // that field counts as valid.
                                        e.FLG_VALIDACAO = 1;
                                    }
                                    else //Equipamento não pertence ao contribuinte!
                                    {
                                        e.FLG_VALIDACAO = 2;
                                    }
                                }
                                else if (strArquivo.Length >= 126 && strArquivo.Substring(0, 3) == "R01")
                                {
                                    // An R01 header keeps the same field at index 112, so the line
                                    // must be at least 126 characters long.
                                    if (strArquivo.Substring(112, 14).Contains(pContribuinte.COD_INSCRICAO_ESTADUAL))
                                    {
                                        e.FLG_VALIDACAO = 1;
                                    }
                                    else
                                    {
                                        e.FLG_VALIDACAO = 2;
                                    }
                                }
                            }
                        }
                    }

                    // Passes the contributor, with every updated flag, to the update in a single
                    // call after the loop.
                    ContribuintesBo.AtualizarContribuinte(pContribuinte);
                }

                // Percorre os equipamento do contribuinte para salvar os PAFS para serem transmitidos para o SEFAZ ES
                foreach (var e in pContribuinte.EQUIPAMENTOS.ToList())
                {
                    ArquivosPaf arqPaf = new ArquivosPaf();
                    arqPaf.Codigo = e.COD_FABRICACAO;
                    // Expects a reference of at least six characters and shows it as two plus four
                    // with a slash, so 012345 becomes 01/2345.
                    arqPaf.Referencia = pReferencia.Substring(0,2) + "/" + pReferencia.Substring(2,4);
                    arqPaf.Validacao = e.FLG_VALIDACAO;

                    if (e.FLG_VALIDACAO == 1)
                    {
                        // Repeats the validation search pattern but keeps every match; for code X1
                        // and reference 012345 the pattern is X1*012345*.txt.
                        arqPaf.Arquivos = diretorioSintegra.GetFiles(e.COD_FABRICACAO + "*" + pReferencia + "*.txt");
                        // The packager sums these counts to size its progress bar.
                        arqPaf.TotalArquivosEncontrados = arqPaf.Arquivos.Count();

                        if (arqPaf.TotalArquivosEncontrados == 0)
                        {
                            arqPaf.Descricao = "Não foi encontrado arquivos para esse equipamento.";
                        }
                    }
                    else
                    {
                        if (arqPaf.Validacao == 0)
                        {
                            arqPaf.Descricao = "O equipamento ainda não foi validado. Será validado assim que um arquivo for encontrado.";
                        }
                        else
                        {
                            arqPaf.Descricao = "O equipamento não pertence ao contribuinte. Verifique se o código está correto.";
                        }

                        // Zero keeps pending and invalid equipment out of the progress maximum and
                        // shows zero files on the receipt.
                        arqPaf.TotalArquivosEncontrados = 0;
                    }
                    
                    lstRetorno.Add(arqPaf);
                }
            }

            return lstRetorno;
        }
    }
}
