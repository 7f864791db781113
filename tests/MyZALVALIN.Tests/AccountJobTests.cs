using Xunit;

namespace MyZALVALIN.Tests;

// J1-J5: the start, and the account jobs, run on the phone as a person would.
public class AccountJobTests : AppTest
{
	[Fact]
	public void Home_ShowsTheHubTabsAndTheBackendsHomeData()
	{
		var screen = Phone.Screen();
		foreach (var tab in new[] { "Home", "Resources", "Tracks", "Share Wall", "Meditate" })
			Assert.Contains("\"" + tab + "\"", screen);
		Assert.Contains("Your Growth Goals", screen);
		Assert.Contains("Morning Light", screen);
	}
}
