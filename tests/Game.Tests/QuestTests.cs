/*
 * Checks the quest panel, the comic chapters it opens and the tutorial, each test on a fresh game
 * through host commands. Page state is read from the panels' fields and from their page dots,
 * which Dots renders as one string so a whole row can be compared at once. Turn pairs each page
 * command with a wait for its slide, so the next assertion sees the settled page. OpenFirstChapter
 * sets UserData.QuestsUnlocked directly, so the first quest opens without any matches being
 * played.
 */
using System.Collections.Generic;
using System.Linq;
using HedgehogTeam.EasyTouch;
using Xunit;

public class QuestTests {
	// The page dots as the player sees them: "o" for the bright one, "." for the dimmed.
	static string Dots(List<UISprite> dots) {
		// Only an alpha of exactly 1 counts as bright; the second of five pages reads ".o...".
		return string.Concat(dots.Select(d => d.alpha == 1 ? "o" : "."));
	}

	// A page turn, then the time its slide takes.
	static void Turn(Game game, string command) {
		game.Do(command);
		game.Do("wait 0.3");
	}

	static ComicPanel OpenFirstChapter(Game game) {
		game.RegisterGuest("Reader");
		// One unlocked quest is enough for questButtons.0 to open chapter one.
		UserData.QuestsUnlocked = 1;
		game.Do("call MenuSceneController.OpenQuestPanel");
		game.Do("click QuestPanel.questButtons.0");
		return (ComicPanel) game.Get("ComicPanel");
	}

	[Fact]
	public void QuestsUnlockOnTheirRecordAndTheButtonsAndLocksFollow() {
		using (var game = new Game()) {
			game.RegisterGuest("Quinn");
			game.Do("call MenuSceneController.OpenQuestPanel");
			var quests = (QuestPanel) game.Get("QuestPanel");
			Assert.Equal("Next quest : Complete 10 buddy matches (0/10)", quests.infoLabel.text);
			// Clicking a disabled button answers with a notice about it rather than an error.
			Assert.Contains("disabled", game.Do("click QuestPanel.questButtons.0"));
			UserData.NumBuddyMatchesPlayed = 10;
			// Quests unlock when the panel opens: after 10 buddy matches, reopening it raises
			// QuestsUnlocked to 1.
			game.Do("call MenuSceneController.OpenQuestPanel");
			Assert.Equal(1, UserData.QuestsUnlocked);
			// Enabled buttons and shown locks are exact opposites: one open quest, three locked.
			Assert.Equal(new[] { true, false, false, false }, quests.questButtons.Select(b => b.isEnabled));
			Assert.Equal(new[] { false, true, true, true }, quests.locks.Select(l => l.gameObject.activeSelf));
			game.Do("call MenuSceneController.OpenQuestPanel");
			Assert.Equal("Next quest : Steal 20 items without opponent getting it back (0/20)", quests.infoLabel.text);
			game.Do("call MenuSceneController.OpenDeveloperPanel");
			// Three more unlocks take all four quests open.
			for (int i = 0; i < 3; i++) game.Do("call DeveloperPanel.UnlockNextQuest");
			game.Do("call MenuSceneController.OpenQuestPanel");
			Assert.Equal("All quests completed!", quests.infoLabel.text);
			Assert.All(quests.questButtons, b => Assert.True(b.isEnabled));
			Assert.All(quests.locks, l => Assert.False(l.gameObject.activeSelf));
			game.Do("click QuestPanel.questButtons.3");
			var comic = (ComicPanel) game.Get("ComicPanel");
			Assert.True(comic.gameObject.activeSelf);
			Assert.Equal(4, comic.chapter);
			// Chapter 4 has seven pages, opening on the first.
			Assert.Equal("o......", Dots(comic.pageDots));
		}
	}

	[Fact]
	public void AComicTurnsItsPagesWithinTheChapterAndClosesToTheQuests() {
		using (var game = new Game()) {
			var comic = OpenFirstChapter(game);
			Assert.Equal("o....", Dots(comic.pageDots));
			Assert.NotNull(comic.currentTexture.mainTexture);
			// A left swipe moves forward, and once the slide ends the new page's texture sits at x
			// 0.
			Turn(game, "swipe ComicPanel.#swipeSensor left");
			Assert.Equal(2, comic.page);
			Assert.Equal(".o...", Dots(comic.pageDots));
			Assert.NotNull(comic.currentTexture.mainTexture);
			Assert.Equal(0, comic.currentTexture.transform.localPosition.x);
			// From page 2, four turns would pass the last page, so the last turn is ignored and
			// the page stays at 5.
			for (int i = 0; i < 4; i++) Turn(game, "call ComicPanel.NextPage");
			Assert.Equal(5, comic.page);
			Assert.Equal("....o", Dots(comic.pageDots));
			Turn(game, "swipe ComicPanel.#swipeSensor right");
			Turn(game, "call ComicPanel.PrevPage");
			// A right swipe and a PrevPage step back two pages, from 5 to 3.
			Assert.Equal("..o..", Dots(comic.pageDots));
			game.Do("click ComicPanel.closeButton");
			Assert.False(comic.gameObject.activeSelf);
			Assert.True(((QuestPanel) game.Get("QuestPanel")).gameObject.activeSelf);
			game.Do("click QuestPanel.questButtons.0");
			// Reopening the chapter starts at page 1 and still builds only 5 dots.
			Assert.Equal("o....", Dots(comic.pageDots));
			Assert.Equal(5, comic.pageDotGrid.transform.childCount);
		}
	}

	[Fact]
	public void AShortOrTwoFingerSwipeIsIgnored() {
		using (var game = new Game()) {
			var comic = OpenFirstChapter(game);
			// A 49-length swipe and a two-finger swipe passed straight to the sensor both leave
			// the page at 1; length 50 is the shortest that turns it.
			Turn(game, "swipe ComicPanel.#swipeSensor left 49");
			comic.GetComponentInChildren<ComicSwipeSensor>().OnSwipe(new Gesture { swipe = EasyTouch.SwipeDirection.Left, swipeLength = 200, touchCount = 2 });
			game.Do("wait 0.3");
			Assert.Equal(1, comic.page);
			Turn(game, "swipe ComicPanel.#swipeSensor left 50");
			Assert.Equal(2, comic.page);
		}
	}

	[Fact]
	public void TheTutorialPagesThroughItsSixPages() {
		using (var game = new Game()) {
			game.RegisterGuest("Newbie");
			game.Do("call MenuSceneController.OpenTutorialPanel");
			var tutorial = (TutorialPanel) game.Get("TutorialPanel");
			Assert.Equal("o.....", Dots(tutorial.pageDots));
			// Six left swipes from page 1 of six leave it on the last page; the sixth one is
			// ignored.
			for (int i = 0; i < 6; i++) Turn(game, "swipe TutorialPanel.#swipeSensor left");
			Assert.Equal(".....o", Dots(tutorial.pageDots));
			Turn(game, "swipe TutorialPanel.#swipeSensor right");
			Turn(game, "call TutorialPanel.PrevPage");
			// Stepping back twice from page 6 lands on page 4, and NextPage then gives 5.
			Assert.Equal("...o..", Dots(tutorial.pageDots));
			Turn(game, "call TutorialPanel.NextPage");
			Assert.Equal(5, tutorial.page);
			game.Do("click TutorialPanel.closeButton");
			Assert.False(tutorial.gameObject.activeSelf);
			game.Do("call MenuSceneController.OpenTutorialPanel");
			// Reopening the tutorial returns it to the first page.
			Assert.Equal("o.....", Dots(tutorial.pageDots));
		}
	}
}
