/*
 * Tests for ContribuintesBo insert, search, update and delete against the real database context.
 * Limpar empties the taxpayer table before each test, and Incluir builds and inserts a taxpayer
 * with a fixed CNPJ and the given equipment. Other test classes use both helpers to prepare data.
 */
using System.Collections.Generic;
using System.Linq;
using TED_PAF_ECF.Dominio.Dados;
using TED_PAF_ECF.Dominio.Modelo;
using TED_PAF_ECF.Dominio.Negocio;
using Xunit;

namespace TED_PAF_ECF.Dominio.Testes
{
    public class ContribuintesBoTestes
    {
        public ContribuintesBoTestes()
        {
            Limpar();
        }

        /// <summary>
        /// Apaga os contribuintes e, em cascata, os equipamentos gravados por outros testes
        /// </summary>
        internal static void Limpar()
        {
            using (var lContexto = new BDEntities())
            {
                // Raw SQL deletes all rows at once; per the summary, the database cascades the
                // delete to the equipment rows.
                lContexto.Database.ExecuteSqlCommand("DELETE FROM CONTRIBUINTES");
            }
        }

        /// <summary>
        /// Inclui um contribuinte com os equipamentos dados e devolve o objeto incluído
        /// </summary>
        internal static CONTRIBUINTES Incluir(string pRazaoSocial, string pInscricao, params string[] pEquipamentos)
        {
            // The CNPJ is fixed because only the name and the inscription vary between tests.
            var lContribuinte = new CONTRIBUINTES { NME_RAZAO_SOCIAL = pRazaoSocial, COD_INSCRICAO_ESTADUAL = pInscricao, COD_CNPJ = "12345678000199" };
            foreach (var lCodigo in pEquipamentos)
                lContribuinte.EQUIPAMENTOS.Add(new EQUIPAMENTOS { COD_FABRICACAO = lCodigo });
            // Insertion fills ID_CONTRIBUINTE and the equipment ids on the objects passed in,
            // which the tests then read.
            ContribuintesBo.IncluirContribuinte(lContribuinte);
            return lContribuinte;
        }

        [Fact]
        public void IncluirContribuinte_DaIdsSeguintesAoMaior()
        {
            var lPrimeiro = Incluir("Primeiro", "111", "EQ1", "EQ2");
            var lSegundo = Incluir("Segundo", "222", "EQ3", "EQ4");

            // After Limpar the first taxpayer gets id 0 and the next gets 1, one above the highest
            // existing id.
            Assert.Equal(0, lPrimeiro.ID_CONTRIBUINTE);
            Assert.Equal(1, lSegundo.ID_CONTRIBUINTE);
            var lGravado = ContribuintesBo.RetornaContribuintePorId(1);
            Assert.Equal("Segundo", lGravado.NME_RAZAO_SOCIAL);
            int lIdMaior = lPrimeiro.EQUIPAMENTOS.Max(x => x.ID_EQUIPAMENTO);
            // Equipment ids also continue from the largest existing one: if EQ1 and EQ2 got 5 and
            // 6, EQ3 and EQ4 get 7 and 8.
            Assert.Equal(new[] { lIdMaior + 1, lIdMaior + 2 }, lGravado.EQUIPAMENTOS.OrderBy(x => x.COD_FABRICACAO).Select(x => x.ID_EQUIPAMENTO));
        }

        [Fact]
        public void RetornaContribuintes_OrdenaPelaInscricao()
        {
            Incluir("C", "300");
            Incluir("A", "100");
            Incluir("B", "200");

            // Results come back sorted by inscription whatever the insertion order.
            Assert.Equal(new[] { "100", "200", "300" }, ContribuintesBo.RetornaContribuintes().Select(x => x.COD_INSCRICAO_ESTADUAL));
        }

        [Fact]
        public void RetornaContribuintes_FiltraPeloNomeEmQualquerCaixaOuPelaInscricao()
        {
            Incluir("Padaria Central", "081234567");
            Incluir("Mercado Sul", "089999999");
            Incluir("Farmácia Norte", "551234000");

            // The name filter ignores case, so "pADARIA" finds "Padaria Central".
            Assert.Equal(new[] { "Padaria Central" }, ContribuintesBo.RetornaContribuintes("pADARIA").Select(x => x.NME_RAZAO_SOCIAL));
            // The inscription filter matches a substring anywhere: "1234" finds both "081234567"
            // and "551234000" but not "089999999".
            Assert.Equal(new[] { "081234567", "551234000" }, ContribuintesBo.RetornaContribuintes("1234").Select(x => x.COD_INSCRICAO_ESTADUAL));
        }

        [Fact]
        public void RetornaContribuintePorId_DeixaPercorrerOsEquipamentosDepoisDaChamada()
        {
            var lIncluido = Incluir("Loja", "123", "EQA", "EQB");

            // The lookup has ended before EQUIPAMENTOS is read, so this checks that the collection
            // is still loaded and readable.
            var lContribuinte = ContribuintesBo.RetornaContribuintePorId(lIncluido.ID_CONTRIBUINTE);

            Assert.Equal(new[] { "EQA", "EQB" }, lContribuinte.EQUIPAMENTOS.Select(x => x.COD_FABRICACAO).OrderBy(x => x));
        }

        [Fact]
        public void AtualizarContribuinte_GravaCopiaComNovoIdMesmoDuasVezesSeguidas()
        {
            var lIncluido = Incluir("Loja", "123", "EQA");
            // A second taxpayer makes the highest id differ from the updated one, so the new id is
            // clearly a fresh one.
            Incluir("Outra", "456");
            var lContribuinte = ContribuintesBo.RetornaContribuintePorId(lIncluido.ID_CONTRIBUINTE);

            lContribuinte.DSC_ORIGEM = "/origem";
            // Each update saves a copy under a new id and writes that id back to the object, so
            // the second call works on the copy.
            ContribuintesBo.AtualizarContribuinte(lContribuinte);
            lContribuinte.EQUIPAMENTOS.Single().FLG_VALIDACAO = 1;
            ContribuintesBo.AtualizarContribuinte(lContribuinte);

            // The original id no longer exists after the update.
            Assert.Null(ContribuintesBo.RetornaContribuintePorId(lIncluido.ID_CONTRIBUINTE));
            var lGravado = ContribuintesBo.RetornaContribuintePorId(lContribuinte.ID_CONTRIBUINTE);
            Assert.Equal(new object[] { "Loja", "123", "12345678000199", "/origem" }, new object[] { lGravado.NME_RAZAO_SOCIAL, lGravado.COD_INSCRICAO_ESTADUAL, lGravado.COD_CNPJ, lGravado.DSC_ORIGEM });
            // The validation flag changed between the two updates is kept in the final copy.
            Assert.Equal(1, lGravado.EQUIPAMENTOS.Single(x => x.COD_FABRICACAO == "EQA").FLG_VALIDACAO);
        }

        [Fact]
        public void ExcluirContribuinte_ApagaOsEquipamentos()
        {
            var lIncluido = Incluir("Loja", "123", "EQA", "EQB");

            // Deleting by id removes the taxpayer and its equipment, leaving both tables empty.
            ContribuintesBo.ExcluirContribuinte(lIncluido.ID_CONTRIBUINTE);

            using (var lContexto = new BDEntities())
            {
                Assert.Empty(lContexto.CONTRIBUINTES);
                Assert.Empty(lContexto.EQUIPAMENTOS);
            }
        }
    }
}
