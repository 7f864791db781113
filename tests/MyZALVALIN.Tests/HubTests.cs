using Android.Widget;
using BrateLin;
using Xunit;

namespace MyZALVALIN.Tests;

// Rules of the hub's UI code that every popup and panel rests on.
public class HubTests : AppTest
{
	[Fact]
	public void APopupIsShownInTheHoverViewAndRemovedOnceHidden()
	{
		var hub = ProjectMainActivity.PINSTANCE;
		// The start's loading panel must be gone first, or the count of 1 below would include it.
		Assert.True(Phone.WaitFor(() => hub.hoverView.ChildCount == 0), Phone.Screen()); // the start's loading panel has gone
		Phone.Tap("Menu");
		Phone.Tap("Login");
		See("Forgot password?");
		Assert.Equal(1, Phone.Get(() => hub.hoverView.ChildCount));
		Phone.Tap("Cancel");
		GC.Collect(); GC.WaitForPendingFinalizers(); // the collector runs before the 100 ms cleanup: it still happens
		Assert.True(Phone.WaitFor(() => hub.hoverView.ChildCount == 0), Phone.Screen());
		Assert.DoesNotContain("Forgot password?", Phone.Screen());
	}

	[Fact]
	public void APageChangeKeepsTheLeftPageInPlaceForItsOutAnimation()
	{
		var hub = ProjectMainActivity.PINSTANCE;
		var area = Phone.Get(() => hub.FindViewById<RelativeLayout>(Resource.Id.relativeLayoutForSubviews));
		// The last child of the area is the page currently shown.
		var home = Phone.Get(() => area.GetChildAt(area.ChildCount - 1));
		// The check runs in the same UI-thread call as the navigation, before the out animation
		// can end.
		Assert.True(Phone.Get(() =>
		{
			CydeRio.Core.CydeRio_App.INSTANCE.NavigateToUrl("/3/Resources");
			return home.Parent == area;   // its out animation has not ended yet
		}));
		See("Family Prayer Guide");
	}

	[Fact]
	public void CastedViewWithTag_FindsTheExactClass_NullWithoutTheTag_RefusesAnotherClass()
	{
		Phone.Tap("Menu");
		Phone.Tap("Login");
		See("Forgot password?");
		var login = (Android.App.Activity)Phone.Get(() => ProjectMainActivity.PINSTANCE.LocalActivityManager.GetActivity("LoginPanel"));
		Phone.Do(() =>
		{
			// Tag 10 is an EditText on the login panel, and a missing tag gives null.
			Assert.IsType<EditText>(Utils.CastedViewWithTag<EditText>(login, 10));
			Assert.Null(Utils.CastedViewWithTag<EditText>(login, 12345));
			// Asking for another class throws instead of returning null.
			Assert.Throws<InvalidCastException>(() => Utils.CastedViewWithTag<TextView>(login, 10));
		});
	}
}
