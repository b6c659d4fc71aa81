/*
 * Plays a short animated comparison of the player's and opponent's chosen actions. Display stores
 * both actions and a completion callback in fields, then starts a coroutine that fades the two
 * sigils and arrows in, waits, resolves the matchup into a win, loss, neutral or clash animation
 * with a matching dispatcher message, waits again, fades everything out and invokes the callback.
 * The coroutine reads the stored fields at each step, so calling Display again before a sequence
 * ends changes what the earlier run compares and calls back.
 */
using UnityEngine;
using System.Collections;
using com.ootii.Messages;
using DG.Tweening;

public class SigilPanel : SceneSingleton<SigilPanel> {
	public	UISprite	playerArrow;
	public	UISprite	opponentArrow;
	public	UITexture	playerSigil;
	public	UITexture	opponentSigil;

	/// <summary>
	/// Set by Display and invoked at the end of displaySequence without a null check, so callers
	/// must supply a callback.
	/// </summary>
	private	System.Action			_onSigilComplete;
	private MSAction				_playerAction;
	private MSAction				_opponentAction;
	
	public void Display(MSAction playerAction, MSAction opponentAction, System.Action OnSigilComplete) {
		_onSigilComplete		= OnSigilComplete;
		_playerAction			= playerAction;
		_opponentAction			= opponentAction;
		
		StartCoroutine(displaySequence());
	}


	/// <summary>
	/// The sequence takes 0.6s plus 1.0s; the callback fires right after the 0.3s fade-out tweens
	/// start, not after they finish.
	/// </summary>
	private IEnumerator displaySequence() {
		showSigils();
		yield return new WaitForSeconds(0.6f);
		
		compareSigils();
		yield return new WaitForSeconds(1.0f);

		hideSigils();
		_onSigilComplete();
	}

	/// <summary>
	/// Resolves the matchup table: FastAttack beats StrongAttack and Recover, StrongAttack beats
	/// Defend and Recover, Defend beats FastAttack, equal attacks clash, and Defend or Recover
	/// against Defend or Recover is neutral. For example, player Defend against opponent
	/// StrongAttack calls result_win(opponentSigil, playerSigil), which is a loss. An action
	/// outside these four leaves the sigils in place and sends no message.
	/// </summary>
	private void compareSigils() {
		if (_playerAction == MSAction.FastAttack) {
			if (_opponentAction == MSAction.Defend) {
				result_win(opponentSigil, playerSigil);
			}
			else if (_opponentAction == MSAction.FastAttack) {
				result_clash();
			}
			else if (_opponentAction == MSAction.StrongAttack) {
				result_win(playerSigil, opponentSigil);
			}
			else if (_opponentAction == MSAction.Recover) {
				result_win(playerSigil, opponentSigil);
			}
		}
		else if (_playerAction == MSAction.Defend) {
			if (_opponentAction == MSAction.Defend) {
				result_neutral();
			}
			else if (_opponentAction == MSAction.FastAttack) {
				result_win(playerSigil, opponentSigil);
			}
			else if (_opponentAction == MSAction.StrongAttack) {
				result_win(opponentSigil, playerSigil);
			}
			else if (_opponentAction == MSAction.Recover) {
				result_neutral();
			}
		}
		else if (_playerAction == MSAction.StrongAttack) {
			if (_opponentAction == MSAction.Defend) {
				result_win(playerSigil, opponentSigil);
			}
			else if (_opponentAction == MSAction.FastAttack) {
				result_win(opponentSigil, playerSigil);
			}
			else if (_opponentAction == MSAction.StrongAttack) {
				result_clash();
			}
			else if (_opponentAction == MSAction.Recover) {
				result_win(playerSigil, opponentSigil);
			}
		}
		else if (_playerAction == MSAction.Recover) {
			if (_opponentAction == MSAction.Defend) {
				result_neutral();
			}
			else if (_opponentAction == MSAction.FastAttack) {
				result_win(opponentSigil, playerSigil);
			}
			else if (_opponentAction == MSAction.StrongAttack) {
				result_win(opponentSigil, playerSigil);
			}
			else if (_opponentAction == MSAction.Recover) {
				result_neutral();
			}
		}
	}

	private void hideSigils() {
		DOTween.To(()=> playerSigil.alpha, x=> playerSigil.alpha = x, 0, 0.3f).SetEase(	Ease.Linear);
		DOTween.To(()=> opponentSigil.alpha, x=> opponentSigil.alpha = x, 0, 0.3f).SetEase(	Ease.Linear);

		DOTween.To(()=> playerArrow.alpha, x=> playerArrow.alpha = x, 0, 0.3f).SetEase(	Ease.Linear);
		DOTween.To(()=> opponentArrow.alpha, x=> opponentArrow.alpha = x, 0, 0.3f).SetEase(	Ease.Linear);
	}
	
	private void showSigils() {
		// Hiding only fades alpha to zero, so the objects are reactivated here and their alpha is
		// reset to 0 below, letting a repeated run start invisible and fade in again.
		playerSigil.gameObject.SetActive(true);
		opponentSigil.gameObject.SetActive(true);

		playerSigil.transform.localPosition		= new Vector3(-UIDisplaySize.width * 0.25f, 0, 0);
		opponentSigil.transform.localPosition	= new Vector3(UIDisplaySize.width * 0.25f, 0, 0);
		
		playerArrow.gameObject.SetActive(true);
		opponentArrow.gameObject.SetActive(true);

		playerArrow.transform.localPosition		= new Vector3(-100, 0, 0);
		opponentArrow.transform.localPosition	= new Vector3(100, 0, 0);
		
		// Texture names come from the enum's name, so Defend loads "SigilDefend"; any action shown
		// needs a resource with the matching name.
		playerSigil.mainTexture						= GameResources.GetUITexture(string.Format("Sigil{0}", _playerAction));
		opponentSigil.mainTexture					= GameResources.GetUITexture(string.Format("Sigil{0}", _opponentAction));
		
		playerSigil.alpha							= 0;
		opponentSigil.alpha							= 0;

		playerArrow.alpha							= 0;
		opponentArrow.alpha							= 0;

		DOTween.To(()=> playerSigil.alpha, x=> playerSigil.alpha = x, 1, 0.3f).SetEase(	Ease.Linear);
		DOTween.To(()=> opponentSigil.alpha, x=> opponentSigil.alpha = x, 1, 0.3f).SetEase(	Ease.Linear);

		DOTween.To(()=> playerArrow.alpha, x=> playerArrow.alpha = x, 1, 0.3f).SetEase(	Ease.Linear);
		DOTween.To(()=> opponentArrow.alpha, x=> opponentArrow.alpha = x, 1, 0.3f).SetEase(	Ease.Linear);
	}
	
	/// <summary>
	/// The side is chosen by comparing winner with opponentSigil, so the arguments must be the two
	/// sigil fields. When the opponent wins, the player's sigil and arrow slide off to the left and
	/// PhaseLost is sent. Otherwise the opponent's slide off to the right and PhaseWon is sent. In
	/// both cases the winning sigil settles at x = 0.
	/// </summary>
	private void result_win(UITexture winner, UITexture loser) {
		if (winner == opponentSigil) {
			winner	.transform	.DOLocalMoveX(0, 0.8f, false).SetEase(	Ease.OutElastic);
			loser	.transform	.DOLocalMoveX(-UIDisplaySize.width, 0.8f, false).SetEase(	Ease.InQuad);

			playerArrow		.transform	.DOLocalMoveX(-UIDisplaySize.width, 0.6f, false).SetEase(	Ease.InQuad);
			opponentArrow	.transform	.DOLocalMoveX(-150, 0.6f, false).SetEase(	Ease.OutQuad);
			
			MessageDispatcher.SendMessage("PhaseLost");
		}
		else {
			winner	.transform	.DOLocalMoveX(0, 0.8f, false).SetEase(	Ease.OutElastic);
			loser	.transform	.DOLocalMoveX(UIDisplaySize.width, 0.8f, false).SetEase(	Ease.InQuad);

			playerArrow		.transform	.DOLocalMoveX(150, 0.6f, false).SetEase(	Ease.OutQuad);
			opponentArrow	.transform	.DOLocalMoveX(UIDisplaySize.width, 0.6f, false).SetEase(	Ease.InQuad);
			
			MessageDispatcher.SendMessage("PhaseWon");
		}
	}
	
	private void result_neutral() {
		playerSigil		.transform	.DOLocalMoveX(-200, 0.8f, false).SetEase(	Ease.OutBounce);
		opponentSigil	.transform	.DOLocalMoveX(200, 0.8f, false).SetEase(	Ease.OutBounce);
		
		playerArrow		.transform	.DOLocalMoveX(-30, 0.6f, false).SetEase(	Ease.OutBounce);
		opponentArrow	.transform	.DOLocalMoveX(30, 0.6f, false).SetEase(	Ease.OutBounce);

		MessageDispatcher.SendMessage("PhaseNeutral");
	}

	/// <summary>
	/// Uses the same motion as result_neutral; only the dispatched message differs.
	/// </summary>
	private void result_clash() {
		playerSigil		.transform	.DOLocalMoveX(-200, 0.8f, false).SetEase(	Ease.OutBounce);
		opponentSigil	.transform	.DOLocalMoveX(200, 0.8f, false).SetEase(	Ease.OutBounce);
		
		playerArrow		.transform	.DOLocalMoveX(-30, 0.6f, false).SetEase(	Ease.OutBounce);
		opponentArrow	.transform	.DOLocalMoveX(30, 0.6f, false).SetEase(	Ease.OutBounce);
		
		MessageDispatcher.SendMessage("PhaseClash");
	}
}
