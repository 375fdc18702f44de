// Popup Persian calendar of PersianDatePickup: the icon, and the box with ShowPopupOnFocus, call
// displayDatePicker(box id). The box holds year/month/day without zero padding, as the control
// reads and writes it; the browser's Persian calendar gives month lengths and week days.
var pdpFormat = new Intl.DateTimeFormat('en-u-ca-persian-nu-latn');

// The Persian y/m/d of day n of March in Gregorian year y + 621 (n may run past March), or
// of today when y is 0.
function pdpDate(y, n) {
    var p = {};
    pdpFormat.formatToParts(y ? new Date(y + 621, 2, n) : new Date()).forEach(function (x) { p[x.type] = x.value; });
    return p.year + '/' + p.month + '/' + p.day;
}

// The n for which pdpDate(y, n) is s, or undefined when the Persian year y has no date s.
function pdpFind(y, s) {
    for (var n = 1; n < 400; n++)
        if (pdpDate(y, n) == s) return n;
}

function displayDatePicker(id) {
    var box = document.getElementById(id), pop = document.getElementById(id + '_pdp'),
        v = /^(\d{1,4})\/(\d+)\/(\d+)$/.exec(box.value) || [0, 0];
    if (pop) return pop.parentNode.removeChild(pop);
    if (!pdpFind(+v[1], +v[1] + '/' + +v[2] + '/' + +v[3])) v = ('/' + pdpDate()).split('/');
    pop = document.createElement('div');
    pop.id = id + '_pdp';
    pop.className = 'pdpcal';
    box.parentNode.appendChild(pop);
    pdpShow(id, +v[1], +v[2]);
}

// Shows month m of year y in the popup of box id: the buttons to the months before and after
// around its name, then the week days from Saturday and the days under them.
function pdpShow(id, y, m) {
    var n = pdpFind(y, y + '/' + m + '/1'), first = new Date(y + 621, 2, n), value = document.getElementById(id).value,
        d, s, call = '(\'' + id + '\',',
        h = '<b onclick="pdpShow' + call + (m > 1 ? y + ',' + (m - 1) : y - 1 + ',12') + ')">&lt;</b> ' +
            new Intl.DateTimeFormat('fa-u-ca-persian-nu-latn', { month: 'long', year: 'numeric' }).format(first) +
            ' <b onclick="pdpShow' + call + (m < 12 ? y + ',' + (m + 1) : y + 1 + ',1') + ')">&gt;</b><div>' +
            '<i>\u0634</i><i>\u06cc</i><i>\u062f</i><i>\u0633</i><i>\u0686</i><i>\u067e</i><i>\u062c</i>';
    for (d = 1; (s = pdpDate(y, n + d - 1)).indexOf(y + '/' + m + '/') == 0; d++)
        h += '<a' + (s == value ? ' class="pdpsel"' : '') +
            (d > 1 ? '' : ' style="grid-column:' + ((first.getDay() + 1) % 7 + 1) + '"') +
            ' onclick="pdpPick' + call + '\'' + s + '\')">' + d + '</a>';
    document.getElementById(id + '_pdp').innerHTML = h + '</div>';
}

function pdpPick(id, s) {
    document.getElementById(id).value = s;
    displayDatePicker(id);
}
