// ContentPage.js: a content card (CustomContentPanel and its fragments, /2/<contentId>).
// The app's init script runs "var mContent = new Content(); mContent.initialize(<content json>)".
// The page shows the title, the description and a button per action of the content, each sending
// "button_action" to the app: "iPrayed" (action 8), "focus5" (action 12), "PraiseReport" (action 13),
// "ContinueIterator" (content with an iterator_id) or "StartIterator" (a track: children or action 7).
// The app calls updatePrayerButtons(iconUrl, total) and window.praiseReport(text).
function Content() {
	this.data = {};
}

Content.prototype.initialize = function (aData) {
	this.data = aData || {};
	var content = this;
	window.onPageReady(function () { content.render(); });
};

Content.prototype.action = function (aId) {
	var actions = this.data.actions || [];
	for (var i = 0; i < actions.length; i++) {
		if (String(actions[i].action_id) === String(aId)) { return actions[i]; }
	}
	return null;
};

Content.prototype.button = function (aAction, aLabel) {
	return "<button onclick=\"window.buttonAction('" + aAction + "')\">" + window.escapeHtml(aLabel) + "</button>";
};

Content.prototype.render = function () {
	var data = this.data;
	var html = "<h1 class=\"webviewtitle\">" + window.escapeHtml(data.content_name) + "</h1>" +
		"<div class=\"content_description\">" + (data.content_description || "") + "</div><div class=\"content_actions\">";

	var pray = this.action(8);
	if (pray) {
		html += "<button id=\"prayer_button\" onclick=\"window.buttonAction('iPrayed')\"><img id=\"prayer_icon\" alt=\"\"> " +
			"I prayed (<span id=\"prayer_count\">" +
			window.escapeHtml(pray.total_completed || "0") + "</span>)</button>";
	}
	if (this.action(12)) { html += this.button("focus5", "Focus 5"); }
	if (this.action(13)) { html += this.button("PraiseReport", "Add a Praise Report"); }

	var hasIterator = data.iterator_id !== undefined && data.iterator_id !== null && String(data.iterator_id) !== "" && String(data.iterator_id) !== "0";
	var isTrack = (data.children && data.children.length > 0) || this.action(7) !== null;
	if (hasIterator) {
		html += this.button("ContinueIterator", "Continue");
	} else if (isTrack) {
		html += this.button("StartIterator", "Start");
	}
	html += "</div><ul id=\"praise_reports\"></ul><div id=\"commitments\"></div>";

	var page = document.createElement("div");
	page.className = "content_page";
	page.innerHTML = html;
	document.body.appendChild(page);
};

// The pray action changed: its icon and how many prayed.
window.updatePrayerButtons = function (aIconUrl, aTotal) {
	var icon = document.getElementById("prayer_icon");
	if (icon) { icon.src = aIconUrl; }
	var count = document.getElementById("prayer_count");
	if (count) { count.textContent = aTotal; }
};

// A praise report was added.
window.praiseReport = function (aText) {
	var list = document.getElementById("praise_reports");
	if (!list) { return; }
	var item = document.createElement("li");
	item.textContent = aText;
	list.appendChild(item);
};
