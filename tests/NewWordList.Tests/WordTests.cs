/*
 * Exercises the word list of a notebook through the main window, on the UI thread that Ui runs.
 * Each test starts a machine of its own with Prepare, seeds words straight into the data with
 * AddWords, and then restarts and opens the book with Open so that the page is rebuilt from the
 * stored words. Dialog answers are queued before Ui.Run, which fails if any answer is left unused.
 * Words are then read back with Word to check what was stored.
 */
using System.Collections.Generic;
using System.Windows.Forms;
using Velnetix.NewWordList;
using Xunit;

namespace NewWordList.Tests
{
    public class WordTests
    {
        /// <summary>
        /// The clock is shared by every test in the class and only moves forward. Add times are
        /// written to the second, so each word is a second newer than the one before and no two
        /// words share a time.
        /// </summary>
        private static System.DateTime _clock = System.DateTime.Now.AddDays(-1);

        /// <summary>Starts on new data that holds the named notebooks.</summary>
        internal static void Prepare(params string[] books)
        {
            // Ui.Start gives each test fresh data, so notebooks and words from earlier tests never
            // show.
            Ui.Start();
            foreach (string name in books)
                NotebookTests.NewBook(name);
        }

        /// <summary>Starts the program again and opens the notebook's word list.</summary>
        internal static VocaFrm Open(string book)
        {
            // Restarting makes the window read the words again, including any that AddWords put
            // straight into the data.
            VocaFrm frm = Ui.Restart();
            Ui.Do(() => frm.GotoBookunit(NotebookTests.Book(book).GUID));
            // Waits for the page heading that names the book, since the list is drawn after
            // GotoBookunit returns.
            Ui.WaitFor(() => Ui.Page().Contains("当前词表：" + book));
            return frm;
        }

        internal static FCVocaPhrase Word(string book, string headword)
        {
            // Matches the headword without regard to case and returns null when no stored word
            // matches.
            return FCVocaPhraseList.Load(true, true, NotebookTests.Book(book).GUID).PhraseList.Find(
                p => string.Equals(p.SrcPhrase, headword, System.StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>Adds the words, each a second after the one before.</summary>
        internal static void AddWords(string book, params string[] headwords)
        {
            string guid = NotebookTests.Book(book).GUID;
            // The list is loaded once and all headwords are added to it. AddPhrase must return
            // true, so a headword that is already there fails the test at this point.
            FCVocaPhraseList list = FCVocaPhraseList.Load(true, true, guid);
            foreach (string hw in headwords)
            {
                _clock = _clock.AddSeconds(1);
                FCVocaPhrase p = new FCVocaPhrase();
                p.Key = SqlCeHelper.GetNextNewWordId(hw);
                p.SrcPhrase = hw;
                p.Explanation = "defi of " + hw;
                p.SoundMark = "";
                p.Note = "";
                p.UnitID = guid;
                p.AddTime = p.LastModifiedTime = _clock.ToString("yyyy-MM-dd HH:mm:ss");
                Assert.True(list.AddPhrase(p, false));
            }
        }

        [Fact]
        public void AddPhraseFillsFromTheDictionaryAndRefusesBadInput()
        {
            Prepare("Fruit");
            VocaFrm frm = Open("Fruit");

            // Answers are used in the order the dialogs open. The empty headword brings a message
            // that Ok closes, and then the add dialog opens again and takes "apple".
            Ui.Answer(Ui.Fill("txtPhrase", ""), Ui.Ok, Ui.Fill("txtPhrase", "apple"));
            Assert.Contains("单词不能为空！", Ui.Run(frm.AddPhrase));
            // The notes limit follows from the two tests: 300 characters overflow by 44 here and
            // 257 overflow by 1 in the edit test, which gives 256.
            Ui.Answer(Ui.Fill("txtPhrase", "Kiwi", "txtExplanation", "猕猴桃", "txtNote", new string('x', 300)), Ui.Ok, Ui.Fill("txtNote", "green"));
            Assert.Contains("附注长度超出44个字符，请修改，以免信息丢失!", Ui.Run(frm.AddPhrase));
            // "APPLE" is refused as a duplicate of "apple", so the duplicate check ignores case.
            // Cancel then closes the add dialog that opens again.
            Ui.Answer(Ui.Fill("txtPhrase", "APPLE"), Ui.Ok, Ui.Cancel);
            Assert.Contains("单词已存在！", Ui.Run(frm.AddPhrase));

            FCVocaPhrase apple = Word("Fruit", "apple");
            // The dictionary word gets key 11 and its meaning, while "Kiwi" gets a key above
            // 1000000.
            Assert.Equal(11, apple.Key);
            Assert.Equal("n. 苹果", apple.Explanation);
            FCVocaPhrase kiwi = Word("Fruit", "Kiwi");
            Assert.True(kiwi.Key > 1000000);
            Assert.Equal("green", kiwi.Note);
            Assert.Contains("共有2个单词", Ui.Page());
            Assert.Contains("猕猴桃", Ui.Page());
        }

        [Fact]
        public void EditPhraseKeepsTheHeadwordAndChecksTheNote()
        {
            Prepare("Edits");
            AddWords("Edits", "apple");
            VocaFrm frm = Open("Edits");

            Ui.Do(() => frm.GetPhraseSingleSelected("11"));
            Ui.Answer(Ui.Fill("txtExplanation", "red <fruit>", "txtNote", new string('y', 257)), Ui.Ok, Ui.Fill("txtNote", "round"));
            Assert.Contains("附注长度超出1个字符，请修改，以免信息丢失!", Ui.Run(frm.EditPhrase));

            FCVocaPhrase apple = Word("Edits", "apple");
            Assert.Equal("round", apple.Note);
            // The explanation must show as escaped text on the page, not as markup.
            Assert.Contains("red &lt;fruit&gt;", Ui.Page());
        }

        [Fact]
        public void DeletePhrasesAsksThenMarksTheWordsDeleted()
        {
            Prepare("Deletes");
            AddWords("Deletes", "apple", "Banana");
            VocaFrm frm = Open("Deletes");

            // Key 12 is "Banana", the second word added.
            Ui.Do(() => frm.GetPhraseSingleSelected("12"));
            Ui.Answer(Ui.No);
            Ui.Run(frm.DeletePhrases);
            Assert.NotNull(Word("Deletes", "Banana"));

            Ui.Do(() => frm.GetPhraseSingleSelected("12"));
            Ui.Answer(Ui.Yes);
            Ui.Run(frm.DeletePhrases);
            // The delete is awaited until the word is gone from the page and the window is enabled
            // again.
            Ui.WaitFor(() => !Ui.Page().Contains("Banana") && frm.Enabled);
            Assert.Null(Word("Deletes", "Banana"));
            Assert.Contains("共有1个单词", Ui.Page());

            // A word deleted before a sync can be added again.
            AddWords("Deletes", "Banana");
            Assert.NotNull(Word("Deletes", "Banana"));
        }

        [Fact]
        public void CopyToAnotherNotebookAsksOnceBeforeOverwriting()
        {
            Prepare("Source", "Target");
            AddWords("Source", "apple", "Banana");
            AddWords("Target", "APPLE");
            VocaFrm frm = Open("Source");
            string target = NotebookTests.Book("Target").GUID;

            Ui.Do(() => frm.GetSuccessiveSlt(",11,12,"));
            Ui.Answer(Ui.Yes, Ui.Ok);
            // The target's menu item is found by the notebook's GUID. The one Yes answers the
            // single overwrite question, which only "APPLE" raises, and Ok closes the success
            // message.
            List<string> messages = Ui.Run(() => Ui.Field<ToolStripMenuItem>(frm, "CopyToToolStripMenuItem").DropDownItems[target].PerformClick());

            Assert.Contains("复制成功！", messages);
            Assert.Equal(2, FCVocaPhraseList.Load(true, true, target).Count());
            Assert.Equal("defi of apple", Word("Target", "APPLE").Explanation);
            Assert.NotNull(Word("Target", "Banana"));
        }

        [Fact]
        public void SortingAndPagingTheList()
        {
            Prepare("Sorted");
            AddWords("Sorted", "cat", "apple", "Banana");
            VocaFrm frm = Open("Sorted");
            // A new start shows the newest first.
            Assert.True(Ui.Page().IndexOf(">Banana<") < Ui.Page().IndexOf(">cat<"));

            // The test expects this sort to give headwords in descending order, cat, Banana,
            // apple.
            Ui.Do(() => frm.SortPhrase(false, false));
            string page = Ui.Page();
            Assert.True(page.IndexOf(">cat<") < page.IndexOf(">Banana<") && page.IndexOf(">Banana<") < page.IndexOf(">apple<"));
            Assert.False(Ui.Do(() => frm.GetSortedColumn()));
            Assert.False(Ui.Do(() => frm.GetSortedDirection()));

            // The test expects this sort to give the order in which the words were added: cat,
            // apple, Banana.
            Ui.Do(() => frm.SortPhrase(true, true));
            page = Ui.Page();
            Assert.True(page.IndexOf(">cat<") < page.IndexOf(">apple<") && page.IndexOf(">apple<") < page.IndexOf(">Banana<"));

            AddWords("Sorted", "a", "able", "about", "after", "again", "air", "all", "also", "animal");
            Ui.Do(() => frm.SortPhrase(true, true));
            Ui.Do(() => frm.NextPageClick());
            Ui.Do(() => frm.NextPageClick());
            page = Ui.Page();
            Assert.Contains(">also<", page);
            Assert.DoesNotContain(">cat<", page);
            Ui.Do(() => frm.PreviousPageClick());
            Assert.Contains(">cat<", Ui.Page());
        }

        [Fact]
        public void TheWordMenuOffersWhatTheSelectionAllows()
        {
            Prepare("Menu", "Other");
            AddWords("Menu", "apple", "Banana");
            VocaFrm frm = Open("Menu");

            int[] counts = Ui.Do(delegate()
            {
                // The menu is closed after each opening so that the next call shows it again and
                // counts its items anew.
                ContextMenuStrip menu = Ui.Field<ContextMenuStrip>(frm, "PhraseContextMenuStrip");
                frm.GetPhraseSelected("11", false);
                frm.ShowRightClickContextMenuStrip(5, 5);
                int single = menu.Items.Count;
                menu.Close();
                frm.GetPhraseSelected("12", true);
                frm.ShowRightClickContextMenuStrip(5, 5);
                int both = menu.Items.Count;
                menu.Close();
                return new[] { single, both };
            });
            Assert.Equal(new[] { 4, 1 }, counts);
        }
    }
}
