// Month-view date picker used by WebCalendar: new Calendar(beginYear, endYear, lang).show(input)
// beginYear/endYear null: today's year -100 .. +20. lang 0: Chinese labels, otherwise English.
function Calendar(beginYear, endYear, lang) {
  var y = new Date().getFullYear();
  this.beginYear = beginYear || y - 100;
  this.endYear = endYear || y + 20;
  this.lang = lang || 0;
}

Calendar.prototype.show = function (input) {
  var cal = this, now = new Date(), old = document.getElementById('CalendarBox'),
    m = /^(\d{4})-(\d{1,2})-(\d{1,2})(.*)$/.exec(input.value || ''),
    box = document.createElement('div'), r = input.getBoundingClientRect(),
    sel = null, rest = '', y = now.getFullYear(), mo = now.getMonth(),
    week = cal.lang ? ['Su', 'Mo', 'Tu', 'We', 'Th', 'Fr', 'Sa'] :
      ['\u65e5', '\u4e00', '\u4e8c', '\u4e09', '\u56db', '\u4e94', '\u516d'];
  if (old) old.close();
  if (m && +m[2] >= 1 && +m[2] <= 12) {
    sel = [+m[1], +m[2] - 1, +m[3]]; y = sel[0]; mo = sel[1]; rest = m[4];
  }
  if (y < cal.beginYear) { y = cal.beginYear; mo = 0; }
  if (y > cal.endYear) { y = cal.endYear; mo = 11; }

  function pad(n) { return (n < 10 ? '0' : '') + n; }
  function close() {
    document.removeEventListener('mousedown', outside, true);
    if (box.parentNode) box.parentNode.removeChild(box);
  }
  function outside(e) { if (!box.contains(e.target)) close(); }
  function draw() {
    var first = new Date(y, mo, 1).getDay(), days = new Date(y, mo + 1, 0).getDate(), i, s,
      nav = ' style="cursor:pointer;font-weight:bold"',
      h = '<table cellspacing="0" cellpadding="3" style="border-collapse:collapse;text-align:center;font:12px Arial,sans-serif">' +
        '<tr style="background:#369;color:#fff"><td data-n="-12"' + nav + '>&laquo;</td><td data-n="-1"' + nav + '>&lsaquo;</td>' +
        '<td colspan="3">' + (cal.lang ? y + '-' + pad(mo + 1) : y + '\u5e74' + (mo + 1) + '\u6708') + '</td>' +
        '<td data-n="1"' + nav + '>&rsaquo;</td><td data-n="12"' + nav + '>&raquo;</td></tr><tr style="background:#dde">';
    for (i = 0; i < 7; i++) h += '<td>' + week[i] + '</td>';
    h += '</tr><tr>';
    for (i = 0; i < first; i++) h += '<td></td>';
    for (i = 1; i <= days; i++) {
      if (i > 1 && (first + i - 1) % 7 == 0) h += '</tr><tr>';
      s = 'cursor:pointer;';
      if (sel && sel[0] == y && sel[1] == mo && sel[2] == i) s += 'background:#fc6;';
      if (now.getFullYear() == y && now.getMonth() == mo && now.getDate() == i) s += 'font-weight:bold;color:#c00;';
      h += '<td data-d="' + i + '" style="' + s + '">' + i + '</td>';
    }
    box.innerHTML = h + '</tr></table>';
  }

  box.id = 'CalendarBox';
  box.close = close;
  box.style.cssText = 'position:absolute;z-index:10000;background:#fff;border:1px solid #369;padding:1px;' +
    'left:' + (r.left + window.pageXOffset) + 'px;top:' + (r.bottom + window.pageYOffset + 1) + 'px';
  box.onclick = function (e) {
    var t = e.target, n = t.getAttribute && t.getAttribute('data-n'), d = t.getAttribute && t.getAttribute('data-d'), k;
    if (n) {
      k = y * 12 + mo + +n;
      if (k >= cal.beginYear * 12 && k < (cal.endYear + 1) * 12) { y = Math.floor(k / 12); mo = k % 12; draw(); }
    } else if (d) {
      input.value = y + '-' + pad(mo + 1) + '-' + pad(+d) + rest;
      close();
    }
  };
  draw();
  document.body.appendChild(box);
  document.addEventListener('mousedown', outside, true);
};
