/*
 * Displays a looted item: Init shows the panel with a brief scale-up tween, then writes its name
 * and one stat per line; Close hides it.
 */
using DG.Tweening;
using UnityEngine;

public class OpenLootPanel : MonoBehaviour
{
	public UILabel nameLabel;

	public UILabel statLabel;

	public void Open()
	{
		base.gameObject.SetActive(true);
		base.transform.localScale = new Vector3(0.95f, 0.95f, 1f);
		base.transform.DOScale(Vector3.one, 0.2f);
	}

	public void Init(MSItem item)
	{
		Open();
		nameLabel.text = item.GetColoredItemName();
		// Cleared because the loop below appends to it.
		statLabel.text = string.Empty;
		foreach (var stat in item.stats)
		{
			statLabel.text += (string.Format("+ {0} {1}", stat.Value, LootGenerator.GetStatName(stat.Key)) + "\n");
		}
	}

	public void SelectCrate()
	{
	}

	public void Close()
	{
		base.gameObject.SetActive(false);
	}
}
