/*
 * Shows the current avatar's derived combat stats in NGUI labels and, when an item is picked,
 * rewrites the affected labels as old-to-new comparisons. CompareStatsWithItem first calls
 * DisplayStats so every label holds the plain current value. It then overwrites only the stats
 * named by the picked item or by the gear it would replace. RefreshForCurrentAvatar redraws the
 * plain values, updates the power rating and plays a short scale pop, while Show and Hide fade the
 * panel's alpha.
 */
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

public class StatsPanel : MonoBehaviour
{
	public UIPanel panel;
	public UILabel hpLabel;
	public UILabel attackLabel;
	public UILabel defenseLabel;
	public UILabel recoveryLabel;
	public UILabel ccLabel;
	public UILabel cdLabel;

	public UIProgressBar hpBar;
	public UIProgressBar atkBar;
	public UIProgressBar defBar;
	public UIProgressBar recoveryBar;
	public UIProgressBar ccBar;
	public UIProgressBar cdBar;

	public PowerRatingIcon powerRating;

	private Tweener _scaleTween;

	private void Awake()
	{
		// Replaces any inspector-assigned panel with the UIPanel on this GameObject, whose alpha
		// Show and Hide tween linearly over 0.3 seconds.
		panel = GetComponent<UIPanel>();
	}

	public void Hide()
	{
		DOTween.To(() => panel.alpha, x => panel.alpha = x, 0f, 0.3f)
			.SetEase(Ease.Linear);
	}

	public void Show()
	{
		DOTween.To(() => panel.alpha, x => panel.alpha = x, 1f, 0.3f)
			.SetEase(Ease.Linear);
	}

	public void CompareStatsWithItem( MSItem selectedItem )
	{
		// A missing item or a Booster has nothing to compare, so the panel falls back to plain
		// current values without the scale pop.
		if (selectedItem == null ||
			selectedItem.equipType == EquipmentType.Booster)
		{
			RefreshForCurrentAvatar( false );
			return;
		}

		// Resets every label to its plain value first, so stats the item doesn't touch keep no
		// stale comparison text.
		DisplayStats();

		AvatarStats currentStats = AvatarSpawner.CalculateDerivedStats( UserData.CurrentAvatar );
		AvatarStats newStats = AvatarSpawner.CalculateDerivedStatsWithItem( UserData.CurrentAvatar, selectedItem );

		List<string> affectedStats = new List<string>();
		foreach( KeyValuePair<string, float> entry in selectedItem.stats )
		{
			affectedStats.Add( entry.Key );
		}

		MSItem oldItem;
		List<MSItem> allGear = AvatarSpawner.GetGearForAvatar( UserData.CurrentAvatar );
		// Gear list order maps to slots: helmet 0, gauntlet 1, belt 2, backpack 3, and any other
		// type also reads slot 3.
		switch (selectedItem.equipType)
		{
			case EquipmentType.Helmet:
				oldItem = allGear[0];
				break;
			case EquipmentType.Gauntlet:
				oldItem = allGear[1];
				break;
			case EquipmentType.Belt:
				oldItem = allGear[2];
				break;
			case EquipmentType.Backpack:
			default:
				oldItem = allGear[3];
				break;
		}

		// Stats given by the replaced item are included too, so losing one shows as a drop even
		// when the new item lacks that stat.
		if( oldItem != null )
		{
			foreach (KeyValuePair<string, float> entry in oldItem.stats)
			{
				affectedStats.Add( entry.Key );
			}
		}


		// A key listed twice just rewrites the same label, and keys other than the six checked
		// below are ignored.
		foreach( string affectedStat in affectedStats )
		{
			if( affectedStat == "atk" )
			{
				attackLabel.text = Compare( newStats.atk, currentStats.atk );
			}
			else if( affectedStat == "cc" )
			{
				ccLabel.text = ComparePercent( newStats.cc, currentStats.cc );
			}
			else if( affectedStat == "cdmg" )
			{
				cdLabel.text = ComparePercent( newStats.cd, currentStats.cd );
			}
			else if( affectedStat == "hp" )
			{
				hpLabel.text = Compare( newStats.hp, currentStats.hp );
			}
			else if( affectedStat == "def" )
			{
				defenseLabel.text = ComparePercent( newStats.def, currentStats.def );
			}
			else if( affectedStat == "hpregen" )
			{
				recoveryLabel.text = Compare( newStats.recovery, currentStats.recovery );
			}
		}
	}

	private string Compare( int newValue, int oldValue )
	{
		return Compare( (float)newValue, (float)oldValue );
	}

	/// <summary>
	/// Builds the old value in cyan, then [-] to end that colour, then an eq, up or down marker,
	/// then the new value in yellow, green or red. For example, new 120 against old 100 gives
	/// "[52FCFF]100[-][up][00ff00]120".
	/// </summary>
	private string Compare( float newValue, float oldValue )
	{
		if( newValue == oldValue )
		{
			return string.Format( "{0}{1}[-][eq]{2}{3}",
				"[52FCFF]", oldValue, "[ffe400]", newValue );
		}
		else if( newValue > oldValue )
		{
			return string.Format( "{0}{1}[-][up]{2}{3}",
				"[52FCFF]", oldValue, "[00ff00]", newValue );
		}
		else
		{
			return string.Format( "{0}{1}[-][down]{2}{3}",
				"[52FCFF]", oldValue, "[ff0000]", newValue );
		}
	}

	/// <summary>
	/// Uses the same layout as Compare, but each value shows one decimal and a percent sign, so
	/// 12.34 becomes 12.3%.
	/// </summary>
	private string ComparePercent( float newValue, float oldValue )
	{
		if( newValue == oldValue )
		{
			return string.Format( "{0}{1:F1}%[-][eq]{2}{3:F1}%",
				"[52FCFF]", oldValue, "[ffe400]", newValue );
		}
		else if( newValue > oldValue )
		{
			return string.Format( "{0}{1:F1}%[-][up]{2}{3:F1}%",
				"[52FCFF]", oldValue, "[00ff00]", newValue );
		}
		else
		{
			return string.Format( "{0}{1:F1}%[-][down]{2}{3:F1}%",
				"[52FCFF]", oldValue, "[ff0000]", newValue );
		}
	}

	public void DisplayStats()
	{
		AvatarStats myStats = AvatarSpawner.CalculateDerivedStats( UserData.CurrentAvatar );

		attackLabel.text = string.Format( "{0}{1}", "[52FCFF]", myStats.atk );
		ccLabel.text = string.Format( "{0}{1:F1}%", "[52FCFF]", myStats.cc );
		cdLabel.text = string.Format( "{0}{1:F1}%", "[52FCFF]", myStats.cd );
		hpLabel.text = string.Format( "{0}{1}", "[52FCFF]", myStats.hp );
		defenseLabel.text = string.Format( "{0}{1:F1}%", "[52FCFF]", myStats.def );
		recoveryLabel.text = string.Format( "{0}{1}", "[52FCFF]", myStats.recovery );
	}

	public void RefreshForCurrentAvatar( bool doScale = true )
	{
		DisplayStats();

		AvatarEntity entity = AvatarSpawner.GetPlayerEntity();
		if( powerRating != null )
		{
			powerRating.SetValue( entity.GetPowerRating() );
		}

		if( doScale )
		{
			// Kills an unfinished pop so two scale tweens never fight over localScale. The panel
			// then snaps to 95% and eases back to full size with a slight overshoot in 0.2
			// seconds.
			if( _scaleTween != null ) _scaleTween.Kill();
			transform.localScale = new Vector3( .95f, .95f, .95f );
			_scaleTween = transform.DOScale( Vector3.one, .2f ).SetEase( Ease.OutBack );
		}
	}
}
