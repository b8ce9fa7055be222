/*
 * Runs the main window of a vocabulary notebook. It is a borderless form whose WebBrowser, wbMain,
 * shows either a grid of notebooks or a table of saved phrases, both written as HTML strings into
 * the page's divMain element. Drawing always starts with a navigation: setting wbMain.Url leads to
 * wbMain_DocumentCompleted, which picks the view from the URL. The page calls back into the public
 * methods for selection, paging, menus and edits; these change NoteBookUnitList or
 * FCVocaPhraseList, mark pending sync through SqlCeHelper and draw again. Two timers poll login
 * and sync state, and sync work runs on a worker thread that returns through Invoke.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Security.Permissions;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Web;
using System.Windows.Forms;
using Velnetix.Ehc.Core;
using Velnetix.Ehc.UI.Controls;
using Velnetix.NewWordList.Properties;
using SkyDriveSyncUtil;
using System.Data;

namespace Velnetix.NewWordList
{
        /// <summary>
        /// VocaFrm主窗口
        /// </summary>
    public partial class VocaFrm : NewWordListBaseForm
    {
        //每页显示的条目数
        private const int _cntEachPage = 10;

        // 最少条目数
        private const int _minCntEachPage = 10;

        //一条的附注最大允许输入的字数
        private const int _maxCharCntInNote = 256;
        //每页最多显示的生词本个数
        private const int NotebookCntEachPage = 10;        
        //生词本每页的行数
        private const int NotebookPageMaxRow = 2;      
        //生词本每页的列数
        private const int NotebookPageColPerRow = 5;

        #region Fields

        //当前单词的索引
        private int _wordIndex;

        //从数据库取出的词条列表
        private FCVocaPhraseList _currentPhraseList;
        //当前的生词本
        private FCNoteBookUnit _currentBookUnit;
        //从数据库取出的生词本List
        private NoteBookUnitList _currentNotebookList;
        //词条List页面的拼接内容
        private StringBuilder _sbContent;
        /// <summary>
        /// Filled from SqlCeBase.GetBookUnit in UpdateVocaList. Only its row count is read, to
        /// choose between the notebook grid and the default notebook's word list.
        /// </summary>
        private DataTable _dbBookUnit;

        //记录当前单，多，连续选中的历史记录
        private List<string> _selectedKeys;
        // 当前词条的页数
        private int _currentPage;
        //标记词条查重
        private string _srcEng;

        /// <summary>
        /// Raised by Sync, even when Sync first has to ask for sign-in, so CheckLoginStatus can
        /// restart the sync once a user appears. It is lowered only in CheckSyncStatus, when the
        /// user's SyncStatus reaches OnLine. While it is set, ImportPhrases and
        /// CopyPhrasesToNotebook refuse to run.
        /// </summary>
        private bool _isSyncing = false;

        //登录用户
        private UserInfo _currUser;

        /// <summary>
        /// Stays true until the first LogonTimer tick has run CheckLoginStatus. Until then
        /// CheckSyncStatus does nothing, and SyncBackground waits one second before reading
        /// _currUser.
        /// </summary>
        private bool _bfirstCheckLoginStatusNotDone = true;

        //排序列：true按时间，false按字母
        private bool _chroOralph;
        //排序方向
        private bool _ascOrDesc;

        #endregion

        private FormStretcher _resizeHelper;
        private Size _defaultWindowSize;

        /// <summary>
        /// Carries sign-in, sign-out and the sync run, and reports the stage and result that
        /// CheckSyncStatus polls.
        /// </summary>
        private NWLSyncProxy _proxy;
        /// <summary>
        /// Single form handed out by GetInstance.
        /// </summary>
        private static VocaFrm _instance = null;
        /// <summary>
        /// wbMain_DocumentCompleted compares the loaded URL with this one: a match draws the
        /// notebook grid, and any other URL draws the word list.
        /// </summary>
        private Uri _homeUri;
        /// <summary>
        /// Page loaded by GotoBookunit and GotoDefaultBookunit. Once it has loaded, ShowWordList
        /// draws _currentBookUnit into it.
        /// </summary>
        private Uri _wordListUri;
        private bool _checkUpdate;

        /// <summary>
        /// GUIDs selected in the notebook grid, in click order. Index 0 is the notebook that
        /// rename, set-default, open and the context menu act on. Every grid render clears the
        /// list.
        /// </summary>
        List<string> selectedNotebookGuids;
        /// <summary>
        /// One-based page of the notebook grid. ShowBookunitByPage clamps it from above to the page
        /// count, and a value of 0 or less draws an empty grid.
        /// </summary>
        int notebookCurrentPage = 0;
        /// <summary>
        /// GUID of the default notebook as this window knows it. The grid draws that notebook with
        /// its own folder image, and each change made here is written to
        /// SettingHelper.DefaultNotebook as well.
        /// </summary>
        string currentDefaultNotebook;

        
        /// <summary>
        /// 获取VocaFrm窗体的唯一实例，如果不存在，则新建
        /// </summary>
        /// <returns>VocaFrm唯一实例</returns>
        public static VocaFrm GetInstance(bool checkUpdate = false, bool toDefaultNotebook = false)
        {
            // The arguments reach the constructor only on the first call. Later calls return the
            // existing form and ignore them.
            if (_instance == null)
            {
                _instance = new VocaFrm(checkUpdate,toDefaultNotebook);
            }

            return _instance;
        }

        private void ResizeHelper_ResizeFinish(object sender, EventArgs e)
        {
            // Lets the page script fit the word list to the form's new size.
            this.wbMain.Document.InvokeScript("AdjustWordListSize");
        }

        private void wbMain_DocumentCompleted(object sender, WebBrowserDocumentCompletedEventArgs e)
        {
            HtmlDocument d = this.wbMain.Document;
            HtmlElement div = d.GetElementById("divMain");

            // Both views are written into divMain, so a page without it cannot show anything; the
            // window reports an error and closes.
            if (div == null)
            {
                this.ShowErrMsg("读取数据时产生错误！");
                this.Close();
                return;
            }

            // The view is chosen here, after the page has finished loading. GotoVocaHome loads
            // _homeUri; GotoBookunit and GotoDefaultBookunit load _wordListUri.
            if (this.wbMain.Url.Equals(this._homeUri))
            {
                this.ShowBookunit();
            }
            else
            {
                this.ShowWordList();
            }

        }

        private void ReloadVocaHome()
        { 
            // Reloads the notebook list in place after a sync, without navigating. SyncBackground
            // then draws again through GotoVocaHome or ShowWordList.
            if(_currentNotebookList!=null)
                _currentNotebookList.ReLoad();        
        }

        /// <summary>
        /// 显示生词本
        /// </summary>
        public void GotoVocaHome()
        {
            // If the list is empty, FCNoteBookUnit.Default is added before the grid is drawn.
            // errMsg from that call is not shown.
            if (_currentNotebookList == null) _currentNotebookList = new NoteBookUnitList();
            
            if (_currentNotebookList.Count() <= 0)
            {                
                string errMsg;
                _currentNotebookList.AddNewBookUnit(FCNoteBookUnit.Default,out errMsg);
            }

            // Repairs the stored default: an empty setting, or a GUID that is no longer in the
            // list, falls back to the built-in notebook. Only these two repair branches assign
            // currentDefaultNotebook here.
            if (SettingHelper.DefaultNotebook == string.Empty)
            {
                SettingHelper.DefaultNotebook = FCNoteBookUnit.Default.GUID;
                currentDefaultNotebook = FCNoteBookUnit.Default.GUID;
            }
            else
            {
                if (_currentNotebookList.GetNoteBook(SettingHelper.DefaultNotebook) == null)
                {
                    SettingHelper.DefaultNotebook = FCNoteBookUnit.Default.GUID;
                    currentDefaultNotebook = FCNoteBookUnit.Default.GUID;
                }
            }

            // Setting the URL only starts navigation. The grid is drawn later, when
            // wbMain_DocumentCompleted calls ShowBookunit.
            wbMain.Url = _homeUri;
        }

        /// <summary>
        /// 显示
        /// Show Phrase List
        /// </summary>
        private void ShowWordList()
        {
            // The current notebook can vanish from the reloaded list, for example after a sync. If
            // it was the default, the default moves back to the built-in notebook, and the home
            // page is requested.
            if (_currentNotebookList.GetNoteBook(_currentBookUnit.GUID) == null)
            { 
                if (currentDefaultNotebook == _currentBookUnit.GUID)
                {
                    currentDefaultNotebook = FCNoteBookUnit.Default.GUID;
                }
                GotoVocaHome();                
            }

            try
            {
                // Load returns the notebook's phrases already ordered by the two sort flags.
                this._currentPhraseList = FCVocaPhraseList.Load(_chroOralph, _ascOrDesc, _currentBookUnit.GUID); 
            }
            catch(Exception e)
            {
                // Any exception from Load is treated as an outdated local database. The user sees
                // a prompt with a download link, and the window closes without drawing.
                string content = "您机器上的数据库版本过低，点击确定到官方网站<a href='http://www.microsoft.com/zh-cn/download/details.aspx?id=5783' target='_blank'>下载</a>更新！";

                PmtFrm pmtfrm = new PmtFrm(content, true);
                pmtfrm.Width = 400;

                this.PlaceChildFrmCenter(pmtfrm);
                pmtfrm.ShowDialog(this);

                this.Close();
                return;
            }

            // A null result is replaced by an empty list, so SetDivWordList still draws the
            // header, ten blank rows and the footer.
            if (_currentPhraseList == null)
            {
                _currentPhraseList = new FCVocaPhraseList();
            }
            
            // The overload without a page number draws every phrase of the notebook, not a single
            // page.
            this.SetDivWordList();
        }


        /// <summary>
        /// Builds one phrase row as its own table. Placeholders {0} to {4} are the visible cells:
        /// position, headword, phonetic, explanation and add time. {5} is the table id and carries
        /// the phrase key. {6} to {9} fill the hover titles, and {9} also fills the note cell. All
        /// text goes through EncodeForDisplay. Both callers pass SrcPhrase, SoundMark and
        /// Explanation twice, so each cell and its tooltip hold the same text. The inline handlers
        /// wire the row's click, double-click and hover behaviour in the page.
        /// </summary>
        private string GetWordDisplayHtml(int key,int index, string trunPhrase, string phonetic, string disstr, string addTime, string explanation, string phrase, string soundMark,string note="")
        {
            return string.Format(@"
<table  id=""{5}"" 
onclick=""ItemSelect(this);"" 
onmouseover=""MOverBgColor(this);this.style.cursor='default';"" 
onmouseout=""MOutBgColor(this);"" style=""table-layout:fixed;""
onmousedown=""MDown(this);""
ondblclick=""Open(this);""
>
    <tr>
        <td align=""left"" style=""height:25px"" class=""tdCntLt"" lang=""en"" style=""width:7%;"">{0}</td>
        <td align=""left"" title=""{7}"" class=""tdCnt"" style=""width:15%;"">{1}</td>
        <td lang=""en"" align=""left"" class=""tdCnt"" title=""{8}"" style=""width:16%;font-family:'lucida sans unicode',Tahoma;"">{2}</td>
        <td class=""tdCnt"" style=""width:34%;font-family:'Microsoft YaHei UI';"" title=""{6}"">{3}</td>
        <td class=""tdCnt"" style=""width:14%;font-family:'Microsoft YaHei UI';"" title=""{9}"">{9}</td>
        <td align=""center"" class=""tdCntRt"" style=""width:14%;"" title=""{4}"">{4}</td>
    </tr>
</table>",
                index, 
                EncodeForDisplay(trunPhrase),
                EncodeForDisplay(phonetic), 
                EncodeForDisplay(disstr),
                EncodeForDisplay(addTime),
                key,
                EncodeForDisplay(explanation),
                EncodeForDisplay(phrase),
                EncodeForDisplay(soundMark),
                EncodeForDisplay(note));
        }

        #region Ployment Method

        /// <summary>
        /// 获取单一选中词条
        /// </summary>
        /// <param name="obj"></param>
        public void GetPhraseSingleSelected(Object obj)
        {
            // A plain click replaces the whole selection with this one key. A null argument is
            // ignored, and the list is created on first use, as in the other selection methods.
            if (obj == null)
                return;
            if (_selectedKeys == null)
                _selectedKeys = new List<string>();
            string id = obj.ToString();
            _selectedKeys.Clear();
            _selectedKeys.Add(id);
        }

        /// <summary>
        /// 获取Ctrl多选的词条
        /// </summary>
        public void GetPhraseSelected(Object obj, bool isMul)
        {
            
            if (obj == null)
                return;
            if (_selectedKeys == null)
                _selectedKeys = new List<string>();
            string key = obj.ToString();
            // With isMul false, a click on the only selected key clears the selection. A click on
            // an unselected key, or on one of several selected keys, leaves just that key. With
            // isMul true, the key is toggled and the rest is kept.
            if (!isMul)
            {
                bool conKey = _selectedKeys.Contains(key);
                bool multipleCount = _selectedKeys.Count > 1;
                _selectedKeys.Clear();
                // Example: {a} then click a gives {}; {a,b} then click a gives {a}; {a} then click
                // b gives {b}.
                if (!conKey || (conKey && multipleCount))
                    _selectedKeys.Add(key);
            }
            else
            {
                if (_selectedKeys.Contains(key))
                    _selectedKeys.Remove(key);
                else
                    _selectedKeys.Add(key);
            }
        }

        /// <summary>
        /// 获取连续选中的词条并设为选中状态
        /// </summary>
        /// <param name="obj"></param>
        public void GetSuccessiveSlt(string obj)
        {
            // Takes a range selection as one comma-separated string of keys, which replaces the
            // earlier selection. Outer commas are trimmed first, so ",k1,k2," gives k1 and k2. An
            // empty string still adds one empty key, because Split returns one element for it.
            if (_selectedKeys == null)
                _selectedKeys = new List<string>();
            obj = obj.Trim(new char[] { ',' });
            string[] ss = obj.Split(new char[] { ',' });
            //一开始就选中的情况
            _selectedKeys.Clear();
            foreach (string s in ss)
                _selectedKeys.Add(s);
        }

        /// <summary>
        /// 对单词进行序号自增处理
        /// </summary>
        /// <param name="theMatch"></param>
        /// <returns>去掉标签</returns>
        private string IndexIncrementHandler2(Match theMatch)
        {
            // Called for each tag match while imported text is cleaned. Closing tags are removed
            // first, then one greedy pattern removes everything from the first '<' to the last '>'
            // that is left. Example: the match "<b>run</b>" becomes "<b>run" and then "run", so
            // the element is replaced by its trimmed inner text.
            string rs = theMatch.Value;
            //去掉带闭合的标签
            rs = Regex.Replace(rs, @"<\s*/\s*(?<tag>[^\s>]+)[^>]*>", "");
            //去掉不带闭合的标签
            rs = Regex.Replace(rs, @"<.*>", "");
            return rs.Trim();
        }

        /// <summary>
        /// 通过读取文件流的第一，二，三个字节的内容来判断文件的编码格式
        /// </summary>
        /// <param name="stream"></param>
        /// <returns></returns>
        private static Encoding GetFileEncoding(FileStream stream)
        {
            //初始编码为null
            Encoding encoding = null;
            // Only a byte order mark is recognised. FE FF gives big-endian UTF-16, FF FE followed
            // by anything but FF gives little-endian UTF-16, and EF BB BF gives UTF-8. Anything
            // else, including a stream shorter than two bytes, returns null.
            if (stream != null && stream.Length >= 2)
            {
                //取前四个字符来判断
                byte byte1 = 0;
                byte byte2 = 0;
                byte byte3 = 0;
                byte byte4 = 0;
                long origin = stream.Seek(0, SeekOrigin.Begin);

                int nByte = stream.ReadByte();
                byte1 = Convert.ToByte(nByte);
                nByte = stream.ReadByte();
                byte2 = Convert.ToByte(nByte);
                // Bytes past the end of a short stream stay 0, so a two-byte FF FE stream still
                // counts as little-endian UTF-16.
                if (stream.Length >= 3)
                {
                    byte3 = Convert.ToByte(stream.ReadByte());
                }
                if (stream.Length >= 4)
                {
                    byte4 = Convert.ToByte(stream.ReadByte());
                }
                //开始判断编码表
                if (byte1 == 0XFE && byte2 == 0XFF)//UnicodeBe
                {
                    encoding = Encoding.BigEndianUnicode;
                }
                if (byte1 == 0XFF && byte2 == 0XFE && byte3 != 0xFF)//Unicode
                {
                    encoding = Encoding.Unicode;
                }
                if (byte1 == 0XEF && byte2 == 0XBB && byte3 == 0XBF)//UTF8
                {
                    encoding = Encoding.UTF8;
                }

                // origin is the value returned by seeking to the start, which is 0. The stream is
                // therefore left at its beginning, not at the position it had on entry.
                stream.Seek(origin, SeekOrigin.Begin);
            }

            return encoding;
        }

        /// <summary>
        /// 查看下一页
        /// </summary>
        public void NextPageClick()
        {
            // A page change drops the row selection, because the selected rows are no longer
            // drawn. The page is only increased here; SetDivWordList(int) clamps any value past
            // the last page and stores the clamped value in _currentPage.
            if (_selectedKeys != null)
                _selectedKeys.Clear();
            this._currentPage++;
            this.SetDivWordList(_currentPage);
        }

        /// <summary>
        /// 查看上一页
        /// </summary>
        public void PreviousPageClick()
        {
            // The page is decreased with no lower limit. SetDivWordList(int) draws page 0 or below
            // as ten empty rows numbered 1 to 10.
            if (_selectedKeys != null)
                _selectedKeys.Clear();
            this._currentPage--;
           this.SetDivWordList(_currentPage);
        }

        #endregion

        private void SetDivWordList()
        {
            // The selection is cleared because every row it could refer to is drawn anew.
            if (_selectedKeys != null)
                _selectedKeys.Clear();
            int count = _currentPhraseList.Count();
            // Reserves 550 characters per phrase in advance; the builder still grows if the rows
            // are longer.
            _sbContent = new StringBuilder(550 * _currentPhraseList.Count());

            //生成词条列表页头
            _sbContent.Append(@"
<div id=""phraseListHead"">
    <table>
        <tbody>
            <tr><th style=""width: 7%;padding-top:5px;"">序号</th>
                <th id=""thPh"" style=""width: 15%;"">
                    <div style=""float:left;padding-top:5px;"">单词</div>
                    <div style=""margin:0px 0 0px 50px;"">
                        <a id=""aalup"" ><img src=""img/sortUp_H.gif"" with=""9"" height=""5"" style=""border:0""/></a>
                        <a id=""aaldown""><img src=""img/sortDown_H.gif"" with=""9"" height=""5"" style=""border:0""/></a>
                    </div>
                </th>
                <th  style=""width: 16%;padding-top:5px;"">音标</th>
                <th  style=""width: 34%;padding-top:5px;"">释义</th>
                <th  style=""width: 14%;padding-top:5px;"">附注</th>
                <th id=""thTime"" style=""width: 14%;"">
                    <div style=""float:left;padding-top:5px;"">添加时间</div>
                    <div style=""margin:0px 0 0 65px;"">
                        <a id=""achup""><img src=""img/sortUp_H.gif"" with=""9"" height=""5"" style=""border:0""/></a>
                        <a id=""achdown""><img src=""img/sortDown_H.gif"" with=""9"" height=""5""  style=""border:0""/></a>
                    </div>
                </th>
            </tr>
        </tbody>
    </table>
</div>");
            _sbContent.Append("<div id=\"phraseListDiv\">");
            // _wordIndex is fixed at 0 here, so the loop covers every phrase: 23 phrases give rows
            // 1 to 23 and no blank rows.
            this._wordIndex = 0;
            int showedCnt;
            for (showedCnt = 0; showedCnt + _wordIndex < count; showedCnt++)
            {
                FCVocaPhrase phrase = _currentPhraseList.PhraseList[_wordIndex + showedCnt];
                _sbContent.Append(this.GetWordDisplayHtml(
                    phrase.Key,
                    _wordIndex + showedCnt + 1,
                    phrase.SrcPhrase,
                    phrase.SoundMark,
                    phrase.Explanation,
                    phrase.AddTime,
                    phrase.Explanation,
                    phrase.SrcPhrase,
                    phrase.SoundMark,
                    phrase.Note
                    ));
            }

            int pageCount = showedCnt;

            //添加空白条，使不足10个的词条列表能够完整显示
            for (int i = 0; i < _minCntEachPage - pageCount; i++)
            {
                _sbContent.Append(string.Format(@"
<table>
    <tr>
        <td style=""height:25"" align=""left"" class=""tdCntLt"" style=""width:7%;"">{0}</td>
        <td align=""left""  class=""tdCnt"" style=""width:15%;""></td>
        <td align=""left"" class=""tdCnt"" style=""width:16%;""></td>
        <td class=""tdCnt"" style=""width:34%;""></td>
        <td class=""tdCnt"" style=""width:14%;""></td>
        <td align=""center"" class=""tdCntRt"" style=""width:14%;""></td>
    </tr>
</table>",
                    _wordIndex + pageCount + i + 1
                  )
                );
            }
            _sbContent.Append("</div>");

            //生成词条页尾，当前词表名以及共有几个词条
            _sbContent.Append(string.Format(@"
<div id=""phraseListPageTail"">
    <table>
        <tr><td class=""center"">当前词表：{0}&nbsp;&nbsp;&nbsp共有{1}个单词</td></tr>
    </table>
</div>",
                HttpUtility.HtmlEncode(_currentBookUnit.DisplayName),
                count
                ));

            //获取目录列表的html对象节点
            HtmlDocument d = this.wbMain.Document;
            // Replacing divMain's inner HTML throws away the previous view. That is why the page
            // scripts below are run again, to bind list events, restore the sort arrows, record
            // the size and rebuild the scroll bar.
            HtmlElement div = d.GetElementById("divMain");
            //写入单词列表
            div.InnerHtml = this._sbContent.ToString();


            // Passes both sort flags to the page, so its header arrows match the order Load used.
            d.InvokeScript("InitinalSort", new object[] { _chroOralph, _ascOrDesc });//将排序方向传给excellence.js
            //重新初始化event.js
            //并加载列表事件

            wbMain.Document.InvokeScript("initializelLs");
            wbMain.Document.InvokeScript("RecordBodySize");
            wbMain.Document.InvokeScript("InitScrollBar");

            // The Copy-to submenu is rebuilt on every full draw, with one button for each notebook
            // other than the current one. Each button's Name is the notebook GUID that
            // CopyToMenuDropDownItem_Click passes to CopyPhrasesToNotebook.
            CopyToToolStripMenuItem.DropDownItems.Clear();

            foreach (FCNoteBookUnit unit in _currentNotebookList.UnitList)
            {
                if (_currentBookUnit.GUID != unit.GUID)
                {
                   CopyToToolStripMenuItem.DropDownItems.Add(new ToolStripButton(unit.DisplayName, null,new EventHandler(CopyToMenuDropDownItem_Click),unit.GUID));
                }
            }

            // With more than NotebookCntEachPage notebooks, the drop-down stops sizing itself and
            // is fixed at 10 × 26 = 260 pixels high.
            if (_currentNotebookList.Count() > NotebookCntEachPage)
            {
                CopyToToolStripMenuItem.DropDown.AutoSize = false;
                CopyToToolStripMenuItem.DropDown.Height = NotebookCntEachPage * 26;                
            }
        }

        /// <summary>
        /// Draws one page of _cntEachPage rows. The page count is the rounded-up quotient: 23
        /// phrases give (23 + 9) / 10 = 3 pages. A larger page number is cut down to that count and
        /// stored in _currentPage.
        /// </summary>
        private void SetDivWordList(int currPage)
        {
            if(_selectedKeys != null)
            _selectedKeys.Clear();

            int count = _currentPhraseList.Count();           
            //计算总页数
            int Allpage = (count + _cntEachPage - 1)/ _cntEachPage;

            //初始化末尾页
            if (currPage > Allpage ) currPage = Allpage;

            _currentPage = currPage;

            _sbContent = new StringBuilder(550 * _currentPhraseList.Count());

            //生成词条列表页头
            _sbContent.Append(@"
<div id=""phraseListHead"">
    <table>
        <tbody>
            <tr><th style=""width: 7%;padding-top:5px;"">序号</th>
                <th id=""thPh"" style=""width: 15%;"">
                    <div style=""float:left;padding-top:5px;"">单词</div>
                    <div style=""margin:0px 0 0px 50px;"">
                        <a id=""aalup"" ><img src=""img/sortUp_H.gif"" with=""9"" height=""5"" style=""border:0""/></a>
                        <a id=""aaldown""><img src=""img/sortDown_H.gif"" with=""9"" height=""5"" style=""border:0""/></a>
                    </div>
                </th>
                <th  style=""width: 16%;padding-top:5px;"">音标</th>
                <th  style=""width: 34%;padding-top:5px;"">释义</th>
                <th  style=""width: 14%;padding-top:5px;"">附注</th>
                <th id=""thTime"" style=""width: 14%;"">
                    <div style=""float:left;padding-top:5px;"">添加时间</div>
                    <div style=""margin:0px 0 0 65px;"">
                        <a id=""achup""><img src=""img/sortUp_H.gif"" with=""9"" height=""5"" style=""border:0""/></a>
                        <a id=""achdown""><img src=""img/sortDown_H.gif"" with=""9"" height=""5""  style=""border:0""/></a>
                    </div>
                </th>
            </tr>
        </tbody>
    </table>
</div>");
            _sbContent.Append("<div id=\"phraseListDiv\">");
            // Index of the page's first phrase: page 3 of 23 phrases starts at 20 and shows rows
            // 21 to 23. An empty list clamps the page to 0, which gives -10 and takes the else
            // branch.
            _wordIndex = _cntEachPage * (currPage - 1);
            int showedCnt = 0;
            if (_wordIndex >= 0)
            {
                int i = 0;
                for (; i < _cntEachPage && i + _wordIndex < count;i++)
                {
                    FCVocaPhrase phrase = _currentPhraseList.PhraseList[_wordIndex + i];
                    _sbContent.Append(this.GetWordDisplayHtml(
                        phrase.Key,
                        _wordIndex + i + 1,
                        phrase.SrcPhrase,
                        phrase.SoundMark,
                        phrase.Explanation,
                        phrase.AddTime,
                        phrase.Explanation,
                        phrase.SrcPhrase,
                        phrase.SoundMark,
                        phrase.Note
                        ));
                }

                showedCnt = i;
            }
            else
            { 
                _wordIndex = 0; 
            }
            

            //添加空白条，使不足10个的词条列表能够完整显示
            for (int i = 0; i < _cntEachPage-showedCnt; i++)
            {
                _sbContent.Append(string.Format(@"
<table>
    <tr>
        <td style=""height:25"" align=""left"" class=""tdCntLt"" style=""width:7%;"">{0}</td>
        <td align=""left""  class=""tdCnt"" style=""width:15%;""></td>
        <td align=""left"" class=""tdCnt"" style=""width:16%;""></td>
        <td class=""tdCnt"" style=""width:34%;""></td>
        <td class=""tdCnt"" style=""width:14%;""></td>
        <td align=""center"" class=""tdCntRt"" style=""width:14%;""></td>
    </tr>
</table>",
                    _wordIndex + showedCnt+i+1
                ));
            }
            _sbContent.Append("</div>");
            
            //生成词条页尾，当前词表名以及共有几个词条
            _sbContent.Append(string.Format(@"
<div id=""phraseListPageTail"">
    <table>
        <tr><td class=""center"">当前词表：{0}&nbsp;&nbsp;&nbsp共有{1}个单词</td></tr>
    </table>
</div>",
                HttpUtility.HtmlEncode(_currentBookUnit.DisplayName),
                count
                ));

            //获取目录列表的html对象节点
            HtmlDocument d = this.wbMain.Document;
            HtmlElement div = d.GetElementById("divMain");
            //写入单词列表
            div.InnerHtml = this._sbContent.ToString();

            // Only the sort arrows and list events are set up again on this path. The Copy-to
            // submenu from the last full draw is kept.
            d.InvokeScript("InitinalSort", new object[] { _chroOralph, _ascOrDesc });//将排序方向传给excellence.js
            //重新初始化event.js
            //并加载列表事件
            wbMain.Document.InvokeScript("initializelLs");
        }

        /// <summary>
        /// Acts on the first selected notebook only. The choice is saved in SettingHelper and
        /// copied to currentDefaultNotebook, and the grid is drawn again so the default folder
        /// image moves to the new notebook.
        /// </summary>
        public void SetDefaultNotebook()
        {
            if (selectedNotebookGuids == null || selectedNotebookGuids.Count <= 0)
            {
                ShowMessagebox("请点击选择生词本！", category: "提示");

                return;
            }

            string guid = selectedNotebookGuids[0];
            FCNoteBookUnit unit = _currentNotebookList.GetNoteBook(guid);

            if (currentDefaultNotebook != unit.GUID)
            {
                SettingHelper.DefaultNotebook = unit.GUID;
                currentDefaultNotebook = unit.GUID;
            }

            this.ShowBookunit();
        }


        /// <summary>
        /// Opens a fresh edit dialog again and again until a name is added or the dialog closes
        /// with anything but OK. An empty name reopens an empty dialog. A name rejected by
        /// AddNewBookUnit shows errMsg and reopens with the typed name. Every dialog is placed at
        /// the same centred screen point, loc.
        /// </summary>
        public void AddNotebook()
        {
            NotebookEditFrm formAdd = new NotebookEditFrm("");
            Point loc = PointToScreen(new Point(this.Width / 2 - formAdd.Width / 2, this.Height / 2 - formAdd.Height / 2));
            formAdd.Location = loc;

            DialogResult dr = formAdd.ShowDialog(this);
            while (dr == DialogResult.OK)
            {
                string name = formAdd.InputName;
                if (string.IsNullOrEmpty(name))
                {
                    ShowMessagebox("生词本名称不能为空！", "错误");
                    formAdd = new NotebookEditFrm("");
                    formAdd.Location = loc;
                    dr = formAdd.ShowDialog(this);
                }
                else
                {
                    string errMsg;
                    if (_currentNotebookList.AddNewBookUnit(name, out errMsg))
                    {
                        // A successful change marks the word list as having unsynced changes, both
                        // in the database and on the signed-in user. CheckSyncStatus shows this as
                        // the new-data state.
                        SqlCeHelper.HasNewForSync("NewWordList");
                        if (_currUser != null) _currUser.SyncStatus = (int)NWLSyncState.HasNew;
                        // Moves to the next grid page when the new notebook starts one. With 10
                        // per page, reaching 11 notebooks while on page 1 gives 11 % 10 = 1 and 11
                        // / 10 = 1, so the page becomes 2.
                        if ((_currentNotebookList.Count() % NotebookCntEachPage) == 1
                            && (_currentNotebookList.Count() / NotebookCntEachPage) == notebookCurrentPage)
                            notebookCurrentPage++;

                        this.ShowBookunit();
                        return;
                    }
                    else
                    {
                        ShowMessagebox(errMsg, "错误");
                        formAdd = new NotebookEditFrm(name);
                        formAdd.Location = loc;
                        dr = formAdd.ShowDialog(this);
                    }
                }
            }
        }

        /// <summary>
        /// Renames the first selected notebook. The built-in default notebook returns silently
        /// here, and the context menu also disables editing for it. The dialog loop works like the
        /// one in AddNotebook, except that an empty name reopens with the old name.
        /// </summary>
        public void RenameNotebook()
        {
            if (selectedNotebookGuids == null || selectedNotebookGuids.Count <= 0)
            {
                ShowMessagebox("请点击选择需要编辑的生词本！", "提示");

                return;
            }

            string guid = selectedNotebookGuids[0];

            FCNoteBookUnit unit = _currentNotebookList.GetNoteBook(guid);
            // GetNoteBook's result is used without a null check, so the selected GUID has to be
            // present in _currentNotebookList.
            if (unit.GUID == FCNoteBookUnit.Default.GUID)
                return;

            NotebookEditFrm formEdit = new NotebookEditFrm(unit.DisplayName);
            Point loc = PointToScreen(new Point(this.Width / 2 - formEdit.Width / 2, this.Height / 2 - formEdit.Height / 2));
            formEdit.Location = loc;

            DialogResult dr = formEdit.ShowDialog(this);
            while (dr == DialogResult.OK)
            {
                string name = formEdit.InputName;
                if (string.IsNullOrEmpty(name))
                {
                    ShowMessagebox("生词本名称不能为空！", "错误");

                    formEdit = new NotebookEditFrm(unit.DisplayName);
                    formEdit.Location = loc;
                    dr = formEdit.ShowDialog(this);
                }
                else
                {
                    string errMsg;
                    if (_currentNotebookList.RenameBookUnit(guid , name, out errMsg))
                    {
                        SqlCeHelper.HasNewForSync("NewWordList");
                        if (_currUser != null) _currUser.SyncStatus = (int)NWLSyncState.HasNew;
                        this.ShowBookunit();
                        return;
                    }
                    else
                    {
                        ShowMessagebox(errMsg, "错误");

                        formEdit = new NotebookEditFrm(name);
                        formEdit.Location = loc;
                        dr = formEdit.ShowDialog(this);
                    }
                }
            }
        }

        /// <summary>
        /// Deletes every selected notebook after one confirmation. A selection that includes the
        /// built-in default notebook is refused as a whole.
        /// </summary>
        public void DeleteNotebooks()
        {
            if (selectedNotebookGuids == null || selectedNotebookGuids.Count <= 0)
            {
                ShowMessagebox("请点击选择需要删除的生词本！", "提示");

                return;
            }

            if (selectedNotebookGuids.Contains(FCNoteBookUnit.Default.GUID))
            {
                ShowMessagebox("系统生词本不可删除！", "提示");

                return;
            }

            PmtFrm f = new PmtFrm("确定要删除吗？");
            f.SetMsgTitle("提示");
            f.Location = this.PointToScreen(new System.Drawing.Point((this.Width / 2) - (f.Width / 2), (this.Height / 2) - (f.Height / 2)));

            // Answering No clears the selection on both sides: the GUID list here and the
            // highlighted items in the page.
            if (f.ShowDialog(this) == DialogResult.No)
            {
                selectedNotebookGuids.Clear();
                wbMain.Document.InvokeScript("ClearSelected");
            }
            else
            {
                _currentNotebookList.RemoveBookUnit(selectedNotebookGuids);
                
                // If the default notebook was among those removed, the default falls back to the
                // built-in notebook, both in memory and in the saved setting.
                if (selectedNotebookGuids.Contains(currentDefaultNotebook))
                {
                    currentDefaultNotebook = FCNoteBookUnit.Default.GUID;
                    SettingHelper.DefaultNotebook = currentDefaultNotebook;
                }

                SqlCeHelper.HasNewForSync("NewWordList");
                if (_currUser != null) _currUser.SyncStatus = (int)NWLSyncState.HasNew;
                // Draws the remembered page again. If the deletion removed that page,
                // ShowBookunitByPage clamps it to the new page count.
                this.ShowBookunit();
            }
        }

        /// <summary>
        /// Draws the notebook grid at notebookCurrentPage.
        /// </summary>
        private void ShowBookunit()
		{
            ShowBookunitByPage(notebookCurrentPage);    
        }

		/// <summary>
		/// Called by the grid's previous-page link, which is only rendered as a link when an
		/// earlier page exists. The grid selection is cleared before the page changes.
		/// </summary>
		public void NoteBookPreviousPageClick()
		{
            if (selectedNotebookGuids != null)
                selectedNotebookGuids.Clear();
            this.notebookCurrentPage--;
            this.ShowBookunitByPage(notebookCurrentPage);
		}

		/// <summary>
		/// Called by the next-page link, which is only rendered as a link when a later page exists.
		/// </summary>
		public void NoteBookNextPageClick()
		{
            if (selectedNotebookGuids != null)
                selectedNotebookGuids.Clear();
            this.notebookCurrentPage++;
            this.ShowBookunitByPage(notebookCurrentPage);
		}

        /// <summary>
        /// Draws one page of the notebook grid: NotebookPageMaxRow × NotebookPageColPerRow, that is
        /// 2 × 5 notebooks, plus a footer with the total, the page number and the paging links.
        /// </summary>
        private void ShowBookunitByPage(int currPage)
        {
            if (selectedNotebookGuids != null)
                selectedNotebookGuids.Clear();

            int FCNoteBookUnitNum = _currentNotebookList.Count();
            // Rounded-up division: 23 notebooks give (23 + 9) / 10 = 3 pages.
            int Allpage = (FCNoteBookUnitNum + NotebookCntEachPage - 1) / NotebookCntEachPage;//计算总页数

            if (currPage > Allpage) currPage = Allpage;
            
            // Both paging labels stay grey anchors with no link unless the neighbouring page
            // exists. When it exists, the label calls NoteBookPreviousPageClick or
            // NoteBookNextPageClick through window.external.
            string prevPage = "style='color:gray' ";
            string nextPage = "style='color:gray' ";
            if (currPage > 1) prevPage = "href='javascript:window.external.NoteBookPreviousPageClick()'";
            if (currPage < Allpage) nextPage = "href='javascript:window.external.NoteBookNextPageClick()'";

            notebookCurrentPage = currPage;
            string UnitPageHtmlStr = string.Empty;

            int notebookIndex = NotebookCntEachPage * (currPage - 1);
            // Start index and size of the page's slice: page 3 of 23 notebooks starts at 20 and
            // holds min(23 - 20, 10) = 3 notebooks.
            int notebookCntInCurrPage = FCNoteBookUnitNum - notebookIndex > NotebookCntEachPage ? NotebookCntEachPage : FCNoteBookUnitNum - notebookIndex;//当前页所需要显示的书的本数

            // A page of 0 or less gives a negative start index, so no notebooks are drawn and only
            // the footer appears.
            if (notebookIndex >= 0)
            {
                int unitCnt = 0;
                List<FCNoteBookUnit> UnitListInCurrPage = _currentNotebookList.UnitList.GetRange(notebookIndex, notebookCntInCurrPage);

                // The producer numbers notebooks across pages. unitCnt is raised before it is
                // used, so the first notebook on page 3 gets hidden index 21. The label is cut to
                // 12 display units by CutString, and the title keeps the full name. The default
                // notebook gets folder_B_1.png and every other notebook gets folder_B.png.
                HtmlProd<FCNoteBookUnit> f = curr =>
                {
                    unitCnt++;
                    if (curr.GUID == currentDefaultNotebook)
                        return string.Format(@"
<div id=""{2}"" onmouseover='amouseover(this)' onmouseout='amouseout(this)' onclick=""ItemSelect(this);"" ondblclick=""Open(this);"" onmousedown=""MDown(this);"" title='{1}' align=""center"">
    <input type='hidden' name='index' value='{3}'/>
    <img src='img/folder_B_1.png' onload='fixPNG(this);' /><br/>
    <span>{0}</span>
</div>", HttpUtility.HtmlEncode(CutString(curr.DisplayName, 12)), HttpUtility.HtmlEncode(curr.DisplayName), HttpUtility.HtmlEncode(curr.GUID),notebookIndex + unitCnt);
                    else
                        return string.Format(@"
<div id=""{2}"" onmouseover='amouseover(this)' onmouseout='amouseout(this)' onclick=""ItemSelect(this);"" ondblclick=""Open(this);"" onmousedown=""MDown(this);"" title='{1}' align=""center"">
    <input type='hidden' name='index' value='{3}'/>
    <img src='img/folder_B.png' onload='fixPNG(this);'/><br/>
    <span>{0}</span>
</div>", HttpUtility.HtmlEncode(CutString(curr.DisplayName, 12)), HttpUtility.HtmlEncode(curr.DisplayName), HttpUtility.HtmlEncode(curr.GUID), notebookIndex+unitCnt);
                };

                UnitPageHtmlStr = HtmlHelper.FormatTable<FCNoteBookUnit>(
                    NotebookPageMaxRow,//前面提到的，每页的行数
                    NotebookPageColPerRow,//前面提到的，每页显示的列数
                    UnitListInCurrPage,//每页要显示的数据集
                    f
                    );//执行插入数据并生成html代码的函数

                // The table text from FormatTable is passed through string.Format again. Any {0}
                // in it becomes an empty string and any {1} becomes the bookUnitDivTd class
                // attribute.
                UnitPageHtmlStr = string.Format(UnitPageHtmlStr, "", @" class='bookUnitDivTd'");
            }
            else
            { _wordIndex = 0; }

            var NWLPageHtml = @"<div id=""bookUnitDiv"">" +
                    string.Format(@"
<table style=""width:100%;table-layout:fixed;"">{0}</table>", UnitPageHtmlStr) +
                    string.Format(@"
<table width=100%; style=""position:absolute; bottom:10px"">
    <tr>
    <td class=""center"" >共有{0}个生词本，页码：{1}/{2}&nbsp;&nbsp;&nbsp;<a {3} >上一页</a>/<a {4} >下一页</a></td>
    </tr>
</table>", FCNoteBookUnitNum, currPage, Allpage, prevPage, nextPage)
                                  + @"</div>";

            //获取目录列表的html对象节点
            HtmlDocument d = this.wbMain.Document;
            HtmlElement div = d.GetElementById("divMain");
            //写入单词列表
            div.InnerHtml = NWLPageHtml;

            // The new markup has replaced the old view in divMain, so the page's list events are
            // set up again.
            this.wbMain.Document.InvokeScript("initializelLs");
        }

		#region Ployment Method

		/// <summary>
		/// 获取单一选中词条
		/// </summary>
		/// <param name="obj"></param>
		public void GetNotebookSingleSelected(Object obj)
		{
			// Same rule as GetPhraseSingleSelected, applied to the notebook grid: the clicked GUID
			// becomes the only selection.
			if (obj == null)
				return;
			if (this.selectedNotebookGuids == null)
				this.selectedNotebookGuids = new List<string>();
			string id = obj.ToString();
			this.selectedNotebookGuids.Clear();
			this.selectedNotebookGuids.Add(id);
		}

		/// <summary>
		/// 获取Ctrl多选的词条
		/// </summary>
		public void GetNotebookSelected(Object obj, bool isMul)
		{

			// Same toggling rules as GetPhraseSelected, applied to notebook GUIDs. A plain click
			// on the only selected notebook deselects it, and Ctrl-click toggles a single GUID.
			if (obj == null)
				return;
			if (this.selectedNotebookGuids == null)
				this.selectedNotebookGuids = new List<string>();
			string key = obj.ToString();
			if (!isMul)
			{
				bool conKey = this.selectedNotebookGuids.Contains(key);
				bool multipleCount = this.selectedNotebookGuids.Count > 1;
				this.selectedNotebookGuids.Clear();
				if (!conKey || (conKey && multipleCount))
					this.selectedNotebookGuids.Add(key);
			}
			else
			{
				if (this.selectedNotebookGuids.Contains(key))
					this.selectedNotebookGuids.Remove(key);
				else
					this.selectedNotebookGuids.Add(key);
			}
		}

		/// <summary>
		/// 获取连续选中的词条并设为选中状态
		/// </summary>
		/// <param name="obj"></param>
		public void GetNotebookSuccessiveSlt(string obj)
		{
			// Takes the same comma-separated range format as GetSuccessiveSlt. The list is not
			// created here, so a grid click has to have created selectedNotebookGuids first.
			obj = obj.Trim(new char[] { ',' });
			string[] ss = obj.Split(new char[] { ',' });
			//一开始就选中的情况
			this.selectedNotebookGuids.Clear();
			foreach (string s in ss)
				this.selectedNotebookGuids.Add(s);
		}

		#endregion

		public void GotoSelectedBookunit()
		{
			// Opens the word list of the first selected notebook.
			if (this.selectedNotebookGuids == null || this.selectedNotebookGuids.Count <= 0)
			{
				ShowMessagebox("请点击选择需要编辑的生词本！", "提示");

				return;
			}

			string guid = this.selectedNotebookGuids[0];

			this.GotoBookunit(guid);
		}

		public void GotoBookunit(String unitId)
		{
			// Navigation finishes later, through the message loop, so _currentBookUnit is already
			// set when wbMain_DocumentCompleted calls ShowWordList.
			this.wbMain.Url = _wordListUri;
			this._currentBookUnit = _currentNotebookList.GetNoteBook(unitId);
		}

        public void GotoDefaultBookunit()
        {
            // Opens the default notebook, or the built-in one if the remembered GUID is not in the
            // list.
            this.wbMain.Url = _wordListUri;
            FCNoteBookUnit unit =  _currentNotebookList.GetNoteBook(currentDefaultNotebook);
            _currentBookUnit = unit != null? unit : FCNoteBookUnit.Default;
        }

        /// <summary>
        /// 新建词条
        /// </summary>
        public void AddPhrase()
        {
            // Needs the phrase list that ShowWordList loads, so it does nothing until a word list
            // has been shown.
            if (_currentPhraseList == null)
                return;

            ReNameFrm frmAdd = new ReNameFrm();

            Point loc = PointToScreen(new Point(this.Width / 2 - frmAdd.Width / 2, this.Height / 2 - frmAdd.Height / 2));
            frmAdd.Location = loc;

            DialogResult dr = frmAdd.ShowDialog(this);
            while (dr == DialogResult.OK)
            {
                // Every field is HTML-encoded before it is checked or stored. Stored phrases
                // therefore hold entity text, which EncodeForDisplay later decodes before encoding
                // again.
                string head = HttpUtility.HtmlEncode(frmAdd.TxtPhrase);
                string expl = HttpUtility.HtmlEncode(frmAdd.TxtExplanation);
                string phonetic = HttpUtility.HtmlEncode(frmAdd.TxtPhonetic);
                string note = HttpUtility.HtmlEncode(frmAdd.TxtNote);

                if (head == "")
                {
                    ErrFrm fm = new ErrFrm("单词不能为空！");
                    fm.ErrImage = Resources.error;
                    fm.SetMsgTitle("错误");
                    this.PlaceChildFrmCenter(fm);
                    fm.ShowDialog(this);

                    // The fields were HTML-encoded above, so they are decoded again before
                    // refilling the dialog. Otherwise the user would see entities such as "&amp;"
                    // and they would be encoded a second time on the next OK.
                    frmAdd = new ReNameFrm(HttpUtility.HtmlDecode(head), HttpUtility.HtmlDecode(expl), HttpUtility.HtmlDecode(note));
                    frmAdd.Location = loc;
                    dr = frmAdd.ShowDialog(this);
                }
                else if (!string.IsNullOrEmpty(note) && note.Length > _maxCharCntInNote)
                {
                    // The limit applies to the encoded note, so entities count at full length. A
                    // 256-character note with one '&' becomes 260 characters and is reported as 4
                    // too many.
                    ErrFrm fm = new ErrFrm(string.Format("附注长度超出{0}个字符，请修改，以免信息丢失!", note.Length - _maxCharCntInNote));
                    fm.ErrImage = Resources.error;
                    fm.SetMsgTitle("错误");
                    this.PlaceChildFrmCenter(fm);
                    fm.ShowDialog(this);

                    frmAdd = new ReNameFrm(HttpUtility.HtmlDecode(head), HttpUtility.HtmlDecode(expl), HttpUtility.HtmlDecode(note));
                    frmAdd.Location = loc;
                    dr = frmAdd.ShowDialog(this);
                }
                else
                {
                    FCVocaPhrase phrase = new FCVocaPhrase();
                    // The key comes from the dialog's NWLID, and LastModifiedTime starts equal to
                    // AddTime.
                    phrase.Key = frmAdd.NWLID;
                    phrase.SrcPhrase = head;
                    phrase.Explanation = expl;
                    phrase.SoundMark = phonetic;
                    phrase.Note = note;
                    phrase.UnitID = this._currentBookUnit.GUID;
                    phrase.AddTime = HttpUtility.HtmlEncode(DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"));
                    phrase.LastModifiedTime = phrase.AddTime;

                    // A false return is handled as a word that already exists.
                    if (this._currentPhraseList.AddPhrase(phrase, false))
                    {
                        // After an add, the sort flags are set to true and false, the same pair
                        // used after imports and on message 1579. UpdateVocaList then reloads the
                        // list from the database.
                        this._chroOralph = true;
                        this._ascOrDesc = false;
                        UpdateVocaList();
                        SqlCeHelper.HasNewForSync("NewWordList");
                        if (_currUser != null) _currUser.SyncStatus = (int)NWLSyncState.HasNew;
                        NotifyBingDict();
                        return;
                    }
                    else
                    {
                        ErrFrm fm = new ErrFrm("单词已存在！");
                        fm.SetMsgTitle("提示");
                        fm.ErrImage = Resources.alert;
                        this.PlaceChildFrmCenter(fm);
                        fm.ShowDialog(this);
                        // Only the headword goes back into the reopened dialog; the explanation
                        // and note have to be typed again.
                        frmAdd = new ReNameFrm(HttpUtility.HtmlDecode(phrase.SrcPhrase));
                        frmAdd.Location = loc;
                        dr = frmAdd.ShowDialog(this);
                    }
                }
            }
        }


        /// <summary>
        /// 修改词条
        /// </summary>
        public void EditPhrase()
        {
            // Edits the first selected phrase in PhraseEditFrm, with the same note-length rule as
            // AddPhrase.
            if (_selectedKeys == null || _selectedKeys.Count <= 0)
            {
                ErrFrm fm = new ErrFrm("请点击选择需要编辑的词条！");
                fm.ErrImage = Resources.alert;
                fm.SetMsgTitle("提示");
                this.PlaceChildFrmCenter(fm);
                fm.ShowDialog(this);
                return;
            }

            string key = this._selectedKeys[0];
            FCVocaPhrase ph = _currentPhraseList.GetPhrase(key);

            PhraseEditFrm frm = new PhraseEditFrm(ph);

            Point loc = PointToScreen(new Point(this.Width / 2 - frm.Width / 2, this.Height / 2 - frm.Height / 2));
            frm.Location = loc;
            DialogResult dr = frm.ShowDialog(this);
            while (dr == DialogResult.OK)
            {
                FCVocaPhrase p = frm.CurrentPhrase;

                if (!string.IsNullOrEmpty(p.Note) && p.Note.Length > _maxCharCntInNote)
                {
                    ErrFrm fm = new ErrFrm(string.Format("附注长度超出{0}个字符，请修改，以免信息丢失!", p.Note.Length - _maxCharCntInNote));
                    fm.ErrImage = Resources.error;
                    fm.SetMsgTitle("错误");
                    this.PlaceChildFrmCenter(fm);
                    fm.ShowDialog(this);

                    // When the note is too long, the dialog reopens on the edited object p, so the
                    // changes already made are kept.
                    frm = new PhraseEditFrm(p);
                    frm.Location = loc;
                    dr = frm.ShowDialog(this);
                }
                else
                {
                    // After saving, the whole list is drawn again and the page's scroll bar
                    // position is reset.
                    this._currentPhraseList.EditPharse(p);
                    this.SetDivWordList();
                    wbMain.Document.InvokeScript("ResetScrollBarPos");
                    SqlCeHelper.HasNewForSync("NewWordList");
                    if (_currUser != null) _currUser.SyncStatus = (int)NWLSyncState.HasNew;
                    NotifyBingDict();
                    return;
                }
            }
        }

        /// <summary>
        /// 删除词条
        /// </summary>
        public void DeletePhrases()
        {
            // Deletes all selected phrases from the current notebook after one confirmation.
            if (_selectedKeys == null || _selectedKeys.Count <= 0)
            {
                ShowMessagebox("请点击选择需要删除的词条！", "提示");

                return;
            }

            PmtFrm pmtfrom = new PmtFrm("确定要删除吗？");
            pmtfrom.SetMsgTitle("提示");
            PlaceChildFrmCenter(pmtfrom);
            if (pmtfrom.ShowDialog(this) == DialogResult.No)
            {
                this._selectedKeys.Clear();
                wbMain.Document.InvokeScript("ClearSelected");
            }
            else
            {
                // The removal runs on a worker thread while a "deleting" notice is shown and the
                // form is disabled, which keeps the selection fixed while the worker reads
                // _selectedKeys. The UI work afterwards goes back to the UI thread through Invoke,
                // and SetDivWordList then clears the selection.
                AutoMessageFrm workingFrm = new AutoMessageFrm("正在删除");
                workingFrm.Show(this);
                PlaceChildFrmCenter(workingFrm);
                Enabled = false;
                Thread t = new Thread(delegate()
                {
                    this._currentPhraseList.Remove(_selectedKeys,this._currentBookUnit.GUID);
                    this.Invoke(new EmptyDelegate(delegate()
                    {
                        workingFrm.Close();
                        Enabled = true;
                        this.SetDivWordList();
                        wbMain.Document.InvokeScript("ResetScrollBarPos");
                        SqlCeHelper.HasNewForSync("NewWordList");
                        if (_currUser != null) _currUser.SyncStatus = (int)NWLSyncState.HasNew;
                        NotifyBingDict();
                    }));
                });
                t.Start();

            }
        }

        /// <summary>
        /// 查看更多释义
        /// </summary>
        public void SeeMoreForPhrase()
        {
            // Opens the first selected phrase in the external dictionary through GetMore and logs
            // a double-click lookup. SeeMoreForPhraseFromContext does the same but logs a
            // context-menu lookup.
            if (_selectedKeys == null || _selectedKeys.Count <= 0)
            {
                ErrFrm fm = new ErrFrm("请点击选择词条！");
                fm.ErrImage = Resources.alert;
                fm.SetMsgTitle("提示");
                fm.Location = this.PointToScreen(new System.Drawing.Point((this.Width / 2) - (fm.Width / 2), (this.Height / 2) - (fm.Height / 2)));
                fm.ShowDialog(this);
                return;
            }

            string key = this._selectedKeys[0];
            FCVocaPhrase ph = this._currentPhraseList.GetPhrase(key);
            GetMore(ph.SrcPhrase);
            LogDoubleClick(ph.SrcPhrase);
        }

        public void SeeMoreForPhraseFromContext()
        {
            if (_selectedKeys == null || _selectedKeys.Count <= 0)
            {
                ErrFrm fm = new ErrFrm("请点击选择词条！");
                fm.ErrImage = Resources.alert;
                fm.SetMsgTitle("提示");
                fm.Location = this.PointToScreen(new System.Drawing.Point((this.Width / 2) - (fm.Width / 2), (this.Height / 2) - (fm.Height / 2)));
                fm.ShowDialog(this);
                return;
            }

            string key = this._selectedKeys[0];
            FCVocaPhrase ph = this._currentPhraseList.GetPhrase(key);
            GetMore(ph.SrcPhrase);
            LogSeeMoreDefi(ph.SrcPhrase);
        }

        /// <summary>
        /// Bing搜索单词
        /// </summary>
        public void SearchPhraseInBing()
        {
            if (_selectedKeys == null || _selectedKeys.Count <= 0)
            {
                ErrFrm fm = new ErrFrm("请点击选择词条！");
                fm.ErrImage = Resources.alert;
                fm.SetMsgTitle("提示");
                fm.Location = this.PointToScreen(new System.Drawing.Point((this.Width / 2) - (fm.Width / 2), (this.Height / 2) - (fm.Height / 2)));
                fm.ShowDialog(this);
                return;
            }

            string key = this._selectedKeys[0];
            FCVocaPhrase ph = this._currentPhraseList.GetPhrase(key);

            // The search is done by the page script SearchInBing, which receives the stored
            // headword, still HTML-encoded.
            this.wbMain.Document.InvokeScript("SearchInBing", new object[]{ph.SrcPhrase});
            LogSearchInBing(ph.SrcPhrase);
        }


        /// <summary>
        /// 导出词条
        /// </summary>
        public void ExportPhrases()
        {
            // Exports the phrases of the current notebook. An empty notebook only gets a notice.
            if (_currentPhraseList.Count() <= 0)
            {
                ErrFrm fm = new ErrFrm("目前没有单词需要导出！");
                fm.ErrImage = Resources.alert;
                fm.SetMsgTitle("提示");
                this.PlaceChildFrmCenter(fm);
                fm.ShowDialog(this);
                return;
            }
            // The suggested file name is the notebook name, an eight-digit date and ".xml".
            saveFileDialog.FileName = _currentBookUnit.DisplayName + DateTime.Now.ToString("yyyyMMdd") + ".xml";

            if (saveFileDialog.ShowDialog() == DialogResult.OK)
            {
                // The format follows the chosen name: a name ending in lowercase ".txt" uses the
                // text writer, and any other name uses the XML writer, matching the two filters of
                // saveFileDialog.
                if(saveFileDialog.FileName.EndsWith(".txt"))
                    _currentPhraseList.SaveTxtToDisk(saveFileDialog.FileName);
                else
                    _currentPhraseList.SaveXmlToDisk(saveFileDialog.FileName);

                ErrFrm fm = new ErrFrm("导出成功！");
                fm.ErrImage = Resources.success;
                fm.SetMsgTitle("提示");
                this.PlaceChildFrmCenter(fm);
                fm.ShowDialog(this);
            }
            // 导出时，复选框是清空转态。
            if (_selectedKeys != null)
            {
                // The selection is cleared whether or not the export went ahead.
                _selectedKeys.Clear();
                wbMain.Document.InvokeScript("ClearSelected");
            }
        }

        /// <summary>
        /// 导入词条
        /// </summary>
        public void ImportPhrases()
        {
            // Refused while _isSyncing is set.
            if (_isSyncing)
            {
                ShowErrMsg("生词本正在同步中，请在同步完成后导入。");
                return;
            }

            openFileDialog.FileName = "*.xml";
            // With CheckFileExists off, the dialog accepts a missing file, and the null check
            // after LoadFromDisk reports it.
            openFileDialog.CheckFileExists = false;
            if (openFileDialog.ShowDialog() == DialogResult.OK)
            {
                ImportChoiceFrm icFrm = new ImportChoiceFrm(null);
                icFrm.IsMergeToCurBookSelected = true;
                icFrm.Location = new Point(this.Location.X + 200, this.Location.Y + 100);
                DialogResult dr = icFrm.ShowDialog(this);
                // ImportChoiceFrm offers merging into the current notebook or creating a new one.
                // A non-OK result, or neither choice, ends the import before the file is read.
                if (dr != DialogResult.OK)
                {
                    return;
                }
                
                if (!icFrm.IsMergeToCurBookSelected && !icFrm.IsNewBookSelected)
                {
                    return;
                }
                
                FCVocaPhraseList phraselist = FCVocaPhraseList.LoadFromDisk(openFileDialog.FileName);

                if (phraselist == null)
                {
                    ErrFrm emFrm = new ErrFrm("文件不存在或内容、格式错误，请重新选择！");
                    emFrm.MinimumSize = new Size(400, emFrm.Height);
                    emFrm.MaximumSize = new Size(400, emFrm.Height);
                    emFrm.SetMsgTitle("错误");
                    emFrm.Location = new Point(this.Location.X + 120, this.Location.Y + 100);
                    emFrm.ShowDialog(this);
                    return;
                }


                //读取成功，检查下文件里的单词是不是包含已有的单词，给出提示

                Boolean shouldCover = false;
                // shouldShowTips makes the overwrite question appear once per import, at the first
                // duplicate. Yes sets shouldCover for every later duplicate. No ends the whole
                // import before anything is written.
                Boolean shouldShowTips = true;

                List<FCVocaPhrase> phrasesToAdd = new List<FCVocaPhrase>();
                List<FCVocaPhrase> phrasesToUpdate = new List<FCVocaPhrase>();
                bool result = false;
                

                // Merge path: entries are checked, cleaned and split into new and existing ones
                // first, and written only after the loop. A failed check therefore leaves the
                // database unchanged.
                if (icFrm.IsMergeToCurBookSelected)
                {
                    int lineNum = 0;
                    foreach (FCVocaPhrase p in phraselist.PhraseList)
                    {
                        lineNum++;
                        // An entry with no Defi, Eng or Date stops the import at once.
                        if (p.Defi == null || p.Eng == null || p.Date == null)
                        {
                            ErrFrm emFrm = new ErrFrm("文件内容有误，导入失败！");
                            emFrm.ErrImage = Resources.error;
                            emFrm.SetMsgTitle("错误");
                            emFrm.MinimumSize = new Size(250, emFrm.Height);
                            emFrm.MaximumSize = new Size(250, emFrm.Height);
                            emFrm.Location = new Point(this.Location.X + 200, this.Location.Y + 100);
                            emFrm.ShowDialog(this);
                            return;
                        }
                        // This strips the ASCII punctuation listed in rgx from the imported
                        // headword once it is known to be there. "don't" becomes "dont"; hyphens
                        // and spaces are kept.
                        p.Eng = rgx.Replace(p.Eng, "");

                        // Imported entries get the current time as both AddTime and
                        // LastModifiedTime; the file's own date only has to be present.
                        p.AddTime = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
                        p.LastModifiedTime = p.AddTime;
                        // The tag pattern matches a pair of tags with the same name, a
                        // self-closing tag or a stray closing tag. IndexIncrementHandler2 replaces
                        // each match with its inner text, so "<i>go</i> away" becomes "go away".
                        p.SrcPhrase = System.Text.RegularExpressions.Regex.Replace(
                            p.Eng, @"<(?<tag>[^\s>]+)[^>]*>.*?</\k<tag>>|<(?<tag>[^\s>]+)[^>]*/\s*>|<\s*/\s*(?<tag>[^\s>]+)[^>]*>",
                            new MatchEvaluator(this.IndexIncrementHandler2));
                        p.Explanation = System.Text.RegularExpressions.Regex.Replace(
                            p.Defi, @"<(?<tag>[^\s>]+)[^>]*>.*?</\k<tag>>|<(?<tag>[^\s>]+)[^>]*/\s*>|<\s*/\s*(?<tag>[^\s>]+)[^>]*>",
                            new MatchEvaluator(this.IndexIncrementHandler2));

                        p.SoundMark = System.Text.RegularExpressions.Regex.Replace(
                            p.Phonetic, @"<(?<tag>[^\s>]+)[^>]*>.*?</\k<tag>>|<(?<tag>[^\s>]+)[^>]*/\s*>|<\s*/\s*(?<tag>[^\s>]+)[^>]*>",
                            new MatchEvaluator(this.IndexIncrementHandler2));

                        // Merged entries are assigned to the notebook being viewed.
                        p.UnitID = _currentBookUnit.GUID;

                        // An entry stops the import if its headword is empty after cleaning, or if
                        // it had a definition that cleaned down to nothing. The message gives the
                        // entry's one-based position in the file.
                        if (p.SrcPhrase == "" || (!string.IsNullOrEmpty(p.Defi) && p.Explanation == ""))
                        {
                            string strLineNum = "第" + lineNum + "个词内容为空或含有非法字符，导入失败！";
                            ErrFrm emFrm = new ErrFrm(strLineNum);
                            emFrm.ErrImage = Resources.error;
                            emFrm.SetMsgTitle("错误");
                            emFrm.Location = new Point(this.Location.X + 120, this.Location.Y + 100);
                            emFrm.MinimumSize = new Size(400, emFrm.Height);
                            emFrm.MaximumSize = new Size(400, emFrm.Height);
                            emFrm.ShowDialog(this);
                            return;
                        }

                            // Duplicates are found with List.Contains, which uses FCVocaPhrase's
                            // own equality against the phrases loaded for this notebook.
                            if (this._currentPhraseList.PhraseList.Contains(p) )
                            {
                                if (shouldShowTips)
                                {
                                    shouldShowTips = false;
                                    //检查是不是包含已有的章节，给出是否覆盖的提示
                                    PmtFrm pmtFrom = new PmtFrm();
                                    pmtFrom.Location = new Point(this.Location.X + 200, this.Location.Y + 100);
                                    DialogResult drComfirm = pmtFrom.ShowDialog(this);
                                    if (drComfirm == DialogResult.Yes)
                                    {
                                        shouldCover = true;
                                    }
                                    else
                                    {
                                        return;
                                    }
                                }

                                if (shouldCover)
                                {
                                    // To overwrite, the existing row is found by a
                                    // case-insensitive headword match through FindPredicat, which
                                    // reads _srcEng. Its Key is copied so the update replaces that
                                    // row.
                                    this._srcEng = p.SrcPhrase;
                                    FCVocaPhrase phraseInUnit = this._currentPhraseList.PhraseList.Find(FindPredicat);
                                    p.Key = phraseInUnit.Key;
                                    phrasesToUpdate.Add(p);//修改列表
                                }

                            }
                            else
                            {
                                phrasesToAdd.Add(p);
                            }
                    }

                    // New and overwritten entries are written in one call, and the notebook's own
                    // record is updated only if that call succeeds.
                    result = SqlCeHelper.AddAndUpdatePhraseToMergeNWL(phrasesToUpdate, phrasesToAdd);

                    if (result)
                        SqlCeHelper.UpdateNotebookUnit_Item(_currentBookUnit.GUID);
                }
                else
                {
                    // New-notebook path: a generated name is used, and every entry is taken as it
                    // is, without the checks and tag cleaning of the merge path. Each entry gets
                    // the current time and the new notebook's GUID, and phrasesToUpdate stays
                    // empty.
                    string newBookName = SqlCeHelper.GetNextNewImportedName();
                    string errMsg;
                    FCNoteBookUnit newUnit;
                    if (_currentNotebookList.AddNewBookUnit(newBookName, out errMsg,out newUnit))
                    {                        
                        foreach (FCVocaPhrase ph in phraselist.PhraseList)
                        {
                            ph.AddTime = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
                            ph.LastModifiedTime = ph.AddTime;
                            ph.UnitID = newUnit.GUID;
                            phrasesToAdd.Add(ph);
                        }

                        result = SqlCeHelper.AddAndUpdatePhraseInNWL(phrasesToUpdate, phrasesToAdd);

                       if (result)
                            SqlCeHelper.UpdateNotebookUnit_Item(newUnit.GUID);
                    }
                    else
                    {
                        ShowMessagebox(errMsg, "错误");

                        return;
                    }
                }

                // A failed write shows an error and leaves the list in memory and the sync state
                // unchanged.
                if (!result)
                {
                    ErrFrm emFrm = new ErrFrm("导入数据时发生错误，导入失败，请修改数据后重试！");
                    emFrm.ErrImage = Resources.error;
                    emFrm.SetMsgTitle("错误");
                    emFrm.Location = new Point(this.Location.X + 120, this.Location.Y + 100);
                    emFrm.MinimumSize = new Size(400, emFrm.Height);
                    emFrm.MaximumSize = new Size(400, emFrm.Height);
                    emFrm.ShowDialog(this);
                }
                else
                {
                    // Only the merge path touches _currentPhraseList, because a new notebook is
                    // not the one being viewed. New and overwritten entries join it only now that
                    // the database write has succeeded.
                    if (icFrm.IsMergeToCurBookSelected)
                    {
                        _currentPhraseList.AddPhrase(phrasesToAdd);
                        _currentPhraseList.AddPhrase(phrasesToUpdate);
                    }
                    
                    ErrFrm emFrm = new ErrFrm("导入成功！");
                    emFrm.ErrImage = Resources.success;
                    emFrm.SetMsgTitle("提示");
                    emFrm.Location = new Point(this.Location.X + 200, this.Location.Y + 100);
                    emFrm.ShowDialog(this);
                    // Only a merge draws the list again, using the same sort reset as AddPhrase.
                    if (icFrm.IsMergeToCurBookSelected)
                    {
                        _chroOralph = true;
                        _ascOrDesc = false;
                        UpdateVocaList();
                    }
                    // Both paths mark pending sync and notify the dictionary window.
                    SqlCeHelper.HasNewForSync("NewWordList");
                    if (_currUser != null) _currUser.SyncStatus = (int)NWLSyncState.HasNew;
                    NotifyBingDict();
                }
            }//End of ImportChoiceFrm
        }

        /// <summary>
        /// Copies the selected phrases to the notebook whose GUID is bookId. It is refused while a
        /// sync runs or when nothing is selected, and keys that no longer match a phrase are
        /// skipped.
        /// </summary>
        private void CopyPhrasesToNotebook(string bookId)
        {
            if (_isSyncing)
            {
                ShowErrMsg("生词本正在同步中，请在同步完成后复制。");
                return;
            }

            if (_selectedKeys == null || _selectedKeys.Count <= 0)
            {
                ShowMessagebox("请点击选择词条！", "提示");

                return;
            }

            List<FCVocaPhrase> selectedPhrases = new List<FCVocaPhrase>();

            FCVocaPhrase phrase;

            foreach (string key in _selectedKeys)
            {
                phrase = _currentPhraseList.GetPhrase(key);
                if (phrase != null)
                {
                    // Each phrase is rebuilt as a new FCVocaPhrase, and the new objects are the
                    // ones restamped below.
                    selectedPhrases.Add(new FCVocaPhrase(phrase));
                }
            }

            if (selectedPhrases.Count == 0) return;

            bool shouldCover = false;            
            // Stops at the first headword that the target notebook already has and asks once; the
            // answer applies to every copied phrase. The target list is reloaded for each phrase
            // checked.
            foreach (FCVocaPhrase p in selectedPhrases)
            {
                FCVocaPhraseList dstUnit = FCVocaPhraseList.Load(true, true, bookId);
                if (dstUnit.HasPhraseBySrcPhrase(p.SrcPhrase))
                {//检查是不是包含已有的章节，给出是否覆盖的提示
                    PmtFrm pmtFrom = new PmtFrm();
                    pmtFrom.Location = new Point(Location.X + 200, Location.Y + 100);
                    DialogResult drComfirm = pmtFrom.ShowDialog(this);
                    if (drComfirm == DialogResult.Yes)
                    {
                        shouldCover = true;
                        break;
                    }
                    else
                    {
                        shouldCover = false;
                        break;
                    }
                }
            }
                
            int addedCnt;

            foreach (FCVocaPhrase p in selectedPhrases)
            {
                // Copies get the current time as both timestamps and the target notebook's GUID.
                p.LastModifiedTime = System.DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
                p.AddTime = System.DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
                p.UnitID = bookId;
            }

            FCVocaPhraseList unit = FCVocaPhraseList.Load(true, true, bookId);
            // AddPhrase reports through addedCnt how many phrases were added. The extra true
            // argument is passed only when the user chose to overwrite.
            if (shouldCover)
            {
                unit.AddPhrase(selectedPhrases,out addedCnt,true);
            }
            else
            {
                unit.AddPhrase(selectedPhrases,out addedCnt);
            }

            // The success notice appears only if at least one phrase was added; otherwise nothing
            // is shown.
            if (addedCnt > 0)
            {
                ErrFrm fm = new ErrFrm("复制成功！");
                fm.ErrImage = Resources.success;
                fm.SetMsgTitle("提示");
                fm.Location = new Point(Location.X + 200, Location.Y + 100);
                fm.ShowDialog(this);
            }         
        }

        private void PlaceChildFrmCenter(Form childForm)
        {
            // Centres a child form over this window in screen coordinates. A 660 × 400 form and a
            // 200 × 100 child give an offset of (230, 150) from the form's client origin.
            childForm.Location = this.PointToScreen(new System.Drawing.Point((this.Width / 2) - (childForm.Width / 2), (this.Height / 2) - (childForm.Height / 2)));
        }

        /// <summary>
        /// Shortens a name to about length display units. A character whose Encoding.Default bytes
        /// number more than one counts 2, and any other character counts 1. When the total reaches
        /// length, the character is kept if it is the last one; otherwise ".." is added instead and
        /// the loop stops. With length 12, "abcdefghijklmn" becomes "abcdefghijk.." and a 12-letter
        /// name stays whole.
        /// </summary>
        private string CutString(string str, int length)
        {
            StringBuilder sb = new StringBuilder();

            int len = 0;

            for (int i = 0; i < str.Length; i++)
            {
                string tmp = str.Substring(i, 1);
                byte[] bytes = System.Text.Encoding.Default.GetBytes(tmp);

                if (bytes.Length > 1)//如果包含长度大于1表示包含中文
                {
                    len += 2;
                }
                else
                {
                    len++;
                }

                if (len < length)
                {
                    sb.Append(tmp);//包含中文,且小于要截取的范围
                }
                else
                {
                    if (i == str.Length - 1)//如果满足长度,且是最后一个字符就添加显示
                    {
                        sb.Append(tmp);
                        break;
                    }
                    else
                    {//长度刚刚好
                        sb.Append("..");
                        break;
                    }
                }
            }
            return sb.ToString();
        }

        #region WebbrowserCallResolver
        public void OnNewWindow3(ref object ppDisp, ref bool Cancel, uint dwFlags, string bstrUrlContext, string bstrUrl)
        {
            // Passes any new-window request from the page to the system's default browser.
            OpenUrlInDefaultBrowser(ref ppDisp, ref Cancel, dwFlags, bstrUrlContext, bstrUrl);
        }

        // 使用默认浏览器打开url
         
        private void OpenUrlInDefaultBrowser(ref object ppDisp, ref bool Cancel, uint dwFlags, string bstrUrlContext, string bstrUrl)
        {
            // Setting Cancel stops the embedded browser from opening a window of its own; the URL
            // is started as a separate process instead.
            Cancel = true;
            string browserPath = "iexplore.exe";
            string commandStr = "";
            string progID = "";
            Microsoft.Win32.RegistryKey regKey = null;
            // The browser is looked up in three steps: the user's Progid for http, then that
            // ProgID's open command, then, if no command was found, the machine-wide http open
            // command. iexplore.exe is kept when no step yields a file that exists.
            regKey = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(@"Software\Microsoft\Windows\Shell\Associations\UrlAssociations\http\UserChoice\");//打开指定注册表键
            if (regKey != null)
            {
                progID = regKey.GetValue("Progid").ToString();
                regKey.Close();
            }
            if (!string.IsNullOrEmpty(progID))
            {
                regKey = Microsoft.Win32.Registry.ClassesRoot.OpenSubKey(progID + "\\shell\\open\\command\\");
                if (regKey != null)
                {
                    commandStr = regKey.GetValue("").ToString();
                    regKey.Close();
                }
            }

            if (string.IsNullOrEmpty(commandStr))
            {
                regKey = Microsoft.Win32.Registry.ClassesRoot.OpenSubKey("http\\shell\\open\\command\\");
                if (regKey != null)
                {
                    commandStr = regKey.GetValue("").ToString();
                    regKey.Close();
                }
            }
            if (!string.IsNullOrEmpty(commandStr))
            {
                // The executable is the first double-quoted part of the command: for "\"x.exe\"
                // \"%1\"" it is x.exe, and it is used only if that file exists.
                Regex r = new Regex("\"([^\"]+)\"");
                MatchCollection ms = r.Matches(commandStr);
                if (ms.Count > 0 && File.Exists(ms[0].Groups[1].Value))
                {
                    browserPath = ms[0].Groups[1].Value;
                }
            }

            // The URL is wrapped in quotes, with inner quotes escaped as %22, so the browser gets
            // it as one argument. A null or empty URL is passed unchanged.
            string urlArgument = string.IsNullOrEmpty(bstrUrl) ? bstrUrl : "\"" + bstrUrl.Replace("\"", "%22") + "\"";
            Process.Start(browserPath, urlArgument);
        }
        #endregion

        /// <summary>
        /// Starts the dictionary executable with the headword as a "/hw=" argument. Any failure,
        /// including not finding the executable, ends in the same error message.
        /// </summary>
        public void GetMore(string headword)
        {
            Process p=null;
            try
            {
                // Stored headwords are HTML-encoded, so they are decoded before going on the
                // command line.
                headword = HttpUtility.HtmlDecode(headword);
                string assemblyLocation = Assembly.GetExecutingAssembly().Location;
                string assemblyDir = Path.GetDirectoryName(assemblyLocation);

                string mainProgramPath = Path.GetFullPath(assemblyDir);
                int ascendingLevel = 0;
                string relativePath = "";
                // This walks up the directory tree one relative-parent step at a time until the
                // dictionary executable is found. Reaching the root of the program's drive throws,
                // which ends in the error message below.
                while (true)
                {
                    relativePath = "";
                    for (int i = 0; i < ascendingLevel; i++)
                        relativePath += "..\\";
                    mainProgramPath = Path.GetFullPath(assemblyDir+relativePath);
                    if (File.Exists(Path.Combine(mainProgramPath, "BingDict.exe")))
                    {
                        p = Process.Start(Path.Combine(mainProgramPath,"BingDict.exe"), "/hw=" + headword);
                        break;                        
                    }
                    else if (mainProgramPath == Path.GetPathRoot(mainProgramPath))
                    { throw new Exception("Reach root path when searching the main program!"); }
                    else
                        ascendingLevel++;
                }                
            }
            catch (Exception ex)
            {
                ShowErrMsg("无法启动必应词典!");
            }
            finally
            {
                // Disposing the Process object releases only its handle; the started program keeps
                // running.
                if(p!=null)
                    p.Dispose();
            }
        }

        
        /// <summary>
        /// Modal notice with the alert icon, placed 200 and 100 pixels from the form's top-left
        /// corner.
        /// </summary>
        private void ShowMessagebox(string message,string category)
        {
            ErrFrm fm = new ErrFrm(message);
            fm.ErrImage = Resources.alert;
            fm.SetMsgTitle(category);
            fm.Location = new Point(this.Location.X + 200, this.Location.Y + 100);
            fm.ShowDialog(this);
        }

        private void ShowErrMsg(string eMsg)
        {
            ShowErrMsg(eMsg,false);
        }
        
        /// <summary>
        /// Modal message with the error icon, titled either as a tip or as an error, and fixed at
        /// 200 pixels wide.
        /// </summary>
        private void ShowErrMsg(string eMsg,bool isTips)
        {
            ErrFrm fm = new ErrFrm(eMsg);
            fm.ErrImage = Resources.error;
            if (isTips)
            {
                fm.SetMsgTitle("提示");
            }
            else
            {
                fm.SetMsgTitle("错误");
            }
            fm.MinimumSize = new Size(200, fm.Height);
            fm.MaximumSize = new Size(200, fm.Height);
            fm.Location = new Point(this.Location.X + 200, this.Location.Y + 90);
            fm.ShowDialog(this);
        }

        private static string EncodeForDisplay(string text)
        {
            // Decoding before encoding keeps stored entity text from being encoded twice: "&amp;"
            // and "&" both come out as "&amp;", and "<b>" becomes "&lt;b&gt;". A null stays null,
            // and string.Format prints it as an empty string.
            if (text == null)
                return null;
            return HttpUtility.HtmlEncode(HttpUtility.HtmlDecode(text));
        }

        private string TruncateString(string src, int len)
        {
            // Cuts decoded text by weight: characters above 255 and uppercase letters count 2,
            // others 1. When the total reaches len at position i, the text is cut to its first i -
            // 1 characters plus "...". Example: "abcdef" with len 4 reaches 4 at i = 3 and becomes
            // "ab...". Text that never reaches len is returned whole, and the result is
            // HTML-encoded again.
            src = HttpUtility.HtmlDecode(src);

            int truncateAt = src.Length + 1;
            int docLen = 0;

            for (int i = 0; i < src.Length; i++)
            {
                if (src[i] > 255 || Char.IsUpper(src[i]))
                {
                    docLen += 2;
                }
                else
                {
                    docLen += 1;
                }

                if (docLen >= len)
                {
                    truncateAt = i - 1;
                    break;
                }
            }

            string dst;
            if (truncateAt < src.Length)
            {
                dst = src.Substring(0, truncateAt) + "...";
            }
            else
            {
                dst = src;
            }
            dst = HttpUtility.HtmlEncode(dst);
            return dst;
        }

        #region Toolbox eventHandler

        private void ptbMini_MouseHover(object sender, EventArgs e)
        {
            // Hover and leave swap the minimise and close pictures between their highlighted and
            // normal images.
            this.ptbMini.Image = Resources.Mini_H;
        }

        private void ptbMini_MouseLeave(object sender, EventArgs e)
        {
            this.ptbMini.Image = Resources.Mini_N;
        }

        private void ptbClose_MouseHover(object sender, EventArgs e)
        {
            this.ptbClose.Image = Resources.Close_H;
        }

        private void ptbClose_MouseLeave(object sender, EventArgs e)
        {
            this.ptbClose.Image = Resources.Close_N;
        }

        #endregion

        private void UpdateVocaList()
        {
            // Reloads the current notebook from the database and draws it again.
            this._dbBookUnit = SqlCeBase.GetBookUnit();
            if(this._currentBookUnit == null)
            {
                // With no current notebook, any notebook record in the database leads to the grid.
                // Without such a record, the built-in default notebook's word list is opened.
                if(_currentBookUnit == null && _dbBookUnit != null && _dbBookUnit.Rows.Count > 0)
                {
                    ShowBookunit();
                    return;
                }
                else
                {
                    _currentBookUnit = FCNoteBookUnit.Default;
                    this.ShowWordList();
                    return;
                }
            }
                
            else
            {
                this._currentPhraseList = FCVocaPhraseList.Load(this._chroOralph, this._ascOrDesc,_currentBookUnit.GUID);
                // _currentPage is set to the last page, so 23 phrases give (23 + 9) / 10 = 3,
                // while SetDivWordList() itself draws the complete list.
                this._currentPage = (this._currentPhraseList.Count() + _cntEachPage - 1) / _cntEachPage;
                this.SetDivWordList();
                return;
            }
        }

        private bool FindPredicat(FCVocaPhrase ph)
        {
            // Predicate for List.Find. It compares SrcPhrase with _srcEng, ignoring case through
            // ToUpper, so _srcEng has to be set before each Find.
            if (ph.SrcPhrase.ToUpper() == _srcEng.ToUpper())
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        public void SortPhrase(bool chorOralph, bool upOrdown)
        {
            // Applies a sort chosen in the page: the flags are stored, the notebook is reloaded in
            // that order and the whole list is drawn again. GetSortedColumn and GetSortedDirection
            // return the stored flags.
            this._chroOralph = chorOralph;
            this._ascOrDesc = upOrdown;
            this._currentPhraseList = FCVocaPhraseList.Load(this._chroOralph, this._ascOrDesc, this._currentBookUnit.GUID);
            this.SetDivWordList();
        }

        public bool GetSortedColumn()
        {
            return this._chroOralph;
        }

        public bool GetSortedDirection()
        {
            return this._ascOrDesc;
        }

        protected override void DefWndProc(ref Message m)
        {
            switch (m.Msg)
            {


                // Message number 1579, the number NotifyBingDict posts, reloads the word list with
                // the sort reset used after adds and imports. This happens only when the word list
                // page is showing the default notebook. Every message then continues to the base
                // handler.
                case 1579:
                    if (wbMain.Url.Equals(_wordListUri) && (_currentBookUnit.GUID == currentDefaultNotebook))
                    {
                        _chroOralph = true;
                        _ascOrDesc = false;
                        UpdateVocaList();
                    }
                    break;
            }
            base.DefWndProc(ref m);
        }

        protected override CreateParams CreateParams
        {
            get
            {
                // The form has no border (FormBorderStyle.None), so the minimise, maximise and
                // system-menu bits are added to the window style here.
                CreateParams cp = base.CreateParams;
                cp.Style = cp.Style | WS_MINIMIZEBOX; // Turn on the WS_MINIMIZEBOX style flag
                cp.Style = cp.Style | WS_MAXIMIZEBOX ; // Turn on the WS_MAXIMIZEBOX style flag
                cp.Style = cp.Style | WS_SYSMENU; // Turn on the WS_SYSMENU style flag
                return cp;
            }
        }

        protected override void WndProc(ref Message m)
        {

            // A maximise system command is swallowed and the window is set to normal size instead.
            // All other messages go to the base handler.
            if (m.Msg == WM_SYSCOMMAND && m.WParam == (IntPtr)SC_MAXIMIZE)
            {
                this.WindowState = FormWindowState.Normal;
            }
            else
            {
                base.WndProc(ref m);
            }
        }

        public static void NotifyBingDict()
        {
            // Finds a window by its title and posts message 1579 to it without waiting. If no
            // window is found, no message is sent. Any exception is swallowed, so an edit cannot
            // fail because of the notification.
            try
            {
                //BingDict的类标识
                IntPtr hWnd = Win32.FindWindow(null, "E3264B925AB413E8FC5273B9228EC1B");

                //如果在运行，发消息给BingDict
                if (hWnd != IntPtr.Zero)
                    Win32.PostMessage(hWnd, 1579, IntPtr.Zero, IntPtr.Zero);
            }
            catch (Exception Ex)
            {

            }
        }

        #region sync and login
        private void LogonLbl_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            SignIn();
        }

        private UserInfo _last_user = null;
        /// <summary>
        /// Runs once a second from LogonTimer and reads the signed-in user from SqlCeHelper. With
        /// no user, the sign-in link is shown. The setup below runs only on the tick where a user
        /// first appears after none, because _last_user is overwritten on every tick.
        /// </summary>
        private void CheckLoginStatus()
        {
            UserInfo user = SqlCeHelper.GetUserInfo_LoggedIn();

            if (user == null)
            {
                LogonLbl.Visible = true;
                UserNameLbl.Visible = false;
                UserNameLbl.Text = "";
                SignoffLbl.Visible = false;
            }
            else
            {
                if (_last_user == null)
                {
                    _currUser = user;
                    // The sync status and last sync time are read from an ini file under the
                    // application data folder, keyed by the user's CID. Values that fail to parse
                    // leave the user's own values in place.
                    ConfigManager conf = new ConfigManager(Path.Combine(IOUtility.AppDataDir, "NewWordList\\config\\SkyDriveSyncStatus.ini"), false);
                    string syncStatus = string.Empty;
                    conf.GetValue(_currUser.CID, "SyncStatus", ref syncStatus);
                    int syncStatusInt = 0;
                    if (int.TryParse(syncStatus, out syncStatusInt))
                    {
                        _currUser.SyncStatus = syncStatusInt;
                    }

                    string dString = string.Empty;
                    conf.GetValue(_currUser.CID, "SyncDateTime",ref dString);
                    DateTime syncDate = DateTime.MinValue;
                    if (DateTime.TryParse(dString, out syncDate)) _currUser.SyncDateTime = syncDate;

                    LogonLbl.Visible = false;
                    UserNameLbl.Visible = true;

                    if (UserNameLbl.Text == "")
                        UserNameLbl.Text = GetShortName(_currUser.LastName + " " + _currUser.FirstName);

                    // The page shows the user's last sync time. If Sync was called before sign-in,
                    // _isSyncing is still set and the sync starts on the next line.
                    wbMain.Document.InvokeScript("statusFront", new object[] { "default", _currUser.SyncDateTime });

                    //如果此时正在同步，自动触发同步
                    if (_isSyncing) Sync();
                }
            }

            // Storing this tick's user is what limits the setup above to the change from no user
            // to a user.
            _last_user = user;
            _bfirstCheckLoginStatusNotDone = false;
        }

        private string GetShortName(string names)
        {
            // A blank name becomes a generic signed-in label. A name of 18 characters or more is
            // cut to its first 18 plus "...", so a 20-character name becomes 21 characters long.
            if (string.IsNullOrEmpty(names.Trim())) return "已登录";
            if (names.Length >= 18) return names.Substring(0, 18) + "...";
            else return names;
        }

        private void UserNameLb_Clicked(object sender, EventArgs e)
        {
            LogoffMenu.Show(this, new Point(101, 20));
        }

        private void UserNameLbl_MouseHover(object sender, EventArgs e)
        {
            // Hover adds a down-arrow marker after the name, and leave removes it again; a click
            // opens the sign-out menu.
            this.UserNameLbl.Text += "  ▼";
        }

        private void UserNameLbl_MouseLeave(object sender, EventArgs e)
        {
            this.UserNameLbl.Text = this.UserNameLbl.Text.Replace("  ▼", "");
        }

        private void ToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // The sign-out item signs off and brings back the sign-in link.
            SignOff();
            this.LogonLbl.Visible = true;
            this.UserNameLbl.Visible = false;
            this.UserNameLbl.Text = "";
        }

        private void LogonTimer_Tick(object sender, EventArgs e)
        {
            CheckLoginStatus();
        }

        /// <summary>
        /// Returns true once the proxy's sign-in has returned without throwing. _currUser is not
        /// set here; a later CheckLoginStatus tick picks up the signed-in user.
        /// </summary>
        public bool SignIn()
        {
            String mWebbrowserVersion;
            using (WebBrowser browser = new WebBrowser())
                mWebbrowserVersion = browser.Version.ToString();
            // When the WebBrowser control's version starts with "6", a fixed dialog shows a local
            // template page instead of signing in, and false is returned.
            if (mWebbrowserVersion.Substring(0, 1).Equals("6"))
            {
                Form queryForm = new Form();
                queryForm.Size = new System.Drawing.Size(340, 220);
                queryForm.FormBorderStyle = FormBorderStyle.FixedDialog;
                queryForm.MaximizeBox = false;
                queryForm.MinimizeBox = false;
                queryForm.Icon = Resources.NewWordList;
                queryForm.StartPosition = FormStartPosition.CenterParent;

                WebBrowser _webpage = new WebBrowser();
                _webpage.Dock = DockStyle.Fill;
                _webpage.ScrollBarsEnabled = false;
                queryForm.Controls.Add(_webpage);
                //添加弹窗界面的URL
                _webpage.Navigate(Application.StartupPath+"\\Template\\ieInfo.html");
                queryForm.ShowDialog();
                return false;
            }

            // Any existing session is signed off first.
            SignOff();

            try
            {
                _proxy.SignIn();
                return true;
            }
            catch (System.Exception e)
            {
                MessageBox.Show("发生错误，无法登陆");
                return false;
            }
        }

        public void Sync()
        {
            // Set before the user check, so when nobody is signed in the request outlives the
            // sign-in prompt and CheckLoginStatus starts the sync after login.
            _isSyncing = true;

            if (_currUser == null)
            {
                this.SignIn();
                this.wbMain.Document.InvokeScript("loginFront");

                return;
            }

            this.wbMain.Document.InvokeScript("startSyncFront");

            // The sync runs on a new thread, and CheckSyncStatus follows its progress from
            // SyncTimer.
            Thread thread = new Thread(SyncBackground);
            thread.Start();
            LogSyncStart();
        }

        public void SyncBackground()
        {
            // Waits one second once if the first login check has not run yet.
            if (_bfirstCheckLoginStatusNotDone) Thread.Sleep(1000);

            // A sign-off on the UI thread sets _currUser to null at any time, so the worker keeps
            // the user it syncs; signed off before it starts, it leaves _isSyncing for the next
            // sign-in.
            UserInfo user = this._currUser;
            if (user == null) return;

            // The user is marked HasNew, in the database and in memory, before the proxy runs.
            SqlCeHelper.UpdateUserInfo_SyncStatus("NewWordList", user.CID, (int)NWLSyncState.HasNew);

            user.SyncStatus = (int)NWLSyncState.HasNew;

            _proxy.StartSync(user);

            // Afterwards, and only if a user is still signed in, the state becomes OnLine with the
            // current time; CheckSyncStatus waits for that state to end the sync display.
            if (_currUser != null)
            {
                SqlCeHelper.UpdateUserInfo_SyncStatus("NewWordList", _currUser.CID, (int)NWLSyncState.OnLine);
                _currUser.SyncStatus = (int)NWLSyncState.OnLine;
                _currUser.SyncDateTime = DateTime.Now;
            }

            // This runs on a worker thread, so the notebook list is reloaded, the page's URL read
            // and the page refreshed on the UI thread through Invoke.
            this.Invoke(new PostSyncEvent(this.ReloadVocaHome));

            if ((bool)this.Invoke(new Func<bool>(() => this.wbMain.Url.Equals(this._homeUri))))
            {
                this.Invoke(new PostSyncEvent(this.GotoVocaHome));
            }
            else
            {
                this.Invoke(new PostSyncEvent(this.ShowWordList));
            }

            // Only a successful run purges the items marked as deleted from the word list and
            // notebook tables.
            if (_proxy.GetSyncResult() == (int)NWLSyncErrors.OK)
            {
                SqlCeHelper.RemoveFromNewWordListAndNotebookUnit_DeletedItems();
            }
        }

        public void SignOff()
        {
            // Marks the user signed out in the database, drops _currUser, signs off every stored
            // user, shows the signing-off label and logs out through the proxy. Any exception ends
            // the method silently.
            try
            {
                _currUser.IsLogin = false;
                SqlCeHelper.UpdateUserInfo_LoginStatus(_currUser);
                _currUser = null;

                SqlCeHelper.UpdateUserInfo_LogoffAll();

                UserNameLbl.Visible = false;
                SignoffLbl.Visible = true;

                _proxy.Logout();
            }
            catch (Exception e)
            {

            }
        }
        private void CheckSyncStatus()
        {
            // Runs every 500 ms from SyncTimer and turns the current state into page script calls.
            // It does nothing before the first login check.
            if (_bfirstCheckLoginStatusNotDone) return;
            if (_currUser != null)
            {
                if (_isSyncing)
                {
                    // OnLine while syncing means SyncBackground has finished. The flag is cleared
                    // and the page shows the end time or a sync error; any other result shows
                    // nothing new.
                    if (_currUser.SyncStatus == (int)NWLSyncState.OnLine)
                    {
                        _isSyncing = false;
                        int syncResult = this._proxy.GetSyncResult();
                        switch (syncResult)
                        {
                            case (int)NWLSyncErrors.OK:
                                this.wbMain.Document.InvokeScript("endSyncFront", new object[] { _currUser.SyncDateTime });
                                break;
                            case (int)NWLSyncErrors.SyncError:
                                this.wbMain.Document.InvokeScript("statusFront", new string[] { "syncError" });
                                break;
                        }
                        return;
                    }

                    this.wbMain.Document.InvokeScript("setSyncBTNIngVisible");

                    // Otherwise the proxy's stage is grouped into four labels: login, download,
                    // merge and upload. Any other stage restarts the syncing animation.
                    NWLSyncState state = this._proxy.GetSyncStatus();
                    switch (state)
                    {
                        case NWLSyncState.OnLine:
                        case NWLSyncState.WaitingSignIn:
                        case NWLSyncState.SyncError:
                        case NWLSyncState.NeedReSignIn:
                            this.wbMain.Document.InvokeScript("checkTextFront", new string[] { "login" });
                            break;
                        case NWLSyncState.DownLoading:
                        case NWLSyncState.NeedDownLoad:
                        case NWLSyncState.DownLoaded:
                            this.wbMain.Document.InvokeScript("checkTextFront", new string[] { "download" });
                            break;
                        case NWLSyncState.Merging:
                        case NWLSyncState.NeedMerge:
                        case NWLSyncState.Merged:
                            this.wbMain.Document.InvokeScript("checkTextFront", new string[] { "merge" });
                            break;
                        case NWLSyncState.Uploading:
                        case NWLSyncState.NeedUpload:
                        case NWLSyncState.Uploaded:
                            this.wbMain.Document.InvokeScript("checkTextFront", new string[] { "upload" });
                            break;
                        default:
                            this.wbMain.Document.InvokeScript("startSyncFront");
                            break;
                    }
                    return;
                }
                else
                {
                    // When idle, pending local changes show the new-data state, and anything else
                    // shows the last sync time.
                    switch (_currUser.SyncStatus)
                    {
                        case (int)NWLSyncState.HasNew:
                            this.wbMain.Document.InvokeScript("hasNewWordFront");
                            break;
                        default:
                            this.wbMain.Document.InvokeScript("statusFront", new object[] { "default", _currUser.SyncDateTime });
                            break;
                    }
                }
            }
            else
                this.wbMain.Document.InvokeScript("statusFront");
        }

        private void SyncTimer_Tick(object sender, EventArgs e)
        {
            CheckSyncStatus();
        }

        #endregion

        private void RightClickContextMenuStrip_Opening(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // Cancels opening when no phrase is selected.
            if (_selectedKeys == null || _selectedKeys.Count <= 0)
                e.Cancel = true;
        }

        public void ShowNotebookContextMenu(object xPos,object yPos)
        {
            // Opens the notebook menu for the first selected notebook, at page coordinates
            // relative to wbMain; nothing opens without a selection. The coordinates arrive as
            // boxed objects and are unboxed as int.
            if (selectedNotebookGuids != null && selectedNotebookGuids.Count > 0 )
            {
                string guid = selectedNotebookGuids[0]; 
                
                NotebookDefaultToolStripMenuItem.Enabled = true;
                NotebookEditToolStripMenuItem.Enabled = true;
                NotebookDelToolStripMenuItem.Enabled = true;

                // The built-in default notebook cannot be edited or deleted, and the current
                // default cannot be set as default again.
                if (guid == FCNoteBookUnit.Default.GUID)
                {
                    NotebookEditToolStripMenuItem.Enabled = false;
                    NotebookDelToolStripMenuItem.Enabled = false;
                }

                if (guid == currentDefaultNotebook)
                {
                    NotebookDefaultToolStripMenuItem.Enabled = false;
                }

                int xPosInt = (int)xPos;
                int yPosInt = (int)yPos;
                NotebookContextMenuStrip.Show(wbMain,xPosInt, yPosInt);
            }
        }

        private void NotebookDefaultToolStripMenuItem_Click(object sender, EventArgs e)
        {
            SetDefaultNotebook();
        }

        private void NotebookDelToolStripMenuItem_Click(object sender, EventArgs e)
        {
            DeleteNotebooks();
        }

        private void NotebookEditToolStripMenuItem_Click(object sender, EventArgs e)
        {
            RenameNotebook();
        }

        public void ShowRightClickContextMenuStrip(object xPos,object yPos)
        {
            // Rebuilds the phrase menu on each call. One selected phrase gets edit, copy, see-more
            // and search; two or more get only copy. Copy appears only when there is another
            // notebook to copy to.
            if (_selectedKeys != null && _selectedKeys.Count > 0)
            {
                PhraseContextMenuStrip.Items.Clear();

                if (_selectedKeys.Count == 1)
                {
                    PhraseContextMenuStrip.Items.Add(phraseEditToolStripMenuItem);
                    if(_currentNotebookList.Count() > 1)
                        PhraseContextMenuStrip.Items.Add(CopyToToolStripMenuItem);
                    PhraseContextMenuStrip.Items.Add(SeeMoreToolStripMenuItem);
                    PhraseContextMenuStrip.Items.Add(PhraseBingSearchToolStripMenuItem);
                }
                else if (_selectedKeys.Count >= 2)
                {
                    if(_currentNotebookList != null && _currentNotebookList.Count() > 1)
                        PhraseContextMenuStrip.Items.Add(CopyToToolStripMenuItem);
                }
                
                int xPosInt = (int)xPos;
                int yPosInt = (int)yPos;
                PhraseContextMenuStrip.Show(wbMain,xPosInt, yPosInt);
            }
        }

        private void CopyToMenuDropDownItem_Click(object sender, EventArgs e)
        {
            // The clicked button's Name holds the target notebook's GUID, set when SetDivWordList
            // built the submenu.
            CopyPhrasesToNotebook((sender as ToolStripItem).Name);
        }
        
        private void editToolStripMenuItem_Click(object sender, EventArgs e)
        {
            EditPhrase();
        }

        private void SeeMoreToolStripMenuItem_Click(object sender, EventArgs e)
        {
            SeeMoreForPhraseFromContext();
        }

        private void PhraseBingSearchToolStripMenuItem_Click(object sender, EventArgs e)
        {
            SearchPhraseInBing();
        }

        private void ptbClose_Click(object sender, EventArgs e)
        {
            // The window size is saved to the settings before the form closes.
            Settings.Default.lastHeight = this.Size.Height;
            Settings.Default.lastWidth = this.Size.Width;
            
            Settings.Default.Save();
            this.Close();
        }

        private void ptbMini_Click(object sender, EventArgs e)
        {
            this.WindowState = FormWindowState.Minimized;
        }

        public void AddToLog(string InstrumentationName)
        {
            // Sends a click event with the given name, the assembly version and a timestamp
            // through InstrumentationLogger.
            Dictionary<string, string> Context = new Dictionary<string, string>();
            Context.Add("T", "CI.Click");
            Context.Add("Client", "Desktop.NewWordList." + System.Reflection.Assembly.GetExecutingAssembly().GetName().Version);
            Context.Add("Name", InstrumentationName);
            Context.Add("Class", "App");
            Context.Add("TS", BingApps.Instrumentation.Common.GetCurrentTimeStamp());
            BingApps.Instrumentation.InstrumentationLogger.GetInstance().Log(BingApps.Instrumentation.SendingType.Private, Context, "Event.ClientInst");
        }

        private void LogSyncStart()
        {

            // Same event shape as AddToLog, without the Class and timestamp fields.
            Dictionary<string, string> Context = new Dictionary<string, string>();
            Context.Add("T", "CI.Click");
            Context.Add("Client", "Desktop.NewWordList." + System.Reflection.Assembly.GetExecutingAssembly().GetName().Version);
            Context.Add("Name", "StartSync");
            BingApps.Instrumentation.InstrumentationLogger.GetInstance().Log(BingApps.Instrumentation.SendingType.Private, Context, "Event.ClientInst");
        }

        private void LogSearchInBing(string query)
        {
            // The lookup loggers add the stored headword as the Query field; they differ only in
            // the event name.
            Dictionary<string, string> Context = new Dictionary<string, string>();
            Context.Add("T", "CI.Click");
            Context.Add("Client", "Desktop.NewWordList." + System.Reflection.Assembly.GetExecutingAssembly().GetName().Version);
            Context.Add("Name", "SearchInBing");
            Context.Add("Query", query);
            BingApps.Instrumentation.InstrumentationLogger.GetInstance().Log(BingApps.Instrumentation.SendingType.Private, Context, "Event.ClientInst");
        }

        private void LogSeeMoreDefi(string query)
        {
            Dictionary<string, string> Context = new Dictionary<string, string>();
            Context.Add("T", "CI.Click");
            Context.Add("Client", "Desktop.NewWordList." + System.Reflection.Assembly.GetExecutingAssembly().GetName().Version);
            Context.Add("Name", "MoreFromContext");
            Context.Add("Query", query);
            BingApps.Instrumentation.InstrumentationLogger.GetInstance().Log(BingApps.Instrumentation.SendingType.Private, Context, "Event.ClientInst");
        }

        private void LogDoubleClick(string query)
        {
            Dictionary<string, string> Context = new Dictionary<string, string>();
            Context.Add("T", "CI.Click");
            Context.Add("Client", "Desktop.NewWordList." + System.Reflection.Assembly.GetExecutingAssembly().GetName().Version);
            Context.Add("Name", "MoreFrom2Click");
            Context.Add("Query", query);
            BingApps.Instrumentation.InstrumentationLogger.GetInstance().Log(BingApps.Instrumentation.SendingType.Private, Context, "Event.ClientInst");
        }

        #region Needed for this class
        /// <summary>
        /// Signature used with Invoke to run ReloadVocaHome, GotoVocaHome or ShowWordList on the UI
        /// thread.
        /// </summary>
        delegate void PostSyncEvent();
        /// <summary>
        /// An alternation of single ASCII punctuation characters, built once and shared by all
        /// instances.
        /// </summary>
        private static Regex rgx = new Regex(@"~|!|`|@|#|\$|%|\^|&|\*|\(|\)|_|\+|\\|\||{|}|\[|\]|;|:|""|'|,|<|\.|>|/|\?");

        #endregion

        #region Windows Form Designer generated code

        protected override void Dispose(bool disposing)
        {
            // components holds the timers and context menus, so they are disposed together with
            // the form.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

		/// <summary>
		/// Builds the controls: a borderless 660 × 400 form filled by pnlContainer, which holds the
		/// title bar above wbMain. The sign-in link, name label and signing-off label sit at the
		/// same point, and the code shows only one of them at a time. Both timers are enabled from
		/// the start, LogonTimer at 1000 ms and SyncTimer at 500 ms. pnlContainer's Magenta
		/// background equals TransparencyKey, so any part of it not covered by a child control is
		/// drawn transparent.
		/// </summary>
		private void InitializeComponent()
		{
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(VocaFrm));
            this.saveFileDialog = new System.Windows.Forms.SaveFileDialog();
            this.openFileDialog = new System.Windows.Forms.OpenFileDialog();
            this.PhraseContextMenuStrip = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.phraseEditToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.CopyToToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.SeeMoreToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.PhraseBingSearchToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.LogoffMenu = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.ToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.LogonTimer = new System.Windows.Forms.Timer(this.components);
            this.SyncTimer = new System.Windows.Forms.Timer(this.components);
            this.NotebookContextMenuStrip = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.NotebookDefaultToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.NotebookEditToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.NotebookDelToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.pnlContainer = new Velnetix.Ehc.UI.Controls.EhcBorderPanel();
            this.wbMain = new System.Windows.Forms.WebBrowser();
            this.pnlTitle = new System.Windows.Forms.Panel();
            this.SignoffLbl = new System.Windows.Forms.Label();
            this.UserNameLbl = new System.Windows.Forms.Label();
            this.LogonLbl = new System.Windows.Forms.LinkLabel();
            this.pictureBox1 = new System.Windows.Forms.PictureBox();
            this.pnlToolBox = new System.Windows.Forms.Panel();
            this.ptbClose = new System.Windows.Forms.PictureBox();
            this.ptbMini = new System.Windows.Forms.PictureBox();
            this.PhraseContextMenuStrip.SuspendLayout();
            this.LogoffMenu.SuspendLayout();
            this.NotebookContextMenuStrip.SuspendLayout();
            this.pnlContainer.SuspendLayout();
            this.pnlTitle.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
            this.pnlToolBox.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.ptbClose)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.ptbMini)).BeginInit();
            this.SuspendLayout();
            // 
            // saveFileDialog
            // 
            this.saveFileDialog.Filter = "xml格式，用于导入(*.xml)|*.xml|txt格式，用于背诵(*.txt)|*.txt";
            // 
            // openFileDialog
            // 
            this.openFileDialog.FileName = "*.xml";
            this.openFileDialog.Filter = "xml file(*.xml)|*.xml";
            // 
            // PhraseContextMenuStrip
            // 
            this.PhraseContextMenuStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.phraseEditToolStripMenuItem,
            this.CopyToToolStripMenuItem,
            this.SeeMoreToolStripMenuItem,
            this.PhraseBingSearchToolStripMenuItem});
            this.PhraseContextMenuStrip.Name = "RightClickContextMenuStrip";
            this.PhraseContextMenuStrip.Size = new System.Drawing.Size(153, 92);
            // 
            // phraseEditToolStripMenuItem
            // 
            this.phraseEditToolStripMenuItem.Name = "phraseEditToolStripMenuItem";
            this.phraseEditToolStripMenuItem.Size = new System.Drawing.Size(152, 22);
            this.phraseEditToolStripMenuItem.Text = "编辑";
            this.phraseEditToolStripMenuItem.Click += new System.EventHandler(this.editToolStripMenuItem_Click);
            // 
            // CopyToToolStripMenuItem
            // 
            this.CopyToToolStripMenuItem.Name = "CopyToToolStripMenuItem";
            this.CopyToToolStripMenuItem.Size = new System.Drawing.Size(152, 22);
            this.CopyToToolStripMenuItem.Text = "复制到";
            // 
            // SeeMoreToolStripMenuItem
            // 
            this.SeeMoreToolStripMenuItem.Name = "SeeMoreToolStripMenuItem";
            this.SeeMoreToolStripMenuItem.Size = new System.Drawing.Size(152, 22);
            this.SeeMoreToolStripMenuItem.Text = "查看更多释义";
            this.SeeMoreToolStripMenuItem.Click += new System.EventHandler(this.SeeMoreToolStripMenuItem_Click);
            // 
            // PhraseBingSearchToolStripMenuItem
            // 
            this.PhraseBingSearchToolStripMenuItem.Name = "PhraseBingSearchToolStripMenuItem";
            this.PhraseBingSearchToolStripMenuItem.Size = new System.Drawing.Size(152, 22);
            this.PhraseBingSearchToolStripMenuItem.Text = "去 Bing 查询";
            this.PhraseBingSearchToolStripMenuItem.Click += new System.EventHandler(this.PhraseBingSearchToolStripMenuItem_Click);
            // 
            // LogoffMenu
            // 
            this.LogoffMenu.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.ToolStripMenuItem});
            this.LogoffMenu.Name = "LogoffMenu";
            this.LogoffMenu.Size = new System.Drawing.Size(101, 26);
            // 
            // ToolStripMenuItem
            // 
            this.ToolStripMenuItem.Name = "ToolStripMenuItem";
            this.ToolStripMenuItem.Size = new System.Drawing.Size(100, 22);
            this.ToolStripMenuItem.Text = "注销";
            this.ToolStripMenuItem.Click += new System.EventHandler(this.ToolStripMenuItem_Click);
            // 
            // LogonTimer
            // 
            this.LogonTimer.Enabled = true;
            this.LogonTimer.Interval = 1000;
            this.LogonTimer.Tick += new System.EventHandler(this.LogonTimer_Tick);
            // 
            // SyncTimer
            // 
            this.SyncTimer.Enabled = true;
            this.SyncTimer.Interval = 500;
            this.SyncTimer.Tick += new System.EventHandler(this.SyncTimer_Tick);
            // 
            // NotebookContextMenuStrip
            // 
            this.NotebookContextMenuStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.NotebookDefaultToolStripMenuItem,
            this.NotebookEditToolStripMenuItem,
            this.NotebookDelToolStripMenuItem});
            this.NotebookContextMenuStrip.Name = "NotebookContextMenuStrip";
            this.NotebookContextMenuStrip.Size = new System.Drawing.Size(127, 70);
            // 
            // NotebookDefaultToolStripMenuItem
            // 
            this.NotebookDefaultToolStripMenuItem.Name = "NotebookDefaultToolStripMenuItem";
            this.NotebookDefaultToolStripMenuItem.Size = new System.Drawing.Size(126, 22);
            this.NotebookDefaultToolStripMenuItem.Text = "设为默认";
            this.NotebookDefaultToolStripMenuItem.Click += new System.EventHandler(this.NotebookDefaultToolStripMenuItem_Click);
            // 
            // NotebookEditToolStripMenuItem
            // 
            this.NotebookEditToolStripMenuItem.Name = "NotebookEditToolStripMenuItem";
            this.NotebookEditToolStripMenuItem.Size = new System.Drawing.Size(126, 22);
            this.NotebookEditToolStripMenuItem.Text = "编辑";
            this.NotebookEditToolStripMenuItem.Click += new System.EventHandler(this.NotebookEditToolStripMenuItem_Click);
            // 
            // NotebookDelToolStripMenuItem
            // 
            this.NotebookDelToolStripMenuItem.Name = "NotebookDelToolStripMenuItem";
            this.NotebookDelToolStripMenuItem.Size = new System.Drawing.Size(126, 22);
            this.NotebookDelToolStripMenuItem.Text = "删除";
            this.NotebookDelToolStripMenuItem.Click += new System.EventHandler(this.NotebookDelToolStripMenuItem_Click);
            // 
            // pnlContainer
            // 
            this.pnlContainer.BackColor = System.Drawing.Color.Magenta;
            this.pnlContainer.BorderColor = System.Drawing.Color.Empty;
            this.pnlContainer.BorderWidth = 1;
            this.pnlContainer.Controls.Add(this.wbMain);
            this.pnlContainer.Controls.Add(this.pnlTitle);
            this.pnlContainer.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pnlContainer.Location = new System.Drawing.Point(0, 0);
            this.pnlContainer.Name = "pnlContainer";
            this.pnlContainer.Size = new System.Drawing.Size(660, 375);
            this.pnlContainer.TabIndex = 1;
            // 
            // wbMain
            // 
            this.wbMain.AllowWebBrowserDrop = false;
            this.wbMain.Dock = System.Windows.Forms.DockStyle.Fill;
            this.wbMain.IsWebBrowserContextMenuEnabled = false;
            this.wbMain.Location = new System.Drawing.Point(0, 33);
            this.wbMain.MinimumSize = new System.Drawing.Size(20, 20);
            this.wbMain.Name = "wbMain";
            this.wbMain.ScrollBarsEnabled = false;
            this.wbMain.Size = new System.Drawing.Size(660, 342);
            this.wbMain.TabIndex = 2;
            this.wbMain.WebBrowserShortcutsEnabled = false;
            this.wbMain.DocumentCompleted += new System.Windows.Forms.WebBrowserDocumentCompletedEventHandler(this.wbMain_DocumentCompleted);
            // 
            // pnlTitle
            // 
            this.pnlTitle.BackColor = System.Drawing.Color.Transparent;
            this.pnlTitle.BackgroundImage = global::Velnetix.NewWordList.Properties.Resources.headBG;
            this.pnlTitle.Controls.Add(this.SignoffLbl);
            this.pnlTitle.Controls.Add(this.UserNameLbl);
            this.pnlTitle.Controls.Add(this.LogonLbl);
            this.pnlTitle.Controls.Add(this.pictureBox1);
            this.pnlTitle.Controls.Add(this.pnlToolBox);
            this.pnlTitle.Dock = System.Windows.Forms.DockStyle.Top;
            this.pnlTitle.Location = new System.Drawing.Point(0, 0);
            this.pnlTitle.Name = "pnlTitle";
            this.pnlTitle.Size = new System.Drawing.Size(660, 33);
            this.pnlTitle.TabIndex = 1;
            // 
            // SignoffLbl
            // 
            this.SignoffLbl.AutoSize = true;
            this.SignoffLbl.Cursor = System.Windows.Forms.Cursors.Hand;
            this.SignoffLbl.Location = new System.Drawing.Point(101, 8);
            this.SignoffLbl.Name = "SignoffLbl";
            this.SignoffLbl.Size = new System.Drawing.Size(52, 13);
            this.SignoffLbl.TabIndex = 7;
            this.SignoffLbl.Text = "注销中...";
            this.SignoffLbl.Visible = false;
            // 
            // UserNameLbl
            // 
            this.UserNameLbl.AutoSize = true;
            this.UserNameLbl.Cursor = System.Windows.Forms.Cursors.Hand;
            this.UserNameLbl.Location = new System.Drawing.Point(101, 8);
            this.UserNameLbl.Name = "UserNameLbl";
            this.UserNameLbl.Size = new System.Drawing.Size(35, 13);
            this.UserNameLbl.TabIndex = 6;
            this.UserNameLbl.Text = "";
            this.UserNameLbl.Visible = false;
            this.UserNameLbl.Click += new System.EventHandler(this.UserNameLb_Clicked);
            this.UserNameLbl.MouseLeave += new System.EventHandler(this.UserNameLbl_MouseLeave);
            this.UserNameLbl.MouseHover += new System.EventHandler(this.UserNameLbl_MouseHover);
            // 
            // LogonLbl
            // 
            this.LogonLbl.AutoSize = true;
            this.LogonLbl.DisabledLinkColor = System.Drawing.Color.Gray;
            this.LogonLbl.LinkBehavior = System.Windows.Forms.LinkBehavior.AlwaysUnderline;
            this.LogonLbl.LinkColor = System.Drawing.Color.Blue;
            this.LogonLbl.Location = new System.Drawing.Point(101, 8);
            this.LogonLbl.Name = "LogonLbl";
            this.LogonLbl.Size = new System.Drawing.Size(31, 13);
            this.LogonLbl.TabIndex = 5;
            this.LogonLbl.TabStop = true;
            this.LogonLbl.Text = "登录";
            this.LogonLbl.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.LogonLbl.VisitedLinkColor = System.Drawing.Color.Blue;
            this.LogonLbl.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.LogonLbl_LinkClicked);
            // 
            // pictureBox1
            // 
            this.pictureBox1.Image = global::Velnetix.NewWordList.Properties.Resources.NWLlogo;
            this.pictureBox1.Location = new System.Drawing.Point(10, 8);
            this.pictureBox1.Name = "pictureBox1";
            this.pictureBox1.Size = new System.Drawing.Size(84, 16);
            this.pictureBox1.TabIndex = 4;
            this.pictureBox1.TabStop = false;
            // 
            // pnlToolBox
            // 
            this.pnlToolBox.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.pnlToolBox.BackgroundImage = global::Velnetix.NewWordList.Properties.Resources.winActBG;
            this.pnlToolBox.Controls.Add(this.ptbClose);
            this.pnlToolBox.Controls.Add(this.ptbMini);
            this.pnlToolBox.Location = new System.Drawing.Point(626, 0);
            this.pnlToolBox.Name = "pnlToolBox";
            this.pnlToolBox.Size = new System.Drawing.Size(34, 17);
            this.pnlToolBox.TabIndex = 3;
            // 
            // ptbClose
            // 
            this.ptbClose.Image = global::Velnetix.NewWordList.Properties.Resources.Close_N;
            this.ptbClose.Location = new System.Drawing.Point(18, 1);
            this.ptbClose.Name = "ptbClose";
            this.ptbClose.Size = new System.Drawing.Size(14, 14);
            this.ptbClose.TabIndex = 4;
            this.ptbClose.TabStop = false;
            this.ptbClose.Click += new System.EventHandler(this.ptbClose_Click);
            this.ptbClose.MouseLeave += new System.EventHandler(this.ptbClose_MouseLeave);
            this.ptbClose.MouseHover += new System.EventHandler(this.ptbClose_MouseHover);
            // 
            // ptbMini
            // 
            this.ptbMini.Image = global::Velnetix.NewWordList.Properties.Resources.Mini_N;
            this.ptbMini.Location = new System.Drawing.Point(2, 1);
            this.ptbMini.Name = "ptbMini";
            this.ptbMini.Size = new System.Drawing.Size(14, 14);
            this.ptbMini.TabIndex = 4;
            this.ptbMini.TabStop = false;
            this.ptbMini.Click += new System.EventHandler(this.ptbMini_Click);
            this.ptbMini.MouseLeave += new System.EventHandler(this.ptbMini_MouseLeave);
            this.ptbMini.MouseHover += new System.EventHandler(this.ptbMini_MouseHover);
            // 
            // VocaFrm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.White;
            this.ClientSize = new System.Drawing.Size(660, 400);
            this.Controls.Add(this.pnlContainer);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.Name = "VocaFrm";
            this.Opacity = 1;
            this.Padding = new System.Windows.Forms.Padding(0, 0, 0, 5);
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "必应生词本";
            this.TransparencyKey = System.Drawing.Color.Magenta;
            this.PhraseContextMenuStrip.ResumeLayout(false);
            this.LogoffMenu.ResumeLayout(false);
            this.NotebookContextMenuStrip.ResumeLayout(false);
            this.pnlContainer.ResumeLayout(false);
            this.pnlTitle.ResumeLayout(false);
            this.pnlTitle.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
            this.pnlToolBox.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.ptbClose)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.ptbMini)).EndInit();
            this.ResumeLayout(false);
        }

        #endregion

        private System.ComponentModel.IContainer components;

        private SaveFileDialog saveFileDialog;

        private OpenFileDialog openFileDialog;
        private EhcBorderPanel pnlContainer;
        private WebBrowser wbMain;
        private Panel pnlTitle;
        private Panel pnlToolBox;
        private PictureBox ptbClose;
        private PictureBox ptbMini;
        private PictureBox pictureBox1;
        private LinkLabel LogonLbl;
        private Label UserNameLbl;
        private ContextMenuStrip LogoffMenu;
        private ToolStripMenuItem ToolStripMenuItem;
        private System.Windows.Forms.Timer LogonTimer;
        private System.Windows.Forms.Timer SyncTimer;
        private Label SignoffLbl;
        private ContextMenuStrip PhraseContextMenuStrip;
        private ToolStripMenuItem phraseEditToolStripMenuItem;
        private ToolStripMenuItem SeeMoreToolStripMenuItem;
        private ContextMenuStrip NotebookContextMenuStrip;
        private ToolStripMenuItem NotebookDefaultToolStripMenuItem;
        private ToolStripMenuItem NotebookEditToolStripMenuItem;
        private ToolStripMenuItem NotebookDelToolStripMenuItem;
        private ToolStripMenuItem PhraseBingSearchToolStripMenuItem;
        /// <summary>
        /// Its drop-down items are added at run time by SetDivWordList.
        /// </summary>
        private ToolStripMenuItem CopyToToolStripMenuItem;

    }//end of class
}//end of namespace
