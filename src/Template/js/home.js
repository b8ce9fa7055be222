/* 生词本主页：条目是 divMain 中的生词本 div，id 为生词本的 GUID。 */

var Page = {
    itemTag: 'div',
    select: function (id, isMul) { window.external.GetNotebookSelected(id, isMul); },
    single: function (id) { window.external.GetNotebookSingleSelected(id); },
    run: function (ids) { window.external.GetNotebookSuccessiveSlt(ids); },
    menu: function (x, y) { window.external.ShowNotebookContextMenu(x, y); }
};

function initializelLs() {
    anchorId = null;
}

function Open(el) {
    window.external.GotoBookunit(el.id);
}
