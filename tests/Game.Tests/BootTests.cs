/*
 * A first boot with no save reaches level 1 with the account panel shown, the username panel
 * hidden, and a starting inventory of 20 items and 6500 coins.
 */
using UnityEngine;
using Xunit;

public class BootTests {
	[Fact]
	public void BootReachesTheAccountPanelWithTheStarterItems() {
		using (var game = new Game()) {
			game.Until(() => Application.loadedLevel == 1);
			game.Do("wait 1");
			Assert.True(((ChooseAccountPanel) game.Get("LoginSceneController.chooseAccountPanel")).gameObject.activeInHierarchy);
			Assert.False(((SetUsernamePanel) game.Get("LoginSceneController.setUsernamePanel")).gameObject.activeInHierarchy);
			Assert.Equal(20, UserData.Items.Count);
			Assert.Equal(6500, UserData.Coins);
		}
	}
}
