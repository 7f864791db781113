// MeditateJournalPanel.js: the "Journal Entries" page (MeditateJournalPanel, /12/MediationJournals).
// The app calls window.newJournal(base64 text), window.updateJournal(id, base64 text) and
// window.deleteJournal(id); the page keeps the entries (in the web view's local storage, per user)
// and sends "new_journal", "edit_journal" (journal: base64 of the entry's JSON) and
// "meditate_get_duration" (type 4) to the app.
var Journals = { list: [] };

Journals.key = function () {
	return "cyderio_journals_" + (window.CydeRioApp.userId || 0);
};

Journals.load = function () {
	try { Journals.list = JSON.parse(window.localStorage.getItem(Journals.key()) || "[]"); } catch (e) { Journals.list = []; }
};

Journals.save = function () {
	try { window.localStorage.setItem(Journals.key(), JSON.stringify(Journals.list)); } catch (e) { }
};

// UTF-8 text <-> base64, as the app's Base64Encode / Base64Decode.
Journals.fromBase64 = function (aText) {
	return decodeURIComponent(escape(window.atob(aText)));
};

Journals.toBase64 = function (aText) {
	return window.btoa(unescape(encodeURIComponent(aText)));
};

Journals.formatDate = function (aTime) {
	if (typeof DateFormat !== "undefined" && DateFormat.format) {
		return DateFormat.format.date(new Date(aTime), "MMMM d, yyyy h:mm a");
	}
	return new Date(aTime).toLocaleString();
};

Journals.render = function () {
	var list = document.getElementById("journal_list");
	if (!list) { return; }
	if (Journals.list.length === 0) {
		list.innerHTML = "<li>No journal entries yet.</li>";
		return;
	}
	var html = "";
	for (var i = Journals.list.length - 1; i >= 0; i--) {
		var journal = Journals.list[i];
		var editUrl = window.buttonActionUrl("edit_journal", { id: journal.journal_id, journal: Journals.toBase64(JSON.stringify(journal)) });
		html += "<li><div class=\"journal_date\">" + window.escapeHtml(Journals.formatDate(journal.journal_date)) + "</div>" +
			"<div class=\"journal_text\">" + window.escapeHtml(journal.journal_description) + "</div>" +
			"<a href=\"" + window.escapeHtml(editUrl) + "\">Edit</a></li>";
	}
	list.innerHTML = html;
};

Journals.find = function (aId) {
	for (var i = 0; i < Journals.list.length; i++) {
		if (String(Journals.list[i].journal_id) === String(aId)) { return i; }
	}
	return -1;
};

window.newJournal = function (aBase64Text) {
	var nextId = 1;
	for (var i = 0; i < Journals.list.length; i++) { nextId = Math.max(nextId, Number(Journals.list[i].journal_id) + 1); }
	Journals.list.push({ journal_id: nextId, journal_description: Journals.fromBase64(aBase64Text), journal_date: new Date().getTime() });
	Journals.save();
	Journals.render();
};

window.updateJournal = function (aId, aBase64Text) {
	var index = Journals.find(aId);
	if (index < 0) { return; }
	Journals.list[index].journal_description = Journals.fromBase64(aBase64Text);
	Journals.save();
	Journals.render();
};

window.deleteJournal = function (aId) {
	var index = Journals.find(aId);
	if (index < 0) { return; }
	Journals.list.splice(index, 1);
	Journals.save();
	Journals.render();
};

// The user is known once the app embeds the page (and again after a login).
window.onEmbed = function () {
	Journals.load();
	Journals.render();
};

window.onPageReady(function () {
	var page = document.createElement("div");
	page.className = "journals";
	page.innerHTML = "<h1>Journal Entries</h1>" +
		"<p><a href=\"" + window.escapeHtml(window.buttonActionUrl("new_journal")) + "\">New Journal Entry</a> &middot; " +
		"<a href=\"" + window.escapeHtml(window.buttonActionUrl("meditate_get_duration", { type: 4 })) + "\">Start a timed journal</a></p>" +
		"<ul id=\"journal_list\"></ul>";
	document.body.appendChild(page);
	Journals.load();
	Journals.render();
});
