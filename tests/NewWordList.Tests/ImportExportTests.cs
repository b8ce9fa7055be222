/*
 * Tests exporting a notebook to XML or text and importing such files back, through the form's menu
 * actions with queued dialog answers. OpenThreeWords fills notebook Export with three words,
 * giving one of them a note, and ExportThreeWords saves that notebook as XML in a fresh folder.
 * The import tests then load the file into notebook Import, either merging or as a new notebook.
 * They check the counts in the database and the page.
 */
using System.IO;
using Velnetix.NewWordList;
using Xunit;

namespace NewWordList.Tests
{
    public class ImportExportTests
    {
        private static string TempFile(string name)
        {
            // A new GUID-named folder per call keeps each test's files apart, so file names can
            // repeat.
            string dir = Path.Combine(Ui.DataRoot, "files", System.Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            return Path.Combine(dir, name);
        }

        /// <summary>A notebook "Export" with apple, Banana and Kiwi (with a note), exported to XML.</summary>
        private static string ExportThreeWords(VocaFrm frm)
        {
            string xml = TempFile("export.xml");
            // Picks the file in the save dialog and then presses OK on the success message.
            Ui.Answer(Ui.ChooseFile("saveFileDialog", xml), Ui.Ok);
            Assert.Contains("导出成功！", Ui.Run(frm.ExportPhrases));
            return xml;
        }

        private static VocaFrm OpenThreeWords()
        {
            WordTests.Prepare("Export", "Import");
            WordTests.AddWords("Export", "apple", "Banana", "Kiwi");
            FCVocaPhrase kiwi = WordTests.Word("Export", "Kiwi");
            kiwi.Note = "green inside";
            // Saves the edited note through the notebook's list, so the export carries it.
            FCVocaPhraseList.Load(true, true, kiwi.UnitID).EditPharse(kiwi);
            return WordTests.Open("Export");
        }

        [Fact]
        public void ExportWritesXmlOrTextAndRefusesAnEmptyNotebook()
        {
            VocaFrm frm = OpenThreeWords();
            string xml = ExportThreeWords(frm);
            FCVocaPhraseList back = FCVocaPhraseList.LoadFromDisk(xml);
            Assert.Equal(3, back.PhraseList.Count);
            // The definition is the one the words were added with, here "defi of " followed by the
            // word.
            Assert.Equal("defi of Kiwi", back.PhraseList.Find(p => p.Eng == "Kiwi").Defi);

            string txt = TempFile("export.txt");
            // Saving under a .txt name must yield text that holds both the words and the notes.
            Ui.Answer(Ui.ChooseFile("saveFileDialog", txt), Ui.Ok);
            Ui.Run(frm.ExportPhrases);
            string text = File.ReadAllText(txt);
            Assert.Contains("Banana", text);
            Assert.Contains("green inside", text);

            // Notebook Import is empty here, so export only shows a message.
            frm = WordTests.Open("Import");
            Ui.Answer(Ui.Ok);
            Assert.Contains("目前没有单词需要导出！", Ui.Run(frm.ExportPhrases));
        }

        [Fact]
        public void ImportMergesAndOverwritesAfterOnePrompt()
        {
            VocaFrm frm = OpenThreeWords();
            string xml = ExportThreeWords(frm);
            WordTests.AddWords("Import", "BANANA", "cat");
            frm = WordTests.Open("Import");

            // No to the overwrite prompt leaves the notebook as it was.
            Ui.Answer(Ui.ChooseFile("openFileDialog", xml), Ui.Ok, Ui.No);
            Ui.Run(frm.ImportPhrases);
            // The No answer left only BANANA and cat.
            Assert.Equal(2, FCVocaPhraseList.Load(true, true, NotebookTests.Book("Import").GUID).Count());

            // The answers are, in order: the file, OK on the import dialog, Yes to overwrite, then
            // OK on the result.
            Ui.Answer(Ui.ChooseFile("openFileDialog", xml), Ui.Ok, Ui.Yes, Ui.Ok);
            Assert.Contains("导入成功！", Ui.Run(frm.ImportPhrases));
            // Banana matches BANANA regardless of case, so the three imported words plus cat make
            // four, not five.
            Assert.Equal(4, FCVocaPhraseList.Load(true, true, NotebookTests.Book("Import").GUID).Count());
            // Overwriting replaced BANANA's definition with the exported one.
            Assert.Equal("defi of Banana", WordTests.Word("Import", "Banana").Explanation);
            // Kiwi gets an id above 1000000 in the target notebook.
            Assert.True(WordTests.Word("Import", "Kiwi").Key > 1000000);
            Assert.Contains("共有4个单词", Ui.Page());
        }

        [Fact]
        public void ImportAsNewNotebookHoldsEveryEntry()
        {
            VocaFrm frm = OpenThreeWords();
            string xml = ExportThreeWords(frm);

            // Checks the new-notebook option in the import dialog before pressing OK.
            Ui.Answer(Ui.ChooseFile("openFileDialog", xml), f => { ((System.Windows.Forms.RadioButton)Ui.Find(f, "rbNewBook")).Checked = true; Ui.Ok(f); }, Ui.Ok);
            Assert.Contains("导入成功！", Ui.Run(frm.ImportPhrases));

            // The created notebook's display name begins with the import prefix.
            FCNoteBookUnit imported = new NoteBookUnitList().UnitList.Find(b => b.DisplayName.StartsWith("导入"));
            Assert.NotNull(imported);
            Assert.Equal(3, FCVocaPhraseList.Load(true, true, imported.GUID).Count());
        }

        [Fact]
        public void ImportReportsBadFilesAndChangesNothing()
        {
            WordTests.Prepare("Import");
            VocaFrm frm = WordTests.Open("Import");
            string notXml = TempFile("words.xml");
            // Plain text that is not XML, which import rejects with the file-format message.
            File.WriteAllText(notXml, "apple, banana");
            string badEntry = TempFile("bad.xml");
            string good = TempFile("good.xml");
            FCVocaPhraseList list = new FCVocaPhraseList();
            list.PhraseList.Add(new FCVocaPhrase { SrcPhrase = "apple", Explanation = "n. 苹果", SoundMark = "", Note = "", AddTime = "2020-01-01 10:00:00" });
            // A word made only of punctuation parses as XML, but fails the word check as the
            // second entry.
            list.PhraseList.Add(new FCVocaPhrase { SrcPhrase = "?!", Explanation = "none", SoundMark = "", Note = "", AddTime = "2020-01-01 10:00:00" });
            list.SaveXmlToDisk(good);
            // Removes the first definition, together with whichever empty Defi element form
            // remains, so the first entry has no definition.
            File.WriteAllText(badEntry, File.ReadAllText(good).Replace("n. 苹果", "").Replace("<Defi></Defi>", "").Replace("<Defi />", ""));

            Ui.Answer(Ui.ChooseFile("openFileDialog", notXml), Ui.Ok, Ui.Ok);
            Assert.Contains("文件不存在或内容、格式错误，请重新选择！", Ui.Run(frm.ImportPhrases));
            Ui.Answer(Ui.ChooseFile("openFileDialog", badEntry), Ui.Ok, Ui.Ok);
            Assert.Contains("文件内容有误，导入失败！", Ui.Run(frm.ImportPhrases));
            Ui.Answer(Ui.ChooseFile("openFileDialog", good), Ui.Ok, Ui.Ok);
            Assert.Contains("第2个词内容为空或含有非法字符，导入失败！", Ui.Run(frm.ImportPhrases));

            // None of the three failed imports added a word.
            Assert.Equal(0, FCVocaPhraseList.Load(true, true, NotebookTests.Book("Import").GUID).Count());
        }
    }
}
