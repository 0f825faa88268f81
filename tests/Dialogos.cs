/*
 * Test helper that answers modal WinForms dialogs opened by the code under test. A UI-thread timer
 * polls the open forms, and each newly visible form gets the next response in order. The timer
 * must be started before the call that opens the dialogs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;

namespace TED_PAF_ECF.Dominio.Testes
{
    /// <summary>
    /// Responde, na ordem, aos diálogos que a chamada seguinte abrir
    /// </summary>
    static class Dialogos
    {
        public static Timer Responder(params Action<Form>[] pRespostas)
        {
            var lRespondidos = new HashSet<Form>();
            // A Windows Forms timer ticks on the UI thread, so the modal dialog's own message loop
            // keeps it running while the code under test waits.
            var lTimer = new Timer { Interval = 200 };
            lTimer.Tick += (sender, e) =>
            {
                foreach (var lForm in Application.OpenForms.Cast<Form>().ToList())
                {
                    // The HashSet makes each form get only one answer; after the last response,
                    // remaining forms are ignored.
                    if (lForm.Visible && lRespondidos.Count < pRespostas.Length && lRespondidos.Add(lForm))
                        pRespostas[lRespondidos.Count - 1](lForm);
                }
            };
            lTimer.Start();
            return lTimer;
        }

        public static Action<Form> EscolherPasta(string pPasta)
        {
            return lForm =>
            {
                // The folder dialog is read from the form's non-public "owner" instance field, so
                // the chosen path can be set before closing.
                var lDialogo = (FolderBrowserDialog)lForm.GetType().GetField("owner", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(lForm);
                lDialogo.SelectedPath = pPasta;
                lForm.DialogResult = DialogResult.OK;
            };
        }

        public static Action<Form> SalvarNaPasta(string pPasta)
        {
            return lForm =>
            {
                // The suggested file name is taken from the combo box whose text ends in ".TED",
                // searched through every nested control.
                var lNome = Controles(lForm).OfType<ComboBox>().First(x => x.Text.EndsWith(".TED"));
                // Prefixing the folder keeps the suggested name but saves it in the given folder.
                lNome.Text = System.IO.Path.Combine(pPasta, lNome.Text);
                ((Button)lForm.AcceptButton).PerformClick();
            };
        }

        public static Action<Form> Fechar(DialogResult pResposta)
        {
            return lForm => lForm.DialogResult = pResposta;
        }

        private static IEnumerable<Control> Controles(Control pPai)
        {
            // Returns each control followed by all of its descendants, depth first.
            return pPai.Controls.Cast<Control>().SelectMany(x => new[] { x }.Concat(Controles(x)));
        }
    }
}
