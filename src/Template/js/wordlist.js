/* 词条列表页：条目是 phraseListDiv 中的表格，id 为词条的键。 */

var Page = {
    itemTag: 'table',
    select: function (id, isMul) { window.external.GetPhraseSelected(id, isMul); },
    single: function (id) { window.external.GetPhraseSingleSelected(id); },
    run: function (ids) { window.external.GetSuccessiveSlt(ids); },
    menu: function (x, y) { window.external.ShowRightClickContextMenuStrip(x, y); }
};

var bodyWidth = 0, bodyHeight = 0;

function BindSort(id, chroOralph, upOrDown) {
    var a = document.getElementById(id);
    if (a) a.onclick = function () { window.external.SortPhrase(chroOralph, upOrDown); return false; };
}

function initializelLs() {
    anchorId = null;
    BindSort('aalup', false, true);
    BindSort('aaldown', false, false);
    BindSort('achup', true, true);
    BindSort('achdown', true, false);
    AdjustWordListSize();
}

// 标出当前的排序箭头：chroOralph 为 true 按时间，否则按单词；ascOrDesc 为 true 升序
function InitinalSort(chroOralph, ascOrDesc) {
    var ids = ['aalup', 'aaldown', 'achup', 'achdown'], on, el, i;
    if (chroOralph) on = ascOrDesc ? 'achup' : 'achdown';
    else on = ascOrDesc ? 'aalup' : 'aaldown';
    for (i = 0; i < ids.length; i++) {
        el = document.getElementById(ids[i]);
        if (el) el.className = ids[i] == on ? 'sortOn' : '';
    }
}

function RecordBodySize() {
    bodyWidth = document.documentElement.clientWidth || document.body.clientWidth;
    bodyHeight = document.documentElement.clientHeight || document.body.clientHeight;
}

function InitScrollBar() {
    AdjustWordListSize();
    ResetScrollBarPos();
}

function ResetScrollBarPos() {
    var list = document.getElementById('phraseListDiv');
    if (list) list.scrollTop = 0;
}

// 双击：单选该词条并查看更多释义
function Open(el) {
    SelectSingle(el);
    window.external.SeeMoreForPhrase();
}

// 词条按存储的HTML编码传来，搜索列表中显示的文字
function SearchInBing(word) {
    var t = document.createElement('textarea');
    t.innerHTML = word;
    word = t.value;
    window.open('https://www.bing.com/search?q=' + encodeURIComponent(word), '_blank');
}
