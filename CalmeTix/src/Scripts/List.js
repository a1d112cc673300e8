// Page script of the list pages: each checked row's ID goes into the hidden Del_IDList as ",id,".
function winconfirm() {
    return confirm("确定要删除所选项目吗？");
}

function checkOne(box) {
    var list = document.getElementById("Del_IDList");
    list.value = list.value.replace("," + box.value + ",", "");
    if (box.checked) list.value += "," + box.value + ",";
}

// A click on the row, beside its box, checks or unchecks the box.
function pickrow(row) {
    var box = row.getElementsByTagName("input")[0];
    if (window.event && window.event.target == box) return;
    box.checked = !box.checked;
    checkOne(box);
}
