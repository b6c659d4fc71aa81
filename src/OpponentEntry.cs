/*
 * Fills one row of a bot opponent list and starts a fight from it. Init shows the bot's name,
 * avatar name, power rating and badge, and shows the fight button only for unfought bots.
 * startBattle marks the bot Lost in the stored list, records it as the opponent and starts a quick
 * match.
 */
using System.Collections.Generic;
using Newtonsoft.Json.Linq;
using UnityEngine;

public class OpponentEntry : MonoBehaviour {
	public UILabel nameLabel;
	public UILabel avatarLabel;
	public UILabel powerRatingLabel;
	public UISprite avatarSprite;
	public UIButton fightButton;
	public UILabel resultLabel;
	public GameObject fightButtonObj;

	BotEntity _entity;

	public void Init(BotEntity entity) {
		_entity = entity;
		JObject avatarObj = GameResources.GetAvatarObj (entity.avatar);
		nameLabel.text = entity.name;
		resultLabel.text = string.Empty;
		avatarLabel.text = avatarObj.Value<string>("name");
		powerRatingLabel.text = string.Format("{0}", entity.GetPowerRating());
		avatarSprite.spriteName = "Badge" + entity.avatar.ToString();
		avatarSprite.SetDimensions(70, 70);
		EventDelegate.Set (fightButton.onClick, startBattle);
		// Fought bots show "Won" or "Lost" in place of the button.
		fightButtonObj.gameObject.SetActive (entity.result == BotFightResult.Unfought);
		if (entity.result == BotFightResult.Won) {
			resultLabel.text = "Won";
		}
		else if (entity.result == BotFightResult.Lost) {
			resultLabel.text = "Lost";
		}
	}

	/// <summary>
	/// Sets the result to Lost before the fight begins, so the entry stays Lost unless something
	/// later overwrites it. Matching is by name, so every bot with that name is marked.
	/// </summary>
	void startBattle() {
		List<BotEntity> list = UserData.BotList;
		foreach (BotEntity b in list) {
			if (b.name == _entity.name) {
				b.result = BotFightResult.Lost;
			}
		}
		UserData.BotList = list;

		UserData.OpponentBotEntity = _entity;
		SceneSingleton<MenuSceneController>.Instance.QuickMatch();
	}
}
