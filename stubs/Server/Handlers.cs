// Stand-in of the CydeRio backend: what each endpoint does on the store. Keys are the file names the app asks
// for: "api_" + the CydeRio_Api.API_* name in lower case + ".php", and the custom cyderio_zalvalin/api_*.php.
// Content sort: 0 newest first, 1 oldest first, 2 by name, 3 most viewed and commented. Level: user_rank = points / 100 + 1.
using System.Text.Json.Nodes;

namespace CydeRio.Stub;

internal sealed partial class Store
{
	const StringComparison IC = StringComparison.OrdinalIgnoreCase;

	readonly List<string> mScreensTracked = [];

	public Dictionary<string, Func<Req, JsonObject>> Routes()
	{
		var h = new Dictionary<string, Func<Req, JsonObject>>();
		void Api(string aNames, Func<Req, JsonObject> f) { foreach (var n in aNames.Split(' ')) h[n.EndsWith(".php") ? n.ToLowerInvariant() : "api_" + n + ".php"] = f; }
		JsonObject Self(JsonObject u) => One("user", UserJson(u, true));
		JsonObject Content(JsonObject c, Req r) => One("content", ContentJson(c, r, 1, true));
		JsonObject List(Req r, IEnumerable<JsonObject> src, int? sort = null) => One("content", Page(Sorted(src, sort ?? r.I("sort")), r, c => ContentJson(c, r)));
		JsonObject Mine(List<JsonObject> l, string k, string what, Req r) => Need(l, k, r.I(k), what) is var o && N(o, "user_id") == r.Uid ? o : throw new Fail($"That {what} is not yours.");
		string Said(Req r, string k, string what) => r.Txt(k) is { Length: > 0 } s ? s : throw new Fail("Please write " + what + ".");

		// ---- account ----
		Api("user_login", r => ByEmail(r.S("user_email")) is { } u && Pw(u, r.S("user_password"))
			? Self(u) : throw new Fail("The email or password is incorrect."));
		Api("user_authenticate", r => ById(mUsers, "user_id", r.I("user_authentication_id")) is { } u && (T(u, "token") == r.S("user_token") || Pw(u, r.S("user_password")))
			? Self(u) : throw new Fail("Please sign in again."));
		Api("user_createaccount", r =>
		{
			string email = r.S("user_email").Trim();
			if (!email.Contains('@') || r.S("user_password").Length == 0 || r.Txt("user_firstname").Length == 0) throw new Fail("Please enter your name, email and a password.");
			if (ByEmail(email) != null) throw new Fail("An account with that email already exists.");
			var u = new JsonObject { ["user_id"] = NextId(mUsers, "user_id"), ["user_email"] = email, ["password"] = Md5(r.S("user_password")), ["token"] = Guid.NewGuid().ToString("N"),
				["user_points"] = 0, ["user_coins"] = 0, ["user_datecreated"] = Now, ["user_icon"] = "avatar.png" };
			foreach (var k in new[] { "user_firstname", "user_lastname", "user_dateofbirth", "user_gender", "user_zip" }) u[k] = r.S(k);
			if (JsonNode.Parse(r.S("dimensions", "{}")) is JsonObject dims) u["dimensions"] = Arr(dims, d => new JsonObject { ["dimension_id"] = d.Key, ["value"] = d.Value?.ToString() });
			mUsers.Add(u);
			Notify(N(u, "user_id"), "Welcome to myZALVALIN", "/2/30", 30, 3);
			return Self(u);
		});
		Api("user_updateaccount", r =>
		{
			var u = r.User;
			string email = r.S("user_email", T(u, "user_email")).Trim(), pw = r.S("user_password");
			if (ByEmail(email) is { } other && other != u) throw new Fail("An account with that email already exists.");
			if (pw.Length > 0 && pw != T(u, "password")) u["password"] = Pw(u, r.S("user_old_password")) ? pw : throw new Fail("Your current password is incorrect.");
			u["user_email"] = email;
			foreach (var k in "user_firstname user_lastname user_zip user_replynotifications user_phone user_city user_state user_address user_company".Split(' ')) if (r.P.ContainsKey(k)) u[k] = r.S(k);
			return Self(u);
		});
		Api("user_resetpassword", r => ByEmail(r.S("user_email")) is { } u ? One("message", "We sent reset instructions to " + T(u, "user_email") + ".") : throw new Fail("No account uses that email."));
		Api("user_uploadphotos3 user_uploadphoto", r => { var u = r.User; string f = Save(r, "user" + r.Uid); u["user_icon"] = f; u["user_avatar"] = f; return Self(u); });
		Api("photo_upload", r => { string url = r.Base + "files/" + Save(r, "photo"); return new() { ["large_image"] = url, ["small_image"] = url }; });

		// ---- users ----
		Api("user_get user_getbasic", r => One("user", UserJson(Need(mUsers, "user_id", r.I("load_user_id"), "User"), r.I("load_user_id") == r.MeId)));
		Api("user_listbypreferredtag", r => One("users", Page(mUsers.Where(u => Ints(u["preferred_tags"]).Contains(r.I("tag_id"))).OrderByDescending(u => N(u, "user_points")), r,
			u => { var o = UserJson(u); o["score"] = N(u, "user_points"); return o; })));
		Api("user_synctagsoftype", r =>
		{
			bool OfType(int id) => N(ById(mTags, "tag_id", id), "tag_type") == r.I("tag_type");
			r.User["preferred_tags"] = Arr(Ints(r.User["preferred_tags"]).Where(id => !OfType(id)).Concat(r.L("tags").Select(TagId).Where(OfType)).Distinct(), id => id);
			return Self(r.User);
		});
		Api("user_message", r =>
		{
			var to = Need(mUsers, "user_id", r.I("to"), "User");
			Log("message", new() { ["from"] = r.Uid, ["to"] = N(to, "user_id"), ["message"] = Said(r, "message", "a message") });
			Notify(N(to, "user_id"), T(r.User, "user_firstname") + " sent you a message", "/user/" + r.Uid, r.Uid, 4);
			return One("messages", Logged("message").Count(m => N(m, "to") == N(to, "user_id")));
		});
		Api("user_report", r => Report(r, "user", N(Need(mUsers, "user_id", r.I("reported_user"), "User"), "user_id")));
		Api("user_adddevice user_adddevicenopushwoosh", r =>
		{
			string id = r.S("device_identifier").Length > 0 ? r.S("device_identifier") : throw new Fail("Missing device identifier.");
			mLog.RemoveAll(d => T(d, "kind") == "device" && T(d, "device_identifier") == id);
			var d = Log("device", new() { ["user_id"] = r.MeId });
			foreach (var k in new[] { "device_device_token", "device_type", "device_identifier", "device_offset" }) d[k] = r.S(k);
			return One("devices", Logged("device").Count(x => N(x, "user_id") == r.MeId));
		});

		// ---- config: Config fields under "config", Lang strings under "lang", every tag under "tags" ----
		Api("config_get", r =>
		{
			var cfg = mData["config"].DeepClone().AsObject();
			cfg["S3_IMAGEBUCKET_LOCATION"] = r.Base + "files/";
			return new() { ["config"] = cfg, ["lang"] = mData["lang"].DeepClone(), ["tags"] = Arr(mTags, t => TagJson(t, r.Me)) };
		});

		// ---- content ----
		Api("content_list content_listbytags", r => List(r, Filter(r)));
		Api("content_listbypopularity", r => List(r, Filter(r), 3));
		Api("content_listlive", r => List(r, Filter(r).Where(c => DateTime.TryParse(T(c, "content_date_start"), out var s) && s <= DateTime.Now && !(DateTime.TryParse(T(c, "content_date_end"), out var e) && e < DateTime.Now))));
		Api("content_listbyauthor", r => List(r, Filter(r).Where(c => N(c, "author") == r.I("author", r.MeId))));
		Api("content_listpreferred", r => List(r, Filter(r).Where(c => r.S("and_tags") == "True"
			? Ints(r.User["preferred_tags"]).All(Ints(c["tags"]).Contains) : Ints(r.User["preferred_tags"]).Any(Ints(c["tags"]).Contains))));
		Api("content_listbyuserlist", r => List(r, Filter(r).Where(c => Ints(c["lists"]).Contains(r.I("list_id")))));
		Api("content_listbyiterator", r => List(r, Filter(r).Where(c => MyIterator(r.Uid, N(c, "content_id")) != null)));
		Api("content_listbyaction", r => List(r, Filter(r, false).Where(c => Ints(c["actions"]).Contains(r.I("action_id")))));
		foreach (var (name, done, tags) in new[] { ("complete", true, false), ("uncomplete", false, false), ("completebytags", true, true), ("uncompletebytags", false, true) })
			Api("content_listaction" + name, r => List(r, Filter(r, tags).Where(c => Ints(c["actions"]).Contains(r.I("action_id")) && mDone.Contains((r.Uid, N(c, "content_id"), r.I("action_id"))) == done)));
		Api("content_listcommented", r => List(r, Filter(r).Where(c => Comments(N(c, "content_id")).Any(t => N(t, "user_id") == r.Uid))));
		Api("content_listthreaded", r => List(r, Filter(r).Where(c => Comments(N(c, "content_id")).Any())));
		Api("content_search content_search_buckets", r =>
		{
			string q = Said(r, "search", "something to search for");
			return List(r, Filter(r, false).Where(c => T(c, "content_name").Contains(q, IC) || T(c, "content_description").Contains(q, IC)));
		});
		Api("content_get", r => { var c = Cn(r); c["content_num_views"] = N(c, "content_num_views") + 1; return Content(c, r); });
		Api("content_create", r =>
		{
			string name = Said(r, "content_name", "a title"), bucket = r.L("buckets").FirstOrDefault() ?? "";
			if (!mBuckets.Contains(bucket)) throw new Fail("Unknown bucket: " + bucket);
			var tags = JsonNode.Parse(r.S("tags_by_id", "[]")).AsArray().Select(t => (int)t).Where(t => ById(mTags, "tag_id", t) != null).ToList();
			foreach (var t in JsonNode.Parse(r.S("tags_by_type", "[]")).AsArray().Where(t => T(t, "tag_name").Trim().Length > 0))
			{
				if (TagId(T(t, "tag_name")) == 0) mTags.Add(new() { ["tag_id"] = NextId(mTags, "tag_id"), ["tag_name"] = T(t, "tag_name").Trim(), ["tag_type"] = N(t, "tag_type") });
				tags.Add(TagId(T(t, "tag_name")));
			}
			var c = new JsonObject { ["content_id"] = NextId(mContent, "content_id"), ["bucket"] = bucket, ["content_name"] = name, ["content_description"] = r.Txt("content_description"),
				["content_date"] = Now, ["author"] = r.Uid, ["tags"] = Arr(tags.Distinct(), t => t), ["actions"] = Arr(r.L("actions").Select(int.Parse), a => a) };
			foreach (var k in new[] { "content_social_description", "content_image", "content_icon" }) if (r.S(k).Length > 0) c[k] = r.S(k);
			mContent.Add(c);
			return Content(c, r);
		});
		Api("content_delete", r =>
		{
			var c = Cn(r);
			mContent.Remove(N(c, "author") == r.Uid ? c : throw new Fail("Only its author can delete this."));
			return new();
		});
		Api("content_report", r => Report(r, "content", N(Cn(r), "content_id")));

		// ---- actions: completing one earns its points and coins, undoing it takes them back ----
		foreach (var done in new[] { true, false })
			Api(done ? "action_complete" : "action_uncomplete", r =>
			{
				var (u, c, aid) = (r.User, Cn(r), r.I("action_id"));
				int cid = N(c, "content_id"), sign = done ? 1 : -1;
				if (!Ints(c["actions"]).Contains(aid)) throw new Fail("This content has no such action.");
				var before = mBadges.ToDictionary(b => b, b => Progress(b, u));
				bool changed = done ? mDone.Add((r.Uid, cid, aid)) : mDone.Remove((r.Uid, cid, aid));
				int xp = changed ? sign * N(ById(mActions, "action_id", aid), "action_xpreward") : 0, coins = changed ? sign * N(ById(mActions, "action_id", aid), "action_coinreward") : 0;
				u["user_points"] = Math.Max(0, N(u, "user_points") + xp);
				u["user_coins"] = Math.Max(0, N(u, "user_coins") + coins);
				var o = ActionJson(aid, cid, r.Uid);
				return new() { ["total_completed"] = N(o, "total_completed"), ["user_completed"] = N(o, "user_completed"), ["xp_reward"] = xp, ["coin_reward"] = coins, ["user"] = UserJson(u, true),
					["activities"] = Arr(changed ? [aid] : Array.Empty<int>(), a => new JsonObject { ["action_id"] = a, ["content_id"] = cid }),
					["messages"] = Arr(mBadges.Where(b => Progress(b, u) > before[b]), b => BadgeMessage(b, u, before[b])) };
			});

		// ---- iterators: a user's place in a track (its children) ----
		JsonObject It(JsonObject i, Req r) => One("iterator", IteratorJson(i, r));
		Api("iterator_create", r =>
		{
			int cid = N(Cn(r), "content_id");
			if (MyIterator(r.Uid, cid) is { } old) return It(old, r);
			var i = new JsonObject { ["iterator_id"] = NextId(mIterators, "iterator_id"), ["user_id"] = r.Uid, ["iterator_owner_id"] = r.Uid, ["iterator_content_id"] = cid,
				["iterator_type"] = r.I("type_id", 1), ["iterator_state"] = r.I("state", 1), ["iterator_position"] = 0, ["iterator_total"] = Children(cid).Count(),
				["iterator_startdate"] = Now, ["iterator_laststep"] = Now, ["iterator_active"] = true, ["iterator_complete"] = false };
			mIterators.Add(i);
			return It(i, r);
		});
		Api("iterator_get", r => It(Mine(mIterators, "iterator_id", "track", r), r));
		Api("iterator_increment iterator_setposition", r =>
		{
			var i = Mine(mIterators, "iterator_id", "track", r);
			int total = N(i, "iterator_total"), p = Math.Clamp(r.P.ContainsKey("iterator_position") ? r.I("iterator_position") : N(i, "iterator_position") + 1, 0, total);
			bool complete = p >= total && r.S("auto_complete") != "false", stepped = p > N(i, "iterator_position");
			(i["iterator_position"], i["iterator_laststep"], i["iterator_complete"], i["iterator_active"]) = (p, Now, complete, !complete);
			var o = It(i, r);
			o["messages"] = stepped ? new JsonArray(new JsonObject { ["message"] = complete ? "Completed!" : "Day Completed!", ["message_type"] = 2, ["iterator"] = IteratorJson(i, r) }) : new JsonArray();
			return o;
		});
		Api("iterator_remove", r => { mIterators.Remove(Mine(mIterators, "iterator_id", "track", r)); return new(); });

		// ---- threads (comments): the top level of a link, newest first or most liked (sort 1) ----
		IEnumerable<JsonObject> Top(Req r) => mThreads.Where(t => N(t, "thread_type") == r.I("thread_type") && N(t, "thread_link") == r.I("thread_link")
			&& N(t, "thread_parent") == 0 && (r.I("thread_filter") == 0 || N(t, "thread_filter") == r.I("thread_filter")));
		JsonObject Threads(Req r, IEnumerable<JsonObject> src, bool liked = false) => One("threads", Page(src.OrderByDescending(t => liked ? Ints(t["likes"]).Count() : 0)
			.ThenByDescending(t => N(t, "thread_id")), r, t => ThreadJson(t, r)));
		Api("thread_list", r => Threads(r, Top(r), r.I("sort") == 1));
		Api("thread_listpopularity", r => Threads(r, Top(r), true));
		Api("thread_listuserbytype", r => Threads(r, Top(r).Where(t => N(t, "user_id") == r.Uid)));
		Api("thread_listbyparent", r => One("threads", Page(mThreads.Where(t => N(t, "thread_parent") == r.I("thread_parent")), r, t => ThreadJson(t, r))));
		Api("thread_get", r => One("threads", Arr(mThreads.Where(t => N(t, "thread_id") == r.I("thread_id")), t => ThreadJson(t, r))));
		Api("thread_add", r =>
		{
			int link = r.I("thread_link"), parent = r.I("thread_parent"), type = r.I("thread_type");
			var c = type == 2 ? Need(mContent, "content_id", link, "Content") : null;
			var up = parent > 0 ? Need(mThreads, "thread_id", parent, "Comment") : null;
			var t = new JsonObject { ["thread_id"] = NextId(mThreads, "thread_id"), ["user_id"] = r.Uid, ["thread_type"] = type, ["thread_link"] = link, ["thread_filter"] = r.I("thread_filter"),
				["thread_parent"] = parent, ["thread_description"] = Said(r, "thread_description", "a comment"), ["thread_image"] = r.S("thread_image"), ["thread_date"] = Now, ["likes"] = new JsonArray() };
			mThreads.Add(t);
			int to = up != null ? N(up, "user_id") : N(c, "author");
			if (to != r.Uid) Notify(to, T(r.User, "user_firstname") + " replied to you", "/2/" + link, link, 1);
			return One("thread", ThreadJson(t, r));
		});
		Api("thread_update", r =>
		{
			var t = Mine(mThreads, "thread_id", "comment", r);
			(t["thread_description"], t["thread_image"]) = (Said(r, "thread_description", "a comment"), r.S("thread_image", T(t, "thread_image")));
			return One("thread", ThreadJson(t, r));
		});
		Api("thread_delete", r =>
		{
			var t = Mine(mThreads, "thread_id", "comment", r);
			return One("deleted", mThreads.RemoveAll(k => k == t || N(k, "thread_parent") == N(t, "thread_id")));
		});
		foreach (var on in new[] { true, false })
			Api(on ? "thread_like" : "thread_dislike", r =>
			{
				var t = Need(mThreads, "thread_id", r.I("thread_id"), "Comment");
				var likes = Ints(t["likes"]).Where(x => x != r.Uid).Concat(on ? [r.Uid] : []).ToList();
				t["likes"] = Arr(likes, x => x);
				return new() { ["thread_likes"] = likes.Count, ["is_liked"] = on ? 1 : 0 };
			});

		// ---- badges ----
		Api("badge_get", r => One("badge", BadgeJson(Need(mBadges, "badge_id", r.I("badge_id"), "Badge"), r.Me)));
		Api("badge_list", r => One("badges", Page(mBadges, r, b => BadgeJson(b, r.Me))));

		// ---- store and ads: a purchase needs the item's level and coins, and takes the coins ----
		JsonObject Items(Req r, IEnumerable<JsonObject> src) => One("items", Arr(src, s => ItemJson(s, r)));
		Api("store_listitems", r => Items(r, mItems));
		Api("store_listexpiringitems", r => Items(r, mItems.Where(s => DateTime.TryParse(T(s, "store_end_date"), out var e) && e > DateTime.Now).OrderBy(s => T(s, "store_end_date"))));
		Api("store_listuser", r => Items(r, mItems.Where(s => mBought.Contains((r.Uid, N(s, "store_id"))))));
		Api("store_get", r => One("item", ItemJson(Need(mItems, "store_id", r.I("store_id"), "Item"), r)));
		Api("store_purchaseitem", r =>
		{
			var (u, s) = (r.User, Need(mItems, "store_id", r.I("store_id"), "Item"));
			int price = N(s, "store_coins"), level = N(s, "store_min_level");
			if (mBought.Contains((r.Uid, N(s, "store_id")))) throw new Fail("You already own " + T(s, "store_name") + ".");
			if (Rank(u) < level) throw new Fail($"Reach level {level} to unlock {T(s, "store_name")}.");
			if (N(u, "user_coins") < price) throw new Fail($"You need {price} coins; you have {N(u, "user_coins")}.");
			u["user_coins"] = N(u, "user_coins") - price;
			mBought.Add((r.Uid, N(s, "store_id")));
			return new() { ["item"] = ItemJson(s, r), ["user"] = UserJson(u, true), ["xp_reward"] = 0, ["coin_reward"] = -price, ["activities"] = new JsonArray() };
		});
		Api("omni_postback_apps.php", r => { mScreensTracked.Add(r.S("screenname")); return One("tracked", mScreensTracked.Count); });
		Api("redeem.php", r => mBought.Contains((r.Uid, r.I("store_id"))) ? One("message", $"Your code: ZAL-{r.I("store_id")}-{r.Uid}") : throw new Fail("Purchase this item first."));
		Api("ad_get", r => mAds.Count == 0 ? new() : One("ad", Copy(mAds[mTurn++ % mAds.Count])));

		// ---- notifications ----
		IEnumerable<JsonObject> Notes(Req r) => mNotes.Where(n => N(n, "user_id") == r.Uid);
		JsonObject Unread(Req r) => One("count", Notes(r).Count(n => !Flag(n, "read")));
		Api("notifications_list", r => One("notifications", Page(Notes(r).Reverse(), r, n => { var o = Copy(n); o["notification_is_read"] = Flag(n, "read"); return o; })));
		Api("notifications_count", Unread);
		Api("notifications_markasread", r => { Mine(mNotes, "notification_id", "notification", r)["read"] = true; return Unread(r); });
		Api("notifications_deleteuser", r => One("deleted", mNotes.RemoveAll(n => N(n, "user_id") == r.Uid)));

		// ---- custom cyderio_zalvalin endpoints ----
		Api("api_home_get.php", r =>
		{
			var latest = mContent.OrderByDescending(c => T(c, "content_date")).ToList();
			var weekly = new[] { "DailyDevotional", "ZALVALINDailyDevotional" }.Select(b => latest.FirstOrDefault(c => T(c, "bucket") == b)).Where(c => c != null)
				.Concat(latest.Where(c => T(c, "bucket") == "Tracks")).Concat(latest.Where(c => T(c, "bucket") == "LiveEvent").Take(1));
			var o = new JsonObject { ["rotator_content"] = Arr(latest.Where(c => Flag(c, "content_featured")), c => ContentJson(c, r)), ["weekly_content"] = Arr(weekly, c => ContentJson(c, r)),
				["badges"] = Arr(mBadges.Where(b => Unlocked(b, r.Me)), b => BadgeJson(b, r.Me)) };
			if (mAds.Count > 0) o["ad"] = Copy(mAds[mTurn++ % mAds.Count]);
			return o;
		});
		Api("api_meditation_track.php", r =>
		{
			Log("meditation", new() { ["user_id"] = r.Uid, ["duration"] = r.I("duration"), ["type"] = r.S("type") });
			r.User["last_meditate_date"] = Now;
			return new() { ["last_meditate_date"] = Now, ["total_duration"] = Logged("meditation").Where(m => N(m, "user_id") == r.Uid).Sum(m => N(m, "duration")) };
		});
		Api("api_content_getRandom.php", r => mContent.Where(c => Ints(c["tags"]).Contains(TagId(r.S("tag")))).ToList() is { Count: > 0 } pool ? Content(pool[mTurn++ % pool.Count], r) : new());
		Api("api_journal_add.php", r => One("journal", Log("journal", new() { ["journal_id"] = Logged("journal").Count() + 1, ["user_id"] = r.Uid, ["journal_content"] = r.I("journal_content"),
			["journal_type"] = r.I("journal_type"), ["journal_description"] = Said(r, "journal_description", "your journal entry") }).DeepClone()));
		Api("api_commitment_add.php", r =>
		{
			var m = new JsonObject { ["commitment_id"] = NextId(mCommitments, "commitment_id"), ["user_id"] = r.Uid, ["commitment_status"] = 1, ["commitment_date"] = Now,
				["commitment_content"] = N(Cn(r), "content_id"), ["commitment_description"] = Said(r, "commitment_description", "your commitment") };
			mCommitments.Add(m);
			return One("commitment", CommitmentJson(m));
		});
		Api("api_commitment_update.php api_commitment_changeStatus.php", r =>
		{
			var m = Mine(mCommitments, "commitment_id", "commitment", r);
			if (r.P.ContainsKey("commitment_status")) m["commitment_status"] = r.I("commitment_status") is >= 1 and <= 3 and var s ? s : throw new Fail("Unknown status.");
			else m["commitment_description"] = Said(r, "commitment_description", "your commitment");
			return One("commitment", CommitmentJson(m));
		});
		Api("api_commitment_list.php", r => One("commitments", Arr(mCommitments.Where(m => N(m, "user_id") == r.Uid && N(m, "commitment_status") != 3
			&& (r.I("content_id") == 0 || N(m, "commitment_content") == r.I("content_id"))), CommitmentJson)));
		return h;
	}

	/// <summary>The password, plain or as its MD5 (Config.ENCRYPTPASSWORD, User.PasswordMD5), is the user's.</summary>
	static bool Pw(JsonObject u, string s) => s == T(u, "password") || Md5(s) == T(u, "password");
	JsonObject Cn(Req r) => Need(mContent, "content_id", r.I("content_id"), "Content");
	JsonObject ByEmail(string aEmail) => mUsers.FirstOrDefault(u => T(u, "user_email").Equals(aEmail.Trim(), IC));
	int TagId(string s) => int.TryParse(s, out var i) ? i : N(mTags.FirstOrDefault(t => T(t, "tag_name").Equals(s.Trim(), IC)), "tag_id");

	/// <summary>Live content in the requested buckets having any of the requested tags (names or ids).</summary>
	IEnumerable<JsonObject> Filter(Req r, bool aTags = true)
	{
		var (buckets, tags) = (r.L("buckets"), aTags ? r.L("tags").Select(TagId).ToList() : []);
		return mContent.Where(c => (buckets.Count == 0 || buckets.Contains(T(c, "bucket"), StringComparer.OrdinalIgnoreCase)) && (tags.Count == 0 || tags.Any(Ints(c["tags"]).Contains)));
	}

	IEnumerable<JsonObject> Sorted(IEnumerable<JsonObject> src, int aSort) => aSort switch
	{
		1 => src.OrderBy(c => T(c, "content_date")).ThenBy(c => N(c, "content_id")),
		2 => src.OrderBy(c => T(c, "content_name")),
		3 => src.OrderByDescending(c => N(c, "content_num_views") + Comments(N(c, "content_id")).Count()).ThenByDescending(c => T(c, "content_date")),
		_ => src.OrderByDescending(c => T(c, "content_date")).ThenByDescending(c => N(c, "content_id")),
	};

	JsonObject Report(Req r, string aKind, int aId) =>
		One("reports", Log("report", new() { ["of"] = aKind + aId, ["by"] = r.Uid, ["type"] = r.S("reported_type") }) is var x ? Logged("report").Count(o => T(o, "of") == T(x, "of")) : 0);

	/// <summary>Keeps the uploaded photo (multipart field "photo") under a new name, served by GET /files/name.</summary>
	string Save(Req r, string aPrefix)
	{
		string name = r.Photo is { Length: > 0 } ? $"{aPrefix}_{mFiles.Count + 1}.jpg" : throw new Fail("No photo was sent.");
		mFiles[name] = (r.Photo, "image/jpeg");
		return name;
	}
}
