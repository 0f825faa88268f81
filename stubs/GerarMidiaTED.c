/*
 * Stand-in for SEFAZ's native TED writer (GerarMidiaTED.dll), which can't be had. It writes the
 * TED file PArqSaida for real: a first line with the document's fields that it is given, then the
 * bytes of the file that PListaArqEntradas names (the text before its first comma). The caller's
 * Windows paths are read with '/' for '\'. Returns 0, or 1 when the input can't be read or the
 * output can't be written, and then writes its error text, at most 255 characters, into the
 * caller's buffer PmsgErro. Built by src/TED_PAF_ECF.Dominio.csproj into libGerarMidiaTED.so.
 */
#include <errno.h>
#include <stdio.h>
#include <string.h>

static void CaminhoLocal(char *pDestino, size_t pTamanho, const char *pCaminho)
{
    char *lPosicao;

    snprintf(pDestino, pTamanho, "%s", pCaminho);
    for (lPosicao = pDestino; *lPosicao != '\0'; lPosicao++)
        if (*lPosicao == '\\')
            *lPosicao = '/';
}

static int Falha(char *PmsgErro, const char *pCaminho)
{
    snprintf(PmsgErro, 256, "%s: %s", pCaminho, strerror(errno));
    return 1;
}

int GerarMidiaTedEx(const char *PListaArqEntradas, const char *PArqSaida, const char *PArqComprovante,
    const char *PTipoClasse, const char *PTipoDoc, const char *PDescricaoDoc, const char *PChaveSeguranca,
    const char *POpcoes, const char *PVersaoDoc, const char *PReleaseDoc, const char *PComplementoReleaseDoc,
    const char *PUF_Destino, const char *PInfoAdicionais, const char *PSenhaMidia, char *PmsgErro)
{
    char lEntrada[4096], lSaida[4096], lBuffer[4096];
    size_t lLidos;
    FILE *lArqEntrada, *lArqSaida;

    CaminhoLocal(lEntrada, sizeof lEntrada, PListaArqEntradas);
    lEntrada[strcspn(lEntrada, ",")] = '\0';
    CaminhoLocal(lSaida, sizeof lSaida, PArqSaida);

    lArqEntrada = fopen(lEntrada, "rb");
    if (lArqEntrada == NULL)
        return Falha(PmsgErro, lEntrada);
    lArqSaida = fopen(lSaida, "wb");
    if (lArqSaida == NULL)
    {
        Falha(PmsgErro, lSaida);
        fclose(lArqEntrada);
        return 1;
    }

    fprintf(lArqSaida, "%s|%s|%s|%s|%s\n", PTipoClasse, PTipoDoc, PDescricaoDoc, PUF_Destino, PVersaoDoc);
    while ((lLidos = fread(lBuffer, 1, sizeof lBuffer, lArqEntrada)) > 0)
        fwrite(lBuffer, 1, lLidos, lArqSaida);

    fclose(lArqEntrada);
    return fclose(lArqSaida) == 0 ? 0 : Falha(PmsgErro, lSaida);
}
