// Stand-in of the CydeRio backend: the in-memory store, seeded from data.json, and each model's JSON in the
// field names and value kinds the app's parsers read (User, Content, CHThread, Badge, StoreItem, ...).
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json.Nodes;

namespace CydeRio.Stub;

/// <summary>Refuses the request: answered as success "false" with this message.</summary>
internal sealed class Fail(string aMessage) : Exception(aMessage);

/// <summary>One request: its parameters, the signed-in user (or null), this server's base URL, the uploaded photo.</summary>
internal sealed record Req(Dictionary<string, string> P, JsonObject Me, string Base, byte[] Photo)
{
	public JsonObject User => Me ?? throw new Fail("Please sign in first.");
	public int Uid => Store.N(User, "user_id");
	public int MeId => Store.N(Me, "user_id");
	public string S(string k, string d = "") => P.TryGetValue(k, out var v) && v != null ? v : d;
	public string Txt(string k) => WebUtility.HtmlDecode(S(k)).Trim();
	public int I(string k, int d = 0) => int.TryParse(S(k), out var v) ? v : d;
	/// <summary>A comma list: "1,2", "(1,2)" or "Faith,Family".</summary>
	public List<string> L(string k) => S(k).Trim('(', ')', '[', ']').Split(',', StringSplitOptions.TrimEntries | StringSplitOptions.RemoveEmptyEntries).ToList();
}

internal sealed partial class Store
{
	static readonly HashSet<string> IMAGES = ["content_image", "user_icon", "user_avatar", "badge_image", "store_icon", "ad_wide", "thread_image"];
	static readonly HashSet<string> HIDDEN = ["bucket", "tags", "actions", "author", "parent", "password", "preferred_tags", "token", "likes", "read", "action_id", "lists"];

	readonly JsonObject mData;
	readonly List<JsonObject> mUsers, mContent, mTags, mActions, mThreads, mBadges, mItems, mNotes, mAds, mIterators = [], mCommitments = [], mLog = [];
	readonly List<string> mBuckets;
	readonly HashSet<(int u, int c, int a)> mDone = [];
	readonly HashSet<(int u, int s)> mBought = [];
	readonly Dictionary<string, (byte[] data, string type)> mFiles = [];
	int mTurn;

	public Store(string aJson)
	{
		mData = JsonNode.Parse(aJson).AsObject();
		List<JsonObject> All(string k) => mData[k].AsArray().Select(n => n.AsObject()).ToList();
		(mUsers, mContent, mTags, mActions, mThreads, mBadges, mItems, mNotes, mAds) =
			(All("users"), All("content"), All("tags"), All("actions"), All("threads"), All("badges"), All("items"), All("notifications"), All("ads"));
		mBuckets = mData["buckets"].AsObject().Select(kv => kv.Key).ToList();
		foreach (var u in mUsers) { u["password"] = Md5(T(u, "password")); u["token"] = Guid.NewGuid().ToString("N"); }
		foreach (var d in mData["completions"].AsArray()) mDone.Add(((int)d[0], (int)d[1], (int)d[2]));
		foreach (var n in mData["files"]["names"].AsArray()) mFiles[(string)n] = (Convert.FromBase64String(T(mData["files"], "png")), "image/png");
	}

	// ---- helpers ----
	public static int N(JsonNode o, string k) => o?[k] is JsonValue v && (v.TryGetValue<int>(out var i) || int.TryParse(v.ToString(), out i)) ? i : 0;
	public static string T(JsonNode o, string k) => o?[k]?.ToString() ?? "";
	static bool Flag(JsonNode o, string k) => o?[k] is JsonValue v && v.TryGetValue<bool>(out var b) && b;
	public static string Md5(string s) => Convert.ToHexStringLower(MD5.HashData(Encoding.UTF8.GetBytes(string.IsNullOrEmpty(s) ? " " : s)));
	static string Now => DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
	static int NextId(IEnumerable<JsonObject> l, string k) => l.Select(x => N(x, k)).DefaultIfEmpty().Max() + 1;
	static JsonObject ById(List<JsonObject> l, string k, int id) => l.FirstOrDefault(x => N(x, k) == id);
	static JsonObject Need(List<JsonObject> l, string k, int id, string what) => ById(l, k, id) ?? throw new Fail(what + " not found.");
	static IEnumerable<int> Ints(JsonNode a) => a?.AsArray().Select(x => (int)x) ?? [];
	static JsonArray Arr<T>(IEnumerable<T> s, Func<T, JsonNode> f) => new(s.Select(f).ToArray());
	static JsonObject One(string k, JsonNode v) => new() { [k] = v };
	static JsonObject Copy(JsonObject o) => new(o.Where(kv => !HIDDEN.Contains(kv.Key)).Select(kv => KeyValuePair.Create(kv.Key, kv.Value?.DeepClone())));
	JsonObject Log(string aKind, JsonObject o) { o["kind"] = aKind; o["date"] = Now; mLog.Add(o); return o; }
	IEnumerable<JsonObject> Logged(string aKind) => mLog.Where(o => T(o, "kind") == aKind);

	/// <summary>One page of rows: page_num from 0, per_page from the request (50 when absent).</summary>
	static JsonArray Page<T>(IEnumerable<T> aRows, Req r, Func<T, JsonNode> f) =>
		Arr(aRows.Skip(Math.Max(0, r.I("page_num")) * Math.Max(1, r.I("per_page", 50))).Take(Math.Max(1, r.I("per_page", 50))), f);

	/// <summary>Turns stored image names into URLs of this server (GET /files/name).</summary>
	public static void Absolute(JsonNode n, string aBase)
	{
		if (n is JsonArray a) foreach (var x in a) Absolute(x, aBase);
		if (n is JsonObject o)
			foreach (var kv in o.ToList())
				if (IMAGES.Contains(kv.Key) && kv.Value?.ToString() is { Length: > 0 } s && !s.Contains("://")) o[kv.Key] = aBase + "files/" + s;
				else Absolute(kv.Value, aBase);
	}

	public (byte[] data, string type)? File(string aName) => mFiles.TryGetValue(aName, out var f) ? f : null;

	/// <summary>The signed-in user: user_id with its password MD5 (user_password) or its token; else null.</summary>
	public JsonObject Auth(Dictionary<string, string> p) =>
		ById(mUsers, "user_id", int.TryParse(p.GetValueOrDefault("user_id"), out var id) ? id : -1) is { } u
		&& (p.GetValueOrDefault("user_password") == T(u, "password") || (p.GetValueOrDefault("token") is { Length: > 0 } t && t == T(u, "token"))) ? u : null;

	// ---- the models ----
	static int Rank(JsonObject u) => N(u, "user_points") / 100 + 1;

	JsonObject UserJson(JsonObject u, bool aSelf = false)
	{
		var o = Copy(u);
		o["user_rank"] = Rank(u);
		o["next_level_points"] = Rank(u) * 100;
		o["user_avatar"] ??= T(u, "user_icon");
		o["dimensions"] ??= new JsonArray();
		o["preferred_tags"] = Arr(Ints(u["preferred_tags"]).Select(id => ById(mTags, "tag_id", id)).Where(t => t != null), t => TagJson(t, u));
		if (aSelf) { o["token"] = T(u, "token"); o["user_token"] = T(u, "token"); o["user_password_md5"] = T(u, "password"); }
		return o;
	}

	JsonObject TagJson(JsonObject t, JsonObject aUser, int aContent = 0)
	{
		var o = Copy(t);
		o["tag_preferred"] = Ints(aUser?["preferred_tags"]).Contains(N(t, "tag_id"));
		if (aContent > 0) o["content_id"] = aContent;
		return o;
	}

	JsonObject ActionJson(int aAction, int aContent, int aUser)
	{
		var o = Copy(ById(mActions, "action_id", aAction) ?? new() { ["action_id"] = aAction, ["action_name"] = "Action" });
		foreach (var k in new[] { "action_button", "action_lang" }) o[k] = T(o, "action_name");
		(o["action_id"], o["content_id"]) = (aAction, aContent);
		o["total_completed"] = mDone.Count(d => d.c == aContent && d.a == aAction);
		o["user_completed"] = mDone.Contains((aUser, aContent, aAction)) ? 1 : 0;
		return o;
	}

	IEnumerable<JsonObject> Children(int aId) => mContent.Where(c => N(c, "parent") == aId).OrderBy(c => N(c, "content_id"));
	IEnumerable<JsonObject> Comments(int aContent) => mThreads.Where(t => N(t, "thread_type") == 2 && N(t, "thread_link") == aContent);
	JsonObject MyIterator(int aUser, int aContent) => mIterators.LastOrDefault(i => N(i, "user_id") == aUser && N(i, "iterator_content_id") == aContent);

	/// <summary>A content as Content(JToken) reads it: aDepth 1 adds children and parents, aFull the commitments.</summary>
	JsonObject ContentJson(JsonObject c, Req r, int aDepth = 1, bool aFull = false)
	{
		int id = N(c, "content_id"), me = r.MeId;
		var o = Copy(c);
		string b = T(c, "bucket");
		o["content_active"] = true;
		o["content_featured"] ??= false;
		o["content_description"] ??= "";
		o["content_social_description"] ??= new string(T(c, "content_description").Take(140).ToArray());
		o["content_num_views"] = N(c, "content_num_views");
		o["content_num_responses"] = Comments(id).Count();
		o["user_commented"] = Comments(id).Any(t => me > 0 && N(t, "user_id") == me) ? "1" : "0";
		o["buckets"] = new JsonArray(new JsonObject { ["bucket_id"] = mBuckets.IndexOf(b) + 1, ["bucket_name"] = b, ["bucket_display"] = T(mData["buckets"], b), ["content_id"] = id });
		o["tags"] = Arr(Ints(c["tags"]).Select(t => ById(mTags, "tag_id", t)).Where(t => t != null), t => TagJson(t, r.Me, id));
		o["actions"] = Arr(Ints(c["actions"]), a => ActionJson(a, id, me));
		if (ById(mUsers, "user_id", N(c, "author")) is { } au) o["author"] = UserJson(au);
		var it = MyIterator(me, id);
		o["iterator_id"] = it == null ? "-1" : T(it, "iterator_id");
		if (it != null) { o["iterator_position"] = N(it, "iterator_position"); o["iterator_total"] = N(it, "iterator_total"); }
		if (aDepth > 0)
		{
			var kids = Children(id).Select(ch => ContentJson(ch, r, 0)).ToList();
			for (int i = 0; i < kids.Count; i++) kids[i]["child_id"] = i; // its place in the track
			o["children"] = Arr(kids, k => k);
			o["parents"] = Arr(mContent.Where(p => N(p, "content_id") == N(c, "parent")), p => ContentJson(p, r, 0));
		}
		if (aFull)
		{
			var all = mCommitments.Where(m => N(m, "commitment_content") == id && N(m, "commitment_status") != 3).ToList();
			o["commitments"] = Arr(all.Where(m => N(m, "user_id") == me), CommitmentJson);
			o["linked_commitments"] = Arr(all.Where(m => N(m, "user_id") != me), CommitmentJson);
		}
		return o;
	}

	/// <summary>A commitment beside its owner's user_* fields (Commitment builds a User from the same object).</summary>
	JsonNode CommitmentJson(JsonObject m)
	{
		var o = UserJson(ById(mUsers, "user_id", N(m, "user_id")));
		foreach (var kv in m) o[kv.Key] = kv.Value?.DeepClone();
		return o;
	}

	JsonObject ThreadJson(JsonObject t, Req r, bool aKids = true)
	{
		var o = Copy(t);
		var likes = Ints(t["likes"]).ToList();
		var kids = mThreads.Where(k => N(k, "thread_parent") == N(t, "thread_id")).ToList();
		o["thread_likes"] = likes.Count;
		o["is_liked"] = likes.Contains(r.MeId) ? 1 : 0;
		o["user"] = UserJson(ById(mUsers, "user_id", N(t, "user_id")));
		o["thread_date_ago"] = $"{(int)(DateTime.Now - DateTime.Parse(T(t, "thread_date"))).TotalDays}d ago";
		o["thread_num_children"] = kids.Count;
		if (aKids) o["children"] = Arr(kids, k => ThreadJson(k, r, false));
		return o;
	}

	/// <summary>A badge with the user's progress (their completions of its action); locked, without progress, until its parent badge is earned.</summary>
	JsonObject BadgeJson(JsonObject b, JsonObject aUser)
	{
		var o = Copy(b);
		o["badge_progress"] = Progress(b, aUser);
		o["badge_completed"] = Earned(b, aUser);
		o["badge_earnedparent"] = Unlocked(b, aUser);
		o["badge_numcompleted"] = mUsers.Count(u => Earned(b, u));
		return o;
	}
	/// <summary>A user message (type 1, badge) on the badge's progress since aBefore.</summary>
	JsonObject BadgeMessage(JsonObject b, JsonObject u, int aBefore)
	{
		var o = BadgeJson(b, u);
		o["badge_pre_progress"] = aBefore;
		return new() { ["message"] = (Earned(b, u) ? "You earned " : "Progress on ") + T(b, "badge_name"), ["message_type"] = 1, ["badge"] = o };
	}
	bool Unlocked(JsonObject b, JsonObject u) => N(b, "parent") == 0 || Earned(ById(mBadges, "badge_id", N(b, "parent")), u);
	bool Earned(JsonObject b, JsonObject u) => Progress(b, u) >= N(b, "badge_goal");
	int Progress(JsonObject b, JsonObject u) => u == null || !Unlocked(b, u) ? 0 : Math.Min(N(b, "badge_goal"), mDone.Count(d => d.u == N(u, "user_id") && d.a == N(b, "action_id")));

	JsonObject ItemJson(JsonObject s, Req r)
	{
		var o = Copy(s);
		o["user_purchased"] = mBought.Contains((r.MeId, N(s, "store_id")));
		o["url_url"] = N(s, "store_type") == 2 ? r.Base + "store/redeem.php" : "";
		if (DateTime.TryParse(T(s, "store_end_date"), out var end)) o["expires_in"] = $"{(int)(end - DateTime.Now).TotalDays} days";
		return o;
	}

	JsonObject IteratorJson(JsonObject i, Req r)
	{
		var o = Copy(i);
		int cid = N(i, "iterator_content_id");
		o["content"] = ContentJson(ById(mContent, "content_id", cid), r);
		if (Children(cid).ElementAtOrDefault(N(i, "iterator_position")) is { } now) o["current_content"] = ContentJson(now, r, 0);
		return o;
	}

	void Notify(int aUser, string aTitle, string aUrl, int aLink, int aType)
	{
		if (ById(mUsers, "user_id", aUser) != null)
			mNotes.Add(new() { ["notification_id"] = NextId(mNotes, "notification_id"), ["user_id"] = aUser, ["notification_title"] = aTitle, ["notification_url"] = aUrl,
				["notification_link"] = aLink, ["notification_type"] = aType, ["notification_date"] = Now, ["read"] = false });
	}
}
