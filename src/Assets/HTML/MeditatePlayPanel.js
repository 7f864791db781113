// MeditatePlayPanel.js: the running meditation (MeditatePlayPanel). The app's init script sets
// mType (1 scripture, 2 my prayers, 3 others' prayers, 4 journal), mDuration (minutes) and
// MEDITATION_STREAM_URL. The page counts down, plays the stream, and tells the app:
// "audio_pause" / "audio_play", "close_meditation" (time_elapsed, seconds), "meditation_end" when the
// time is up, and "prayed" (content_id) for a prayer request. The app calls window.end() on back.
var MeditatePlay = { clock: null, audio: null, ended: false };

MeditatePlay.titles = {
	1: "Meditate on Scripture",
	2: "Pray for your requests",
	3: "Pray for others",
	4: "Journal your thoughts"
};

MeditatePlay.stop = function () {
	if (MeditatePlay.clock) { MeditatePlay.clock.stop(); }
	if (MeditatePlay.audio) { MeditatePlay.audio.pause(); }
};

// Back pressed in the app: stop the clock and the stream.
window.end = function () {
	MeditatePlay.ended = true;
	MeditatePlay.stop();
};

window.onClearPagestate = window.end;

window.prayed = function (aContentId) {
	window.buttonAction("prayed", { content_id: aContentId });
};

window.togglePlay = function () {
	var button = document.getElementById("meditate_toggle");
	if (MeditatePlay.clock.interval !== null) {
		MeditatePlay.stop();
		button.textContent = "Play";
		window.buttonAction("audio_pause");
	} else {
		MeditatePlay.clock.resume();
		if (MeditatePlay.audio) { MeditatePlay.audio.play(); }
		button.textContent = "Pause";
		window.buttonAction("audio_play");
	}
};

window.closeMeditation = function () {
	var elapsed = MeditatePlay.clock ? MeditatePlay.clock.elapsedSeconds() : 0;
	window.end();
	window.buttonAction("close_meditation", { time_elapsed: elapsed });
};

window.onPageReady(function () {
	var type = typeof mType !== "undefined" ? mType : 1;
	var minutes = typeof mDuration !== "undefined" ? mDuration : 5;
	var stream = typeof MEDITATION_STREAM_URL !== "undefined" ? MEDITATION_STREAM_URL : "";
	var page = document.createElement("div");
	page.className = "meditateplay";
	page.innerHTML = "<h1>" + window.escapeHtml(MeditatePlay.titles[type] || MeditatePlay.titles[1]) + "</h1>" +
		"<p>" + minutes + (minutes === 1 ? " minute" : " minutes") + "</p>" +
		"<div id=\"meditate_clock\" class=\"timerclock\"></div>" +
		(stream ? "<audio id=\"meditate_audio\" src=\"" + window.escapeHtml(stream) + "\" autoplay></audio>" : "") +
		"<button id=\"meditate_toggle\" onclick=\"window.togglePlay()\">Pause</button>" +
		"<button onclick=\"window.closeMeditation()\">Close</button>";
	document.body.appendChild(page);
	MeditatePlay.audio = document.getElementById("meditate_audio");
	MeditatePlay.clock = new TimerClock(document.getElementById("meditate_clock"), minutes * 60, function () {
		if (MeditatePlay.ended) { return; }
		window.end();
		window.buttonAction("meditation_end");
	});
	if (!MeditatePlay.ended) { MeditatePlay.clock.start(); }
});
