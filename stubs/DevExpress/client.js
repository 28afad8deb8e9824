/* Stand-in for the commercial DevExpress ASP.NET controls' client script, written from this application's
   callers: one object per control (window[ClientInstanceName or ClientID]) with the client methods the pages
   call; a callback is a postback (__doPostBack) and EndCallback is raised once the page is back. */
if (!window.ASPx) (function () {
    var X = window.ASPx = { byId: {}, pending: [] };
    function el(id) { return document.getElementById(id); }
    function C(kind, id, p, ev) { this.kind = kind; this.id = id; this.p = p; this.ev = ev; }
    var P = C.prototype;

    X.c = function (kind, id, name, p, ev) {
        var c = new C(kind, id, p, ev);
        X.byId[id] = window[name] = c;
        X.pending.push(c);
        if (X.pending.length == 1) {
            if (document.readyState == 'loading') document.addEventListener('DOMContentLoaded', X.fire);
            else setTimeout(X.fire, 0);
        }
    };
    X.get = function (id) { return X.byId[id]; };
    X.fire = function () {
        var list = X.pending; X.pending = [];
        for (var i = 0; i < list.length; i++) {
            var c = list[i];
            c.raise('Init', {});
            if (c.p.endCallback) c.raise('EndCallback', {});
            if (c.p.uploaded) c.raise('FileUploadComplete', c.p.uploaded);
        }
    };

    P.raise = function (name, e) {
        var h = this.ev[name];
        if (typeof h == 'string') h = window[h];
        if (typeof h == 'function') h(this, e);
        return e;
    };
    P.GetMainElement = function () { return el(this.id); };
    P.input = function () { return el(this.id + '_I'); };
    P.inputs = function () { var m = el(this.id); return m ? m.getElementsByTagName('input') : []; };
    P.post = function (arg) { __doPostBack(this.p.uid, arg); };
    P.SetVisible = function (v) {
        var m = el(this.id);
        if (m) m.style.display = v ? (this.kind == 'text' || this.kind == 'combo' || this.kind == 'list' || this.kind == 'check' ? 'inline-block' : '') : 'none';
    };
    P.GetVisible = function () { var m = el(this.id); return !!m && m.style.display != 'none'; };
    P.SetEnabled = function (v) {
        var m = el(this.id); if (!m) return;
        var list = m.tagName == 'INPUT' ? [m] : m.querySelectorAll('input,select');
        for (var i = 0; i < list.length; i++) list[i].disabled = !v;
    };
    P.GetEnabled = function () { var i = this.input() || el(this.id); return !!i && !i.disabled; };
    P.Focus = function () { var i = this.input(); if (i) i.focus(); };
    P.PerformCallback = function (arg) {
        this.raise('BeginCallback', {});
        this.post('CB|' + (arg == null ? '' : arg));
    };

    /* values */
    P.conv = function (v) { return v === '' || v == null ? null : (this.p.numeric ? Number(v) : v); };
    P.checkedInputs = function () {
        var r = [], list = this.inputs();
        for (var i = 0; i < list.length; i++) if (list[i].checked) r.push(list[i]);
        return r;
    };
    P.GetValue = function () {
        var i = this.input();
        switch (this.kind) {
            case 'text': return i && i.value !== '' ? i.value : null;
            case 'combo': return i ? this.conv(i.value) : null;
            case 'check': return !!(i && i.checked);
            case 'list': var s = this.checkedInputs(); return s.length ? this.conv(s[0].value) : null;
            default: return this.GetText();
        }
    };
    P.SetValue = function (v) {
        var i = this.input(), s = v == null ? '' : String(v);
        switch (this.kind) {
            case 'text': if (i) i.value = s; break;
            case 'combo': if (i) i.value = s; break;
            case 'check': if (i) i.checked = !!v; break;
            case 'list': var list = this.inputs(); for (var k = 0; k < list.length; k++) list[k].checked = list[k].value == s; break;
            default: this.SetText(s);
        }
    };
    P.GetText = function () {
        var i = this.input();
        if (this.kind == 'text') return i ? i.value : '';
        if (this.kind == 'combo') return i && i.selectedIndex >= 0 ? i.options[i.selectedIndex].text : '';
        if (this.kind == 'list') { var s = this.GetSelectedItem(); return s ? s.text : ''; }
        var m = el(this.id); return m ? (m.textContent || '') : '';
    };
    P.SetText = function (t) {
        if (this.kind == 'text') { this.SetValue(t); return; }
        var m = el(this.id); if (m) m.textContent = t == null ? '' : t;
    };
    P.GetChecked = function () { return this.GetValue() === true; };
    P.SetChecked = function (v) { this.SetValue(!!v); };
    P.items = function () {
        var r = [];
        if (this.kind == 'combo') {
            var s = this.input(), o = s ? s.options : [];
            for (var i = 0; i < o.length; i++) if (o[i].value !== '' || i > 0) r.push({ text: o[i].text, value: this.conv(o[i].value), el: o[i], on: o[i].selected });
        } else {
            var list = this.inputs();
            for (var k = 0; k < list.length; k++) r.push({ text: list[k].nextSibling ? list[k].nextSibling.textContent : '', value: this.conv(list[k].value), el: list[k], on: list[k].checked });
        }
        for (var n = 0; n < r.length; n++) r[n].index = n;
        return r;
    };
    P.GetItemCount = function () { return this.items().length; };
    P.GetItem = function (i) { return this.items()[i] || null; };
    P.GetSelectedIndex = function () { var r = this.items(); for (var i = 0; i < r.length; i++) if (r[i].on) return i; return -1; };
    P.GetSelectedItem = function () { var i = this.GetSelectedIndex(); return i < 0 ? null : this.items()[i]; };
    P.SetSelectedIndex = function (i) {
        var r = this.items();
        for (var k = 0; k < r.length; k++) { if (this.kind == 'combo') r[k].el.selected = k == i; else r[k].el.checked = k == i; }
    };
    P.GetSelectedValues = function () { var r = [], s = this.checkedInputs(); for (var i = 0; i < s.length; i++) r.push(this.conv(s[i].value)); return r; };

    /* an input of the control changed */
    P.changed = function () {
        var e = {};
        if (this.kind == 'text') this.raise('TextChanged', e);
        if (this.kind == 'check') this.raise('CheckedChanged', e);
        if (this.kind == 'combo' || this.kind == 'list') this.raise('SelectedIndexChanged', e);
        this.raise('ValueChanged', e);
        if (this.p.validation) this.Validate();
        if (this.p.autoPostBack && e.processOnServer !== false) this.post('');
    };

    /* validation */
    P.Validate = function () {
        var v = this.p.validation; if (!v) return true;
        var value = this.GetValue(), text = this.kind == 'check' ? (value ? 'true' : '') : (value == null ? '' : String(this.kind == 'text' ? this.GetText() : value));
        var ok = true, msg = '';
        if (v.required && (text === '' || (this.kind == 'list' && this.GetSelectedIndex() < 0))) { ok = false; msg = v.requiredText || v.errorText; }
        else if (v.expression && text !== '') {
            var m = new RegExp(v.expression).exec(text);
            if (!m || m.index != 0 || m[0].length != text.length) { ok = false; msg = v.expressionText || v.errorText; }
        }
        var e = { isValid: ok, errorText: msg, value: value };
        this.raise('Validation', e);
        this.SetIsValid(e.isValid, e.errorText);
        return e.isValid;
    };
    P.SetIsValid = function (ok, text) {
        this.valid = ok; this.errorText = text || (this.p.validation || {}).errorText || '';
        var err = el(this.id + '_E');
        if (err) { err.style.display = ok ? 'none' : ''; err.textContent = ok ? '' : this.errorText; }
    };
    P.GetIsValid = function () { return this.valid !== false; };
    P.GetErrorText = function () { return this.errorText || ''; };
    P.SetErrorText = function (t) { this.errorText = t; };

    /* validates the editors of a group (or inside an element); updates the group's summaries */
    X.validate = function (group, container) {
        var ok = true, errors = [];
        for (var id in X.byId) {
            var c = X.byId[id], m = el(id);
            if (!c.p.validation || !m || !c.GetVisible()) continue;
            if (container ? !container.contains(m) : (c.p.validation.group || '') != (group || '')) continue;
            if (!c.Validate()) { ok = false; errors.push(c.GetErrorText()); }
        }
        for (var sid in X.byId) {
            var s = X.byId[sid];
            if (s.kind != 'summary' || container || (s.p.group || '') != (group || '') || !el(sid)) continue;
            var ul = el(sid + '_L'); ul.innerHTML = '';
            for (var i = 0; i < errors.length; i++) { var li = document.createElement('li'); li.textContent = errors[i]; ul.appendChild(li); }
            el(sid).style.display = errors.length ? '' : 'none';
        }
        return ok;
    };
    window.ASPxClientEdit = {
        ValidateGroup: function (group) { return X.validate(group); },
        ValidateEditorsInContainer: function (container) { return X.validate(null, container); }
    };

    /* button */
    P.DoClick = function () {
        if (!this.GetEnabled()) return;
        if (this.p.causesValidation && !X.validate(this.p.group)) return;
        var e = this.raise('Click', { processOnServer: true });
        if (e.processOnServer && this.p.autoPostBack) this.post('');
    };

    /* loading panel */
    P.Show = function () { var m = el(this.id); if (m) m.style.display = 'block'; };
    P.Hide = function () { var m = el(this.id); if (m) m.style.display = 'none'; };

    /* upload control */
    P.Upload = function () { var i = this.input(); if (i && i.value) this.post('UPLOAD'); };

    /* grid */
    P.act = function (arg) {
        if (arg == 'UPDATEEDIT' && !X.validate(null, el(this.id))) return;
        this.raise('BeginCallback', {});
        this.post(arg);
    };
    P.AddNewRow = function () { this.act('ADDNEW'); };
    P.StartEditRow = function (i) { this.act('STARTEDIT|' + i); };
    P.DeleteRow = function (i) { this.act('DELETE|' + i); };
    P.UpdateEdit = function () { this.act('UPDATEEDIT'); };
    P.CancelEdit = function () { this.act('CANCELEDIT'); };
    P.ExpandDetailRow = function (i) { this.act('EXPAND|' + i); };
    P.CollapseDetailRow = function (i) { this.act('COLLAPSE|' + i); };
})();
