// Starts the backend stand-in (stubs/Server) on a free loopback port; Use() points the app's backend URLs at it.
// Config is static: a test class using it belongs to the "CydeRio_App" collection, whose tests run one at a time.
using CydeRio.Core;
using CydeRio.Stub;
using Microsoft.AspNetCore.Builder;
using Xunit;

namespace MyZALVALIN.Tests;

public sealed class ServerFixture : IDisposable
{
	public WebApplication Server { get; }
	public string Url { get; }

	public ServerFixture()
	{
		// Port 0 lets the system pick a free port; Address reads back the one actually bound.
		Server = StubServer.Start("http://127.0.0.1:0");
		Url = StubServer.Address(Server);
	}

	public void Use()
	{
		Config.APP_API_LOCATION = Url;
		Config.APP_API_ROOT = Url;
		Config.APP_TRACKING_LOCATION = Url;
	}

	public void Dispose() => Server.StopAsync().GetAwaiter().GetResult();

	/// <summary>Runs a service call and waits for its callback (on the main looper): the value, or the error message.</summary>
	public static (T value, string error) Call<T>(Action<Action<T>, Action<string>> aCall)
	{
		// Continuations never run on the callback's thread when the result is set.
		var done = new TaskCompletionSource<(T, string)>(TaskCreationOptions.RunContinuationsAsynchronously);
		// A null error becomes "", so a failure can never look like success, which is a null
		// error.
		aCall(v => done.TrySetResult((v, null)), e => done.TrySetResult((default, e ?? "")));
		Assert.True(done.Task.Wait(TimeSpan.FromSeconds(15)), "no answer from the backend stand-in");
		return done.Task.Result;
	}

	/// <summary>Services of another session, signed in: the running app keeps its own (a new one takes CydeRio_Services.INSTANCE).</summary>
	public static CydeRio_Services Session(string aEmail, string aPassword)
	{
		var app = CydeRio_Services.INSTANCE;
		try { return SignIn(aEmail, aPassword); } finally { CydeRio_Services.INSTANCE = app; }
	}

	/// <summary>Fresh services for a user signed in with this email and password.</summary>
	public static CydeRio_Services SignIn(string aEmail, string aPassword)
	{
		var services = new CydeRio_Services(new User());
		var (user, error) = Call<User>((ok, err) => services.Login(aEmail, aPassword, u => ok(u), e => err(e)));
		// The error text is the failure message.
		Assert.True(error == null, error);
		return services;
	}
}
