// MeditatePanel.js: the "Prayer & Meditation" page (MeditatePanel, /12/Meditate).
// Each choice asks the app for a duration ("meditate_get_duration" with its type: 1 scripture,
// 2 my prayers, 3 others' prayers); the app then opens MeditatePlayPanel.
window.onPageReady(function () {
	var choices = [
		{ type: 1, label: "Meditate on Scripture" },
		{ type: 2, label: "Pray for my requests" },
		{ type: 3, label: "Pray for others" }
	];
	var html = "<h1>Prayer &amp; Meditation</h1>" +
		"<p>Take a moment in your day to meditate on scripture, journal your thoughts and pray for others.</p><ul>";
	for (var i = 0; i < choices.length; i++) {
		html += "<li><a href=\"" + window.escapeHtml(window.buttonActionUrl("meditate_get_duration", { type: choices[i].type })) +
			"\">" + choices[i].label + "</a></li>";
	}
	html += "<li><a href=\"internal://12/MediationJournals\">Journal Entries</a></li></ul>";
	var page = document.createElement("div");
	page.className = "meditate";
	page.innerHTML = html;
	document.body.appendChild(page);
});
