
// TimerClock.js: a countdown shown as "m:ss" in an element; read into every Custom_WebHelper page.
// new TimerClock(element, seconds, onEnd).start(); pause(), resume(), stop(), elapsedSeconds().
function TimerClock(aElement, aSeconds, aOnEnd) {
	this.element = aElement;
	this.total = Math.max(0, Math.round(aSeconds));
	this.elapsed = 0;
	this.onEnd = aOnEnd;
	this.interval = null;
	this.render();
}

TimerClock.format = function (aSeconds) {
	var seconds = Math.max(0, Math.round(aSeconds));
	var rest = seconds % 60;
	return Math.floor(seconds / 60) + ":" + (rest < 10 ? "0" : "") + rest;
};

TimerClock.prototype.render = function () {
	if (this.element) { this.element.textContent = TimerClock.format(this.total - this.elapsed); }
};

TimerClock.prototype.start = function () {
	var clock = this;
	if (clock.interval !== null) { return clock; }
	clock.interval = window.setInterval(function () {
		clock.elapsed++;
		clock.render();
		if (clock.elapsed >= clock.total) {
			clock.stop();
			if (typeof clock.onEnd === "function") { clock.onEnd(); }
		}
	}, 1000);
	return clock;
};

TimerClock.prototype.pause = function () {
	if (this.interval !== null) { window.clearInterval(this.interval); }
	this.interval = null;
	return this;
};

TimerClock.prototype.resume = function () {
	return this.elapsed < this.total ? this.start() : this;
};

TimerClock.prototype.stop = function () {
	return this.pause();
};

TimerClock.prototype.elapsedSeconds = function () {
	return this.elapsed;
};
