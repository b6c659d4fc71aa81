/*
 * Drives one row of a wrapping list of contested items: OnInitializeItem maps the row's list index
 * to an entry of StashPanel.stashItems and calls Init, or hides the row. Init fills the slot, the
 * name and contender labels and the lock counter position. SetState then picks the time label text
 * and the action button's handler from three inputs: whether the player holds or lost the item,
 * its status string, and whether expiry has passed. While the row is enabled, Tick re-runs
 * SetState once a second so countdowns advance. The button handlers call SSService, and on success
 * they broadcast RefreshContendedItems so the list can be rebuilt.
 */
using System;
using Newtonsoft.Json.Linq;
using UnityEngine;
using com.ootii.Messages;

public class ContendedItemEntry : UIWrapContentEntry {
	public GameObject buttonGO;
	public InventorySlot slot;
	public UILabel nameLabel;
	public UILabel contenderNameLabel;
	public UILabel timeLeftLabel;
	/// <summary>
	/// Null while the row is hidden; Tick checks it before touching the item.
	/// </summary>
	public ContendedItem ci;
	public BubbleButton actionButton;
	public StashItemLockCounter lockCounter;

	/// <summary>
	/// Time remaining until expiry, recomputed each time SetStateTaken or SetStateStolen runs.
	/// </summary>
	private TimeSpan _ts;
	public int baseIndex;
	
	public void Init(ContendedItem ci) {
		buttonGO.SetActive(true);
		
		this.ci = ci;
		slot.Display(ci.item, false);
		nameLabel.text = ci.item.GetColoredItemName();

		SetContenderName();
		SetLockCounter();
		SetState();
		Tick();
	}
	
	public override void OnInitializeItem(GameObject go, int wrapIndex, int realIndex) {
		if (go == this.gameObject) {
			// Negative realIndex values are folded to a positive index, so realIndex -3 shows
			// stashItems[3]; a positive realIndex, or an index past the list's end, hides the row.
			baseIndex = Mathf.Abs(realIndex);
			
			if (realIndex <= 0 && baseIndex < SceneSingleton<StashPanel>.Instance.stashItems.Count) {
				Init(SceneSingleton<StashPanel>.Instance.stashItems[baseIndex]);
			} else {
				Hide();
			}
		}
	}

	void SetContenderName() {
		if (ci.IsTaken()) {
			contenderNameLabel.text = string.Format("Stolen from : {0}", ci.victimName);
		} else if (ci.IsStolen()) {
			contenderNameLabel.text = string.Format("Stolen by : {0}", ci.stealerName);
		}
	}
	
	void SetLockCounter() {
		if( ci.IsTaken() ) {
			
			// When the player holds the item, the time label sits higher (y 20) to leave room for
			// the lock counter below it; otherwise it is centered at y 3.
			timeLeftLabel.transform.localPosition = new Vector3(110f, 20f, 0f);
			lockCounter.ShowChancesLeft( ci );
			lockCounter.transform.localPosition = new Vector3(110f, 0f, 0f);
			
		} else {
			timeLeftLabel.transform.localPosition = new Vector3(110f, 3f, 0f);
			lockCounter.Hide();
		}
	}
	
	void SetState() {
		if( ci.IsTaken() ) {
			SetStateTaken();
		} else if( ci.IsStolen() ) {
			SetStateStolen();
		}
	}
	
	void SetStateTaken() {
		var now = DateTime.UtcNow;
		_ts = ci.expiryTimestamp - now;
		
		// Checks run in order. Status "unlocked" wins over expiry, so a victim who took the item
		// back is acknowledged even after the timer ran out. Next, a passed expiry or status
		// "stolen" allows claiming. Otherwise a countdown is shown and the button is hidden.
		if( ci.status == "unlocked" ) {
			timeLeftLabel.text = string.Format("{0}\ntook it back", ci.victimName);
			lockCounter.transform.localPosition = new Vector3(110f, -24f, 0f);
			
			actionButton.SetLabel("Acknowledge");
			EventDelegate.Set(actionButton.button.onClick, AcknowledgeItemHandler);
		} else if( now >= ci.expiryTimestamp || ci.status == "stolen" ) {
			timeLeftLabel.text = string.Empty;
			
			actionButton.SetLabel("Claim");
			EventDelegate.Set(actionButton.button.onClick, ClaimItemHandler);
		} else if( now < ci.expiryTimestamp) {
			timeLeftLabel.transform.localPosition = new Vector3(380f, 3f, 0f);
			timeLeftLabel.text = string.Format("Yours in\n{0}", PrettyTimestamp.PrettifyHMS(_ts));
			actionButton.Hide();
		}
	}
	
	void SetStateStolen() {
		var now = DateTime.UtcNow;
		_ts = ci.expiryTimestamp - now;
			
		// Status "stolen" and a passed expiry give the same Acknowledge display; while time
		// remains, the button shows the chances left and opens an unlock attempt.
		if( ci.status == "stolen" ) {
			timeLeftLabel.transform.localPosition = new Vector3(115f, 3f, 0f);
			timeLeftLabel.text = "Stolen";
			lockCounter.Hide();
			
			actionButton.SetLabel("Acknowledge");
			EventDelegate.Set(actionButton.button.onClick, AcknowledgeItemHandler);
		} else if( now >= ci.expiryTimestamp ) {
			timeLeftLabel.transform.localPosition = new Vector3(115f, 3f, 0f);
			timeLeftLabel.text = "Stolen";
			lockCounter.Hide();
			
			actionButton.SetLabel("Acknowledge");
			EventDelegate.Set(actionButton.button.onClick, AcknowledgeItemHandler);
		} else {
			timeLeftLabel.transform.localPosition = new Vector3(115f, 3f, 0f);
			timeLeftLabel.text = string.Format("Gone in\n{0}", PrettyTimestamp.PrettifyHMS(_ts));
			actionButton.SetLabel(ci.GetChancesLeftString());
			EventDelegate.Set(actionButton.button.onClick, AttemptUnlockHandler);
		}
	}

	void Hide() {
		buttonGO.SetActive(false);
		ci = null;
	}
	
	void OnEnable() {
		// Starts a one-second repeat, with the first call immediate, which CancelInvoke in
		// OnDisable stops.
		InvokeRepeating("Tick", 0.0f, 1.0f);
	}
	
	void OnDisable() {
		CancelInvoke();
	}
	
	/// <summary>
	/// Skips rows cleared by Hide; otherwise refreshes the display so the countdown and the switch
	/// to Claim or Acknowledge happen without a new server fetch.
	/// </summary>
	void Tick() {
		if (ci == null) {
			return;
		}
		
		var now = DateTime.Now;
		_ts = ci.expiryTimestamp - now;
		SetState();
	}
	
	public void AttemptUnlockHandler() {
		// Slides the stash panel out and hands this item to the unlock panel; no server call
		// happens here.
		UIPanelTransitions.SlideOutLeft(SceneSingleton<MenuSceneController>.Instance.stashPanel.gameObject);
		SceneSingleton<MenuSceneController>.Instance.unlockPanel.Init(ci);
	}
	
	public void ClaimItemHandler() {
		// The popup stays up until OnClaimContendedItem clears it.
		Singleton<PopupController>.Instance.Notify ("Notification", "Claiming item ...");
		SSService.ClaimItem(ci, OnClaimContendedItem);
	}
	
	public void AcknowledgeItemHandler() {
		SSService.AcknowledgeItem(ci, OnAcknowledgeItem);
	}

	void OnClaimContendedItem(SSResult result) {
		Singleton<PopupController>.Instance.Clear();
		
		// On success the item is added to the player's inventory unequipped, the stolen counter
		// rises and a cloud save is requested; code 1003 is reported as the item having been
		// stolen back, naming the victim.
		if( result.code == ErrorCode.None ) {
			MessageDispatcher.SendMessage("RefreshContendedItems");
			ci.item.isEquipped = false;
			UserData.AddItem(ci.item);
			UserData.NumEquipStolen++;
			SSService.CloudSave();
		} else if( result.code == 1003 ) {
			Singleton<PopupController>.Instance.Notify ("Claim Failed", "That item was stolen back by " + ci.victimName + ".");
		} else {
			Singleton<PopupController>.Instance.Notify ("Notification", "Error contacting item server.");
		}
	}
	
	void OnAcknowledgeItem(SSResult result) {
		// Failures are ignored here, so the row stays as it is until the next refresh.
		if( result.code == ErrorCode.None ) {
			MessageDispatcher.SendMessage("RefreshContendedItems");
		}
	}
}
