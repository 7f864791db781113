// A job test's start: the backend stand-in on a free loopback port, the app freshly installed on the
// phone stand-in and launched from its MainLauncher (SplashActivity), as a person would open it.
using CydeRio.Core;
using StandIn.Device;
using Xunit;

namespace MyZALVALIN.Tests;

/// <summary>
/// One shared xUnit collection keeps these tests from running in parallel, since Phone.Current and
/// CydeRio_App.savedUser are static.
/// </summary>
[Collection("CydeRio_App")]
public abstract class AppTest : IDisposable
{
	protected readonly ServerFixture Backend = new ServerFixture();
	protected static Phone Phone => Phone.Current;

	protected AppTest()
	{
		Phone.Reset();
		// Clearing this first keeps the app from starting signed in as a previous test's user.
		CydeRio_App.savedUser = null;
		// Use comes before Start, so the app's first home request already goes to this test's
		// backend.
		Backend.Use();
		Phone.Start(typeof(BrateLin.ProjectMainActivity).Assembly);
		Phone.Settle();
		See("Journal, Pray and Read Scripture"); // home is built from the backend's answer: its rows take taps
	}

	/// <summary>Waits until the screen shows the text; fails with the screen otherwise.</summary>
	protected static void See(string aText, int aTimeoutMs = 10000) =>
		Assert.True(Phone.WaitForText(aText, aTimeoutMs), "not on screen: " + aText + "\n" + Phone.Screen());

	/// <summary>Signs in from the side menu's Login (shown while signed out) with the email and password.</summary>
	protected static void SignIn(string aEmail, string aPassword)
	{
		Phone.Tap("Menu");
		Phone.Tap("Login");
		Phone.Type("Email or username", aEmail);
		Phone.Type("Password", aPassword);
		Phone.Tap("Log in");
	}

	/// <summary>Opens the seeded track's card from the Tracks tab, once its row is drawn.</summary>
	protected static void OpenTrack()
	{
		Phone.Tap("Tracks");
		See("initiativesrowbase_nameTV TextView \"Foundations of Faith\"");
		Phone.Tap("Foundations of Faith");
	}

	/// <summary>Opens the seeded track's card and starts the track: its first step shows.</summary>
	protected static void StartTrack()
	{
		OpenTrack();
		See("Comments (0)");
		Phone.OpenUrl("cyderio_response://button_action?&action=StartIterator");
		See("Step 1: Grace");
	}

	/// <summary>Hands the phone's picker a one-pixel PNG for its next pick.</summary>
	protected static void QueuePhoto()
	{
		var photo = Path.Combine(Path.GetTempPath(), "photo-" + Guid.NewGuid() + ".png");
		File.WriteAllBytes(photo, Convert.FromBase64String("iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAYAAAAfFcSJAAAADUlEQVR42mNk+M9QDwADhgGAWjR9awAAAABJRU5ErkJggg=="));
		Phone.QueueMedia(photo);
	}

	/// <summary>Taps the views one right after the other, as a quick finger does: no answer to a tap comes back in between.</summary>
	protected static void TapAtOnce(params string[] aTargets)
	{
		// Every view is looked up before any tap, so a missing one throws before anything is
		// clicked.
		var views = aTargets.Select(t => Phone.Find(t) ?? throw new InvalidOperationException("no shown view " + t)).ToList();
		Phone.Do(() =>
		{
			foreach (var v in views)
			{
				var p = v;
				while (p != null && !p.HasClickHandler && !p.Clickable) p = p.Parent as Android.Views.View;
				if (p == null) v.PerformClick(); else if (p.Enabled) p.PerformClick();
			}
		});
	}

	public void Dispose()
	{
		// The error is read before Reset, and asserted only after cleanup, so a crash still leaves
		// the phone reset and the backend disposed.
		var crash = Phone.LastError;
		Phone.Reset();
		CydeRio_App.savedUser = null;
		Backend.Dispose();
		Assert.Null(crash);
	}
}
