
// Project.js: the helpers every page built by Custom_WebHelper shares, and the window.* functions
// the app evaluates in any page (BaseActivity, BaseFragment, CydeRioWebClient).
// (The empty first line ends the source-map comment that progressbar.min.js, read just before, ends with.)

// jquery-dateFormat.min.js ends with "jQuery.format = DateFormat.format;": give it an object to write to
// when the page has no jQuery, so the scripts read after it still run.
if (typeof window.jQuery === "undefined") { window.jQuery = {}; }

// BaseActivity evaluates "if (mPage != null && mPage.showSpinner != null) ..." in every page.
if (typeof window.mPage === "undefined") { window.mPage = null; }

window.CydeRioApp = { location: "", userId: 0, token: "", stylesheet: "", user: null };

// Every message to the app is a navigation that its WebViewClient intercepts.
window.openUrl = function (aUrl) {
	window.location.href = aUrl;
};

// Sends "cyderio_response://<message>" to the app; the message is "command?&key=value&...".
window.sendCyderioMessage = function (aMessage) {
	window.openUrl("cyderio_response://" + aMessage);
};

// "cyderio_response://<command>?&k=v&..."; the "?&" keeps the first pair away from the scheme when the
// app parses the whole URL as a query string.
window.cyderioUrl = function (aCommand, aParams) {
	var url = "cyderio_response://" + aCommand + "?";
	for (var key in (aParams || {})) {
		if (aParams.hasOwnProperty(key) && aParams[key] !== null && aParams[key] !== undefined) {
			url += "&" + encodeURIComponent(key) + "=" + encodeURIComponent(String(aParams[key]));
		}
	}
	return url;
};

// "cyderio_response://button_action?&action=<action>&..." (the panels' ButtonActionReceived).
window.buttonActionUrl = function (aAction, aParams) {
	var params = { action: aAction };
	for (var key in (aParams || {})) {
		if (aParams.hasOwnProperty(key)) { params[key] = aParams[key]; }
	}
	return window.cyderioUrl("button_action", params);
};

window.buttonAction = function (aAction, aParams) {
	window.openUrl(window.buttonActionUrl(aAction, aParams));
};

// "internal://<path>": the app navigates to "/<path>" (e.g. "12/MediationJournals", "2/<contentId>").
window.navigateInternal = function (aPath) {
	window.openUrl("internal://" + aPath);
};

window.escapeHtml = function (aText) {
	return String(aText === null || aText === undefined ? "" : aText)
		.replace(/&/g, "&amp;").replace(/</g, "&lt;").replace(/>/g, "&gt;")
		.replace(/"/g, "&quot;").replace(/'/g, "&#39;");
};

// Text the server sent HTML-encoded ("&amp;", "&#39;"), as plain text.
window.decodeHtml = function (aText) {
	var area = document.createElement("textarea");
	area.innerHTML = String(aText === null || aText === undefined ? "" : aText);
	return area.value;
};

// Runs aFunction once the body exists (the page's init script runs in the head).
window.onPageReady = function (aFunction) {
	if (document.readyState === "loading") {
		document.addEventListener("DOMContentLoaded", aFunction);
	} else {
		aFunction();
	}
};

// CydeRioWebClient calls embed(location, userId, token, stylesheet) once the page has loaded.
window.embed = function (aLocation, aUserId, aToken, aStylesheet) {
	window.CydeRioApp.location = aLocation;
	window.CydeRioApp.userId = aUserId;
	window.CydeRioApp.token = aToken;
	window.CydeRioApp.stylesheet = aStylesheet;
	if (typeof window.onEmbed === "function") { window.onEmbed(window.CydeRioApp); }
};

// After a login the app calls setAppUser(<user json>) then reembed().
window.setAppUser = function (aUser) {
	window.CydeRioApp.user = aUser;
	if (aUser && aUser.user_id !== undefined) { window.CydeRioApp.userId = aUser.user_id; }
	if (aUser && aUser.user_token !== undefined) { window.CydeRioApp.token = aUser.user_token; }
};

window.reembed = function () {
	var app = window.CydeRioApp;
	window.embed(app.location, app.userId, app.token, app.stylesheet);
};

// Called when the web view is torn down: stop what the page runs and forget the saved page state.
window.shouldClearPagestate = function () {
	if (typeof window.onClearPagestate === "function") { window.onClearPagestate(); }
	try { window.sessionStorage.clear(); } catch (e) { }
};

// Called when the app goes to the background.
window.pauseYoutubes = function () {
	var media = document.querySelectorAll("audio, video");
	for (var i = 0; i < media.length; i++) { media[i].pause(); }
};
