// CydeRio_Commitments.js: the commitments of a content card (CustomContentPanel).
// The app calls setContentCommitments(list, userId, token, addIconUrl) and
// setLinkedCommitments(list, userId, token, addIconUrl) once the page has loaded, then
// addCommitment(commitment), updateCommitment(commitment, id), deleteCommitment(id) and
// completeCommitment(id). The page sends "button_action" with "create_commitment", and with
// "edit_commitment" (id) for the person's own commitments.
var Commitments = { content: [], linked: [], userId: 0, addIcon: "" };

Commitments.container = function () {
	var box = document.getElementById("commitments");
	if (!box) {
		box = document.createElement("div");
		box.id = "commitments";
		document.body.appendChild(box);
	}
	return box;
};

Commitments.item = function (aCommitment) {
	var author = ((aCommitment.user_firstname || "") + " " + (aCommitment.user_lastname || "")).trim();
	var done = String(aCommitment.commitment_status) === "2";
	var html = "<li class=\"commitment" + (done ? " commitment_done" : "") + "\">" +
		window.escapeHtml(window.decodeHtml(aCommitment.commitment_description)) +
		(author ? " <span class=\"commitment_author\">(" + window.escapeHtml(window.decodeHtml(author)) + ")</span>" : "") +
		(done ? " <span class=\"commitment_status\">Completed</span>" : "");
	if (String(aCommitment.user_id) === String(Commitments.userId)) {
		html += " <a href=\"" + window.escapeHtml(window.buttonActionUrl("edit_commitment", { id: aCommitment.commitment_id })) + "\">Options</a>";
	}
	return html + "</li>";
};

Commitments.list = function (aList) {
	var html = "";
	for (var i = 0; i < aList.length; i++) {
		if (String(aList[i].commitment_status) !== "3") { html += Commitments.item(aList[i]); }
	}
	return html || "<li>None yet.</li>";
};

Commitments.render = function () {
	var html = "<h2>Commitments</h2><ul>" + Commitments.list(Commitments.content) + "</ul>" +
		"<a href=\"" + window.escapeHtml(window.buttonActionUrl("create_commitment")) + "\">" +
		(Commitments.addIcon ? "<img class=\"commitment_add\" src=\"" + window.escapeHtml(Commitments.addIcon) + "\" alt=\"\"> " : "") +
		"Add a commitment</a>";
	if (Commitments.linked.length > 0) {
		html += "<h2>Linked commitments</h2><ul>" + Commitments.list(Commitments.linked) + "</ul>";
	}
	Commitments.container().innerHTML = html;
};

Commitments.each = function (aId, aFunction) {
	var lists = [Commitments.content, Commitments.linked];
	for (var l = 0; l < lists.length; l++) {
		for (var i = lists[l].length - 1; i >= 0; i--) {
			if (String(lists[l][i].commitment_id) === String(aId)) { aFunction(lists[l], i); }
		}
	}
};

window.setContentCommitments = function (aList, aUserId, aToken, aAddIconUrl) {
	Commitments.content = aList || [];
	Commitments.userId = aUserId;
	Commitments.addIcon = aAddIconUrl || "";
	Commitments.render();
};

window.setLinkedCommitments = function (aList, aUserId, aToken, aAddIconUrl) {
	Commitments.linked = aList || [];
	Commitments.userId = aUserId;
	Commitments.addIcon = aAddIconUrl || Commitments.addIcon;
	Commitments.render();
};

window.addCommitment = function (aCommitment) {
	if (!aCommitment) { return; }
	Commitments.content.push(aCommitment);
	Commitments.render();
};

window.updateCommitment = function (aCommitment, aId) {
	Commitments.each(aId, function (aList, aIndex) {
		aList[aIndex].commitment_description = aCommitment ? aCommitment.commitment_description : aList[aIndex].commitment_description;
	});
	Commitments.render();
};

window.deleteCommitment = function (aId) {
	Commitments.each(aId, function (aList, aIndex) { aList.splice(aIndex, 1); });
	Commitments.render();
};

window.completeCommitment = function (aId) {
	Commitments.each(aId, function (aList, aIndex) { aList[aIndex].commitment_status = 2; });
	Commitments.render();
};
