/*
 * Tests the form's start and close: the home page lists the system notebook under id 1000 and
 * shows the sign-in link, and a size saved by the close button returns after a restart.
 */
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;
using Velnetix.NewWordList;
using Xunit;

namespace NewWordList.Tests
{
    public class StartTests
    {
        [Fact]
        public void StartShowsTheHomePageWithTheSystemNotebook()
        {
            VocaFrm frm = Ui.Start();
            // Gives the start page time to load before the test reads it.
            System.Threading.Thread.Sleep(3000);

            string page = Ui.Page();
            Assert.Contains("id=\"1000\"", page);
            Assert.Contains(FCNoteBookUnit.Default.DisplayName, page);
            Assert.True(Ui.Do(() => frm.Visible && Ui.Field<LinkLabel>(frm, "LogonLbl").Visible));
        }

        [Fact]
        public void TheCloseButtonSavesTheSizeForTheNextStart()
        {
            VocaFrm frm = Ui.Start();
            Ui.Do(delegate()
            {
                frm.Size = new Size(700, 450);
                // Calls the close button's private handler by reflection, with null sender and
                // arguments, as a click would.
                typeof(VocaFrm).GetMethod("ptbClose_Click", BindingFlags.NonPublic | BindingFlags.Instance)
                    .Invoke(frm, new object[] { null, null });
            });

            frm = Ui.Restart();
            Assert.Equal(new Size(700, 450), Ui.Do(() => frm.Size));
        }
    }
}
