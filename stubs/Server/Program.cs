// Stand-in of the CydeRio backend, which can't be had here: an ASP.NET Core minimal API on a loopback
// address that answers every endpoint the app calls, doing the work on an in-memory store seeded from
// data.json. Paths: the CydeRio_Api.API_* values ("api_" + the name after API_ in lower case + ".php")
// and the custom cyderio_zalvalin/api_*.php files; the server routes on the file name, so any prefix
// works. Requests are form (or multipart) POSTs or GETs; answers are JSON with "success" as the string
// "true"/"false" and "message" on failure. Run alone: dotnet run --project stubs/Server -- --urls http://127.0.0.1:5080
using System.Text.Json.Nodes;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting.Server;
using Microsoft.AspNetCore.Hosting.Server.Features;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;

namespace CydeRio.Stub;

public static class StubServer
{
	public static void Main(string[] args) => Create(args).Run();

	/// <summary>Starts the stand-in on aUrl (e.g. "http://127.0.0.1:0": port 0 picks a free one) and returns it running; its address is <see cref="Address"/>.</summary>
	public static WebApplication Start(string aUrl)
	{
		var app = Create(["--urls", aUrl]);
		app.StartAsync().GetAwaiter().GetResult();
		return app;
	}

	/// <summary>The address the started app listens on, ending in "/", e.g. "http://127.0.0.1:41234/".</summary>
	public static string Address(WebApplication aApp) =>
		aApp.Services.GetRequiredService<IServer>().Features.Get<IServerAddressesFeature>().Addresses.First().TrimEnd('/') + "/";

	public static WebApplication Create(string[] args)
	{
		var builder = WebApplication.CreateSlimBuilder(args);
		builder.Logging.SetMinimumLevel(LogLevel.Warning);
		var app = builder.Build();
		var store = new Store(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "data.json")));
		var routes = store.Routes();
		app.MapGet("/files/{name}", (string name) => store.File(name) is { } f ? Results.Bytes(f.data, f.type) : Results.NotFound());
		app.MapMethods("/{**path}", ["GET", "POST"], async (HttpContext ctx, string path) =>
		{
			var p = ctx.Request.Query.ToDictionary(q => q.Key, q => q.Value.ToString());
			byte[] photo = null;
			if (ctx.Request.HasFormContentType)
			{
				var form = await ctx.Request.ReadFormAsync();
				foreach (var kv in form) p[kv.Key] = kv.Value.ToString();
				if (form.Files["photo"] is { } file) { using var ms = new MemoryStream(); await file.CopyToAsync(ms); photo = ms.ToArray(); }
			}
			string name = (path ?? "").Split('/').Last().ToLowerInvariant(), root = $"{ctx.Request.Scheme}://{ctx.Request.Host}/";
			JsonObject answer;
			lock (store)
			{
				try
				{
					if (!routes.TryGetValue(name, out var handler)) throw new Fail("Unknown endpoint: " + path);
					answer = handler(new Req(p, store.Auth(p), root, photo));
					answer["success"] = "true";
				}
				catch (Exception e) { answer = new JsonObject { ["success"] = "false", ["message"] = e.Message }; }
				Store.Absolute(answer, root);
			}
			return Results.Text(answer.ToJsonString(), "application/json");
		});
		return app;
	}
}
