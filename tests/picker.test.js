// Tests the popup picker of src/JsFarsiCalendar.js in jsdom, on a page with two boxes.
const test = require('node:test'), assert = require('node:assert'), fs = require('fs'), { JSDOM } = require('jsdom');

function open(value) {
    const { window } = new JSDOM('<div><input id="a" value="' + value + '"></div><div><input id="b"></div>', { runScripts: 'dangerously' });
    window.eval(fs.readFileSync(__dirname + '/../src/JsFarsiCalendar.js', 'utf8'));
    window.displayDatePicker('a');
    return window;
}
const title = (window) => window.document.querySelector('.pdpcal b').nextSibling.textContent.trim();
const days = (window) => window.document.querySelectorAll('.pdpcal a');
const click = (window, text) => [...window.document.querySelectorAll('.pdpcal *')].find((e) => e.textContent == text).click();

test('a day picked after moving across a year fills its own box and closes the popup', () => {
    const window = open('1402/12/10');
    click(window, '>');
    assert.strictEqual(title(window), '1403 فروردین');
    click(window, '<');
    assert.strictEqual(days(window).length, 29);
    click(window, '>');
    click(window, '5');
    assert.strictEqual(window.a.value + window.b.value, '1403/1/5');
    assert.strictEqual(days(window).length, 0);
});

test('a box holding a date opens on its month, with leap Esfand and its week days', () => {
    const found = days(open('1403/12/1'));
    assert.strictEqual(found.length, 30);
    assert.strictEqual(found[0].className, 'pdpsel');
    assert.strictEqual(found[0].style.gridColumn, '5'); // 2025-02-19, a Wednesday
});

test('a box holding garbage opens on today\'s month, and a second call closes the popup', () => {
    const window = open('1402/13/1');
    assert.strictEqual(title(window), new Intl.DateTimeFormat('fa-u-ca-persian-nu-latn', { month: 'long', year: 'numeric' }).format(new Date()));
    window.displayDatePicker('a');
    assert.strictEqual(days(window).length, 0);
});
