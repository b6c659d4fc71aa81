/*
 * Runs the lock-guessing screen for recovering a contended item. Init fills the card and labels,
 * deals six shuffled lock colors to the buttons and disables the colors already tried. A
 * SelectLock message or call then prices the attempt by the chances left and asks for
 * confirmation. Confirming checks coins and sends the attempt to the service. On a successful
 * reply the panel charges the price, disables that color and updates the remaining-chance state,
 * adding the item back to the user on unlock.
 */
using UnityEngine;
using System.Collections.Generic;
using com.ootii.Messages;
using DG.Tweening;

public class UnlockPanel : MonoBehaviour {
	public		UIButton			closeButton;
	public		Transform			cardContainer;
	public		ItemCard			itemCard;
	public		UILabel				idLabel;
	public		UILabel				infoLabel;
	
	public		UIGrid				lockGrid;
	public		List<LockButton>	lockButtons;
	
	public		bool				didUnlock;

	private		int					_unlockCost;
	private		ContendedItem		_ci;
	private		MSLockColor			_selectedLockColor;
	
	// == MONOBEHAVIOR =================================
	void OnEnable() {
		// The listener exists only between OnEnable and OnDisable, so selections sent while the
		// component is disabled are ignored.
		MessageDispatcher.AddListener ("SelectLock",  SelectLockHandler);
	}
	
	void OnDisable() {
		MessageDispatcher.RemoveListener ("SelectLock", SelectLockHandler);
	}
	
	private void SelectLockHandler(IMessage message) {
		// Message data must be a boxed int; the double cast turns it into the enum value.
		MSLockColor lockColor = (MSLockColor)((int)message.Data);
		SelectLock(lockColor);
	}

	public void Open() {
		UIPanelTransitions.SlideInFromRight(gameObject);
	}
	
	public void Close() {
		UIPanelTransitions.SlideInFromLeft(SceneSingleton<MenuSceneController>.Instance.stashPanel.gameObject);
		SceneSingleton<MenuSceneController>.Instance.stashPanel.UpdateView();
		UIPanelTransitions.SlideOutRight(gameObject);
	}
	
	// == START ================================================
	void Start() {
		EventDelegate.Set(closeButton.onClick, Close);
	}
	
	
	// == PUBLIC METHODS ============================================
	public void Init(ContendedItem ci) {
		_ci			= ci;
		didUnlock	= false;
		Open();
		
		itemCard.SetItemFrom(_ci.item);

		// Shuffling gives a new color-to-button mapping on every Init; lockButtons must hold at
		// least six entries for the loop below.
		var locks = new List<MSLockColor>() {MSLockColor.White, MSLockColor.Red, MSLockColor.Green, MSLockColor.Blue, MSLockColor.Purple, MSLockColor.Yellow};
		locks.Shuffle();
		
		if (ci.IsStolen()) {
			idLabel.text	= string.Format("Stolen by {0}", ci.stealerName);
		}
		else {
			idLabel.text	= string.Format("Stolen from {0}", ci.victimName);
		}
		infoLabel.text	= ci.GetChancesLeftString();

		lockGrid.gameObject.SetActive(true);
		for (int i = 0; i < 6; i++) {
			lockButtons[i]	.SetColor(locks[i]);
			lockButtons[i]	.Enable();
			
			if (ci.colorsTried.Contains(locks[i])) {
				lockButtons[i]	.Disable();
			}
		}
		
		cardContainer.transform.localPosition = new Vector3(0, -40, 0);
	}
	
	public void SelectLock(MSLockColor lockColor) {
		_selectedLockColor	= lockColor;
		
		// The price rises per attempt: 3 chances left costs 0, 2 costs 1000 and 1 costs 5000. Any
		// other count still records the selected color but opens no dialog and leaves _unlockCost
		// unchanged.
		if (_ci.chancesLeft == 3) {
			_unlockCost = 0;
			Singleton<PopupController>.Instance.Confirm(string.Format("{0} Lock", lockColor.ToString()), "This is your first unlock attempt. It will cost 0 credits.", null, OnConfirmUnlockCost, "Cancel", "Ok");
		}
		else if (_ci.chancesLeft == 2) {
			_unlockCost = 1000;
			Singleton<PopupController>.Instance.Confirm(string.Format("{0} Lock", lockColor.ToString()), "This is your second unlock attempt. It will cost 1000 credits.", null, OnConfirmUnlockCost, "Cancel", "Ok");
		}
		else if (_ci.chancesLeft == 1) {
			_unlockCost = 5000;
			Singleton<PopupController>.Instance.Confirm(string.Format("{0} Lock", lockColor.ToString()), "This is your last unlock attempt. It will cost 5000 credits.", null, OnConfirmUnlockCost, "Cancel", "Ok");
		}
	}

	private void OnConfirmUnlockCost() {
		// Coins are only checked here; they are deducted in OnAttemptUnlock after the service
		// reports success.
		if (UserData.Coins >= _unlockCost) {
			SSService.AttemptUnlock(_ci, _selectedLockColor, OnAttemptUnlock);
			Singleton<PopupController>.Instance.Wait("Notification", "Attempting to unlock ...");
		}
		else {
			Singleton<PopupController>.Instance.NotEnoughCurrency(MSCurrency.Credits, OnStoreRedirect);
		}
	}
	
	private void OnStoreRedirect() {
		Close();
		SceneSingleton<MenuSceneController>.Instance.OpenShopPanel();
		SceneSingleton<ShopPanel>.Instance.OnSelectIAP();
	}

	private void OnAttemptUnlock(SSResult result) {
		Singleton<PopupController>.Instance.Clear();
		// Only a successful reply spends credits and uses up a chance. Code 1004 closes the panel
		// after requesting a refreshed item list, and any other error just shows a notice with
		// nothing charged.
		if (result.code == ErrorCode.None) {
			UserData.SpendCurrency(MSCurrency.Credits, _unlockCost);
			MessageDispatcher.SendMessage("UpdateCurrency");
			for (int i = 0; i < 6; i++) {
				if (lockButtons[i].lockColor == _selectedLockColor) {
					lockButtons[i]	.Disable();
				}
			}

			if ((string) result.data[ "status" ] == "unlocked") {
				didUnlock	= true;
			}
			
			CheckUnlockState();
		}
		else if (result.code == 1004) {
			MessageDispatcher.SendMessage("RefreshContendedItems");
			Close();
			Singleton<PopupController>.Instance.Notify("Unlock Failed", "Stealback period has expired.", null, "Ok");
		}
		else {
			Singleton<PopupController>.Instance.Notify("Notification", "Error contacting item server.", null, "Ok");
		}
	}

	private void CheckUnlockState() {
		// The count drops locally for every completed attempt, right or wrong; for example, a
		// wrong guess at 3 leaves 2, and the next SelectLock costs 1000.
		_ci.chancesLeft--;
		if (didUnlock == false) {
			if (_ci.chancesLeft <= 0) {
				cardContainer.DOLocalMoveY(-92, 0.3f);
				infoLabel.text = string.Format("Wrong lock color! You were unable to recover this item.");
				lockGrid.gameObject.SetActive(false);
			}
			else {
				infoLabel.text = string.Format("Wrong lock color! You have {0} chances left", _ci.chancesLeft);
			}
		}
		else {
			cardContainer.DOLocalMoveY(-92, 0.3f);
			infoLabel.text = string.Format("Success! Item recovered.");
			lockGrid.gameObject.SetActive(false);
			
			// The recovered item is returned unequipped, added to the user's items and saved to
			// the cloud.
			_ci.item.isEquipped = false;
			
			UserData.AddItem(_ci.item);
			SSService.CloudSave();
		}
	}
}
