/*
 * 两个页面共用的脚本：条目选中、悬停、同步状态。
 * 页面运行在旧版浏览器控件中，只用 ES3 写法。
 * 每个页面的脚本定义 Page：itemTag（条目的标签名）以及
 * select(id, isMul)、single(id)、run(ids)、menu(x, y) 四个回调。
 */

var anchorId = null; // Shift 连选的起点

function LogClick(name) {
    try { window.external.AddToLog(name); } catch (ex) { }
}

function HasClass(el, c) {
    return (' ' + el.className + ' ').indexOf(' ' + c + ' ') >= 0;
}

function AddClass(el, c) {
    if (!HasClass(el, c)) el.className = el.className ? el.className + ' ' + c : c;
}

function RemoveClass(el, c) {
    el.className = (' ' + el.className + ' ').replace(' ' + c + ' ', ' ').replace(/^\s+|\s+$/g, '');
}

// divMain 中可选的条目：带 id 和双击处理的元素，按文档顺序
function GetItems() {
    var main = document.getElementById('divMain'), list = [], all, i;
    if (!main) return list;
    all = main.getElementsByTagName(Page.itemTag);
    for (i = 0; i < all.length; i++) {
        if (all[i].id && all[i].ondblclick) list.push(all[i]);
    }
    return list;
}

function CountSelected() {
    var items = GetItems(), n = 0, i;
    for (i = 0; i < items.length; i++) if (HasClass(items[i], 'selected')) n++;
    return n;
}

// 只让 el 显示为选中（el 为 null 时全部取消）
function ShowOnly(el) {
    var items = GetItems(), i;
    for (i = 0; i < items.length; i++) RemoveClass(items[i], 'selected');
    if (el) AddClass(el, 'selected');
}

function SelectSingle(el) {
    ShowOnly(el);
    anchorId = el.id;
    Page.single(el.id);
}

function ItemSelect(el, e) {
    var ev = window.event || e, items, from = -1, to = -1, ids = [], i, t;
    if (ev && ev.shiftKey && anchorId !== null) {
        items = GetItems();
        for (i = 0; i < items.length; i++) {
            if (items[i].id == anchorId) from = i;
            if (items[i] === el) to = i;
        }
        if (from < 0 || to < 0) { SelectSingle(el); return; }
        if (from > to) { t = from; from = to; to = t; }
        for (i = 0; i < items.length; i++) {
            if (i >= from && i <= to) {
                AddClass(items[i], 'selected');
                ids.push(items[i].id);
            } else {
                RemoveClass(items[i], 'selected');
            }
        }
        Page.run(ids.join(','));
    } else if (ev && ev.shiftKey) {
        SelectSingle(el);
    } else if (ev && ev.ctrlKey) {
        if (HasClass(el, 'selected')) RemoveClass(el, 'selected'); else AddClass(el, 'selected');
        anchorId = el.id;
        Page.select(el.id, true);
    } else {
        // 与窗体相同的规则：单击唯一选中的条目取消选中，否则只选中该条目
        ShowOnly(HasClass(el, 'selected') && CountSelected() == 1 ? null : el);
        anchorId = el.id;
        Page.select(el.id, false);
    }
}

// 右键：未选中的条目先单选，再请窗体弹出菜单（坐标取整数）
function MDown(el, e) {
    var ev = window.event || e;
    if (!ev || ev.button != 2) return;
    if (!HasClass(el, 'selected')) SelectSingle(el);
    Page.menu(Math.round(ev.clientX) | 0, Math.round(ev.clientY) | 0);
}

function ClearSelected() {
    ShowOnly(null);
    anchorId = null;
}

function MOverBgColor(el) { AddClass(el, 'hover'); }
function MOutBgColor(el) { RemoveClass(el, 'hover'); }
function amouseover(el) { AddClass(el, 'hover'); }
function amouseout(el) { RemoveClass(el, 'hover'); }
function fixPNG(img) { }

// 让词条列表填满窗口剩余高度（主页上没有列表，什么也不做）
function AdjustWordListSize() {
    var list = document.getElementById('phraseListDiv'),
        tail = document.getElementById('phraseListPageTail'),
        view = document.documentElement.clientHeight || document.body.clientHeight,
        top = 0, el, h;
    if (!list) return;
    for (el = list; el; el = el.offsetParent) top += el.offsetTop;
    h = view - top - (tail ? tail.offsetHeight : 0) - 8;
    list.style.height = (h < 60 ? 60 : h) + 'px';
}

/* 同步状态：同步按钮旁的文字 */

function Pad(n) { return n < 10 ? '0' + n : '' + n; }

function FormatDate(d) {
    var t;
    if (d === undefined || d === null || d === '') return '';
    t = new Date(d);
    if (isNaN(t.getTime())) return '' + d;
    if (t.getFullYear() < 1900) return ''; // 从未同步
    return t.getFullYear() + '-' + Pad(t.getMonth() + 1) + '-' + Pad(t.getDate()) +
        ' ' + Pad(t.getHours()) + ':' + Pad(t.getMinutes());
}

var syncShown = '';

function SetSync(text, busy, cls) {
    var span = document.getElementById('syncText'), btn = document.getElementById('btnSync');
    cls = cls || '';
    if (btn) btn.disabled = !!busy;
    if (!span || syncShown === text + '|' + cls) return; // 定时刷新时文字多半没变
    syncShown = text + '|' + cls;
    span.innerHTML = '';
    span.appendChild(document.createTextNode(text));
    span.className = cls;
    AdjustWordListSize(); // 工具栏可能因文字变长而换行
}

function statusFront(state, date) {
    var s;
    if (state == 'default') {
        s = FormatDate(date);
        SetSync(s ? '上次同步：' + s : '尚未同步', false);
    } else if (state == 'syncError') {
        SetSync('同步失败，请重试', false, 'syncError');
    } else {
        SetSync('未登录', false);
    }
}

function loginFront() { SetSync('正在登录...', true); }
function startSyncFront() { SetSync('正在同步...', true); }

function endSyncFront(date) {
    var s = FormatDate(date);
    SetSync(s ? '同步完成：' + s : '同步完成', false);
}

function setSyncBTNIngVisible() {
    var btn = document.getElementById('btnSync');
    if (btn) btn.disabled = true;
}

function checkTextFront(stage) {
    var text = '正在同步...';
    if (stage == 'login') text = '正在登录...';
    else if (stage == 'download') text = '正在下载...';
    else if (stage == 'merge') text = '正在合并...';
    else if (stage == 'upload') text = '正在上传...';
    SetSync(text, true);
}

function hasNewWordFront() { SetSync('有新的更改，尚未同步', false); }
