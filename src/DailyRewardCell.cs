/*
 * Fills one cell of the seven-day reward strip from a 0-based day index.
 */
using UnityEngine;

public class DailyRewardCell : MonoBehaviour
{
	public UILabel      titleLabel;
	public UISprite   rewardSprite;
	public UILabel      rewardLabel;

	public void SetDay( int day, bool isToday )
	{
		// Today's cell has no title. Other cells show the day 1-based, so day 2 reads "Day 3".
		if (isToday)
		{
			titleLabel.text = string.Empty;
		}
		else
		{
			titleLabel.text = "Day " + ( day + 1 );
		}

		// These amounts match those granted in DailyRewardPanel.OnCollect, so the two must be
		// changed together. A day outside 0 to 6 leaves the label and sprite as they were.
		switch (day)
		{
		case 0:
			rewardLabel.text = "150\ncredits";
			rewardSprite.spriteName = "IAPCoin1";
			break;
		case 1:
			rewardLabel.text = "300\ncredits";
			rewardSprite.spriteName = "IAPCoin1";
			break;
		case 2:
			rewardLabel.text = "1\ngem";
			rewardSprite.spriteName = "IAPGem1";
			break;
		case 3:
			rewardLabel.text = "750\ncredits";
			rewardSprite.spriteName = "IAPCoin2";
			break;
		case 4:
			rewardLabel.text = "1250\ncredits";
			rewardSprite.spriteName = "IAPCoin2";
			break;
		case 5:
			rewardLabel.text = "3\ngems";
			rewardSprite.spriteName = "IAPGem2";
			break;
		case 6:
			rewardLabel.text = "2000\ncredits";
			rewardSprite.spriteName = "IAPCoin3";
			break;
		}
	}
}
