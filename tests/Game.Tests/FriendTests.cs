/*
 * Plays whole friend flows between accounts on one shared server fixture: search, request, accept
 * or refuse, delete, recommendations, gifts and garage visits. Two PlayerRun sessions can be open
 * at once, and a test switches between them, waiting with Until for one side's action to reach the
 * other's screen. Both sides are then checked straight in fixture.World.Accounts. Ready sets up an
 * account the test never signs in with, and MakeFriends links two accounts directly in the world,
 * for tests that need friends from the start rather than through the request flow.
 */
using Xunit;

/// <summary>
/// The friend screens (FriendListPopup from the main screen's friends button, the MYFRIEND and
/// FRIENDCANDIDATE sub-scenes), two or three accounts on one stand-in server.
/// </summary>
public class FriendTests : IClassFixture<ServerFixture>
{
	/// <summary>
	/// Path prefix of the main scene's popup manager, used to pin the friend list text to that
	/// parent.
	/// </summary>
	private const string Popup = "UI_mainScene/dynamicObject/PopupManager/";
	private readonly ServerFixture fixture;

	public FriendTests(ServerFixture fixture)
	{
		this.fixture = fixture;
	}

	/// <summary>The friend list from the main screen's button (locked until the main screen has entered).</summary>
	private static void OpenFriends(PlayerRun player)
	{
		// The 50 frames give the main screen time to finish entering before the button is pressed.
		player.Do("frames 50", "call SSMain.OnClickFriendsButton");
		player.Until("popup FriendListPopup");
	}

	/// <summary>
	/// Adds each id to the other's Friends so the link is mutual; holding the lock on World while
	/// changing both lists keeps other code that locks it from seeing only one side.
	/// </summary>
	private void MakeFriends(string a, string b)
	{
		lock (fixture.World) {
			fixture.World.Accounts[a].Friends.Add(b);
			fixture.World.Accounts[b].Friends.Add(a);
		}
	}

	[Fact]
	public void SearchRefusesAnEmptyAShortAndAnUnknownName()
	{
		using (PlayerRun player = fixture.SignIn("seeker")) {
			OpenFriends(player);
			// OnPress3 opens the search tab; each refusal raises a one-button popup that is closed
			// before the next input.
			player.Do("call FriendListPopup.OnPress3");
			Assert.Contains("messageLabel: Enter a nickname", player.Do("call FriendSearch.OnClickSearch"));
			player.Do("call OneButtonCommonPopup.OnClickOk", "input searchInput x");
			Assert.Contains("messageLabel: Enter two or more letters", player.Do("call FriendSearch.OnClickSearch"));
			player.Do("call OneButtonCommonPopup.OnClickOk", "input searchInput nobody here", "call FriendSearch.OnClickSearch");
			player.Until("messageLabel: No user found");
		}
	}

	[Fact]
	public void RequestsAFriendWhoAcceptsThenBothListsShowEachOther()
	{
		using (PlayerRun b = fixture.SignIn("bob"))
		using (PlayerRun a = fixture.SignIn("al")) {
			OpenFriends(a);
			a.Do("call FriendListPopup.OnPress3", "input searchInput bob", "call FriendSearch.OnClickSearch");
			a.Until("nameLable: Lv.1 bob nick");
			a.Do("call FriendSearchCell.OnClickRequest");
			a.Until("messageLabel: Friend request sent to bob nick");
			// The request is stored on the receiver's account: bob's Invitations holds al's id.
			Assert.Contains("al", fixture.World.Accounts["bob"].Invitations);

			OpenFriends(b);
			// OnPress2 opens the request tab, where al's request shows as a FriendRequestCell.
			b.Do("call FriendListPopup.OnPress2");
			b.Until("friendRequest/scrollView/FriendRequestCell(Clone)/nameLable: Lv.1 al nick");
			b.Do("call FriendRequestCell.OnClickAccept");
			b.Until("messageLabel: al nick is now your friend");
			// After closing the accept popup, OnPress1 shows the friend tab, which must now list
			// al.
			Assert.Contains("friendList/scrollView/FriendListCell(Clone)/nameLable: Lv.1 al nick", b.Do("call OneButtonCommonPopup.OnClickOk", "call FriendListPopup.OnPress1"));

			// al's popup was opened before the accept, so it is closed and opened again to show
			// the new list; the 20 frames let the close finish.
			a.Do("call FriendListPopup.OnClickCancel", "frames 20");
			OpenFriends(a);
			// Both are online: the list says so
			a.Until("nameLable: Lv.1 bob nick", "connectLable: [5eea2f]Online");
			a.Do("call FriendListCell.OnClickDelete", "call TwoButtonCommonPopup.OnClickOk");
			// One delete clears the friendship on both accounts, as the two Assert.Empty checks
			// confirm.
			a.Until("friendList/countLable: (0/50)");
			Assert.Empty(fixture.World.Accounts["bob"].Friends);
			Assert.Empty(fixture.World.Accounts["al"].Friends);
		}
	}

	[Fact]
	public void RecommendsUsersThenOneAskedRefuses()
	{
		using (PlayerRun c = fixture.SignIn("cy"))
		using (PlayerRun a = fixture.SignIn("ann")) {
			OpenFriends(a);
			a.Do("call FriendListPopup.OnPress3", "call FriendSearch.OnClickRecommend");
			a.Until("nameLable: Lv.1 cy nick");
			// Not signed in to HSP: its friends load fails, the list stays
			Assert.Contains("nameLable: Lv.1 cy nick", a.Do("call FriendSearch.OnClickSocial", "frames 20"));
			a.Do("call FriendListPopup.OnClickCancel", "frames 20");
			OpenFriends(a);
			// The 50 frames let the search result cell appear before its request button is
			// pressed.
			a.Do("call FriendListPopup.OnPress3", "input searchInput cy nick", "call FriendSearch.OnClickSearch", "frames 50", "call FriendSearchCell.OnClickRequest");
			a.Until("Friend request sent to cy nick");

			OpenFriends(c);
			c.Do("call FriendListPopup.OnPress2");
			c.Until("nameLable: Lv.1 ann nick");
			// On a request cell, delete asks first; the OK removes the invitation and adds no
			// friend.
			Assert.Contains("Refuse this friend request (Lv.1 ann nick)?", c.Do("call FriendRequestCell.OnClickDelete"));
			c.Do("call TwoButtonCommonPopup.OnClickOk");
			c.Until("friendRequest/countLable: (0/50)");
			Assert.Empty(fixture.World.Accounts["cy"].Invitations);
			Assert.Empty(fixture.World.Accounts["cy"].Friends);
		}
	}

	[Fact]
	public void MyFriendsRaceListAndCandidates()
	{
		fixture.Ready("dee");
		using (PlayerRun a = fixture.SignIn("dan")) {
			MakeFriends("dan", "dee");
			// Goes to MYFRIEND by scene name, not through a button on the main screen.
			a.Do("frames 50", "call MainsceneUIManager.GoToNextScene MYFRIEND");
			a.Until("sub-scene MYFRIEND", "FriendCell(Clone)/nick: dee nick");
			// The race list holds no FriendCell, so switching to it must clear them; one frame is
			// enough for the list to rebuild.
			Assert.DoesNotContain("FriendCell(Clone)/nick:", a.Do("call SSMyFriend.OnClickRaceList", "frames 1"));
			Assert.Contains("FriendCell(Clone)/nick: dee nick", a.Do("call SSMyFriend.OnClickFriendList", "frames 1"));

			a.Do("call SSMyFriend.OnClickAddFriend");

			// Counts the candidate cells before adding one; after the request, that cell leaves
			// the list, so exactly one fewer remains.
			int n = Count(a.Until("sub-scene FRIENDCANDIDATE", "CandidateCell(Clone)/nick:"), "CandidateCell(Clone)/nick:");
			a.Do("call CandidateCell.OnClickAdd #0");
			Assert.Equal(n - 1, Count(a.Do("frames 50"), "CandidateCell(Clone)/nick:"));
			// Whichever user candidate #0 was, exactly one account must now hold dan's invitation;
			// read under the same lock as MakeFriends.
			lock (fixture.World)
				Assert.Single(fixture.World.Accounts.Values, x => x.Invitations.Contains("dan"));
		}
	}

	/// <summary>
	/// Counts occurrences of text in screen: splitting gives one more piece than there are matches,
	/// e.g. "aXbX" split on "X" gives "a", "b" and "", so 3 - 1 = 2.
	/// </summary>
	private static int Count(string screen, string text) => screen.Split(text).Length - 1;

	[Fact]
	public void GivesAFriendAGiftOnceADay()
	{
		fixture.Ready("gus");
		using (PlayerRun a = fixture.SignIn("gil")) {
			MakeFriends("gil", "gus");
			OpenFriends(a);
			a.Until("nameLable: Lv.1 gus nick", "todayLable: Gifts left today: 10");
			a.Do("call FriendListCell.OnClickPoint");
			a.Until("todayLable: Gifts left today: 9");
			// Only that gus gained some social points is checked, not the amount; the same value
			// is then compared after the second press.
			double points = fixture.World.Accounts["gus"].User.SocialPoint;
			Assert.True(points > 0);
			// Again the same day: the server gives nothing
			a.Do("call FriendListCell.OnClickPoint", "frames 50");
			// Do with no commands just returns the current screen; the count stays at 9.
			Assert.Contains("todayLable: Gifts left today: 9", a.Do());
			Assert.Equal(points, fixture.World.Accounts["gus"].User.SocialPoint);
			// gil's GiveCount of 1 shows the second press was not counted as a gift.
			Assert.Equal(1, fixture.World.Accounts["gil"].User.GiveCount);
		}
	}

	[Fact]
	public void VisitsAFriendsGarage()
	{
		fixture.Ready("vic");
		using (PlayerRun a = fixture.SignIn("val")) {
			MakeFriends("val", "vic");
			OpenFriends(a);
			a.Until("nameLable: Lv.1 vic nick");
			a.Do("call FriendListCell.OnClickVisit");
			a.Until("sub-scene SHOWROOM", "titleLabel: Showroom of vic nick");
			a.Do("call SSShowroom.OnClickBack");
			// Back from the showroom returns to MAIN with the friend list popup still open under
			// the popup manager.
			a.Until("sub-scene MAIN", Popup + "FriendListPopup(Clone)/friendList/scrollView/FriendListCell(Clone)/nameLable: Lv.1 vic nick");
		}
	}

	[Fact]
	public void VisitsAFriendsGarageWithHisMainGirl()
	{
		// Sets wes's MainGirl to 20102 before wyn signs in, so the friend garage has a main girl
		// to build.
		fixture.Ready("wes").SetUser("MainGirl", 20102);
		using (PlayerRun a = fixture.SignIn("wyn")) {
			MakeFriends("wyn", "wes");
			a.Do("frames 50", "call MainsceneUIManager.GoToNextScene MYFRIEND");
			a.Until("sub-scene MYFRIEND", "FriendCell(Clone)/nick: wes nick");
			// Twice: the garage builds his main girl each visit and takes her down on leaving
			for (int i = 0; i < 2; i++) {
				a.Do("call FriendCell.OnClickVisit");
				a.Until("sub-scene FRIENDGARAGE", "FRIENDGARAGE/labelD: wes nick");
				a.Do("call SSFriendGarage.OnClickPrev");
				a.Until("sub-scene MYFRIEND", "FriendCell(Clone)/nick: wes nick");
			}
		}
	}
}
