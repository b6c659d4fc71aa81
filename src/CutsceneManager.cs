/*
 * Plays Cinema Director cutscenes one at a time, pausing whichever was running before restarting
 * the next from time zero. A BeginIntro message fades the black intro panel out over 0.3 seconds
 * and starts the versus intro. When the intro finishes, a NewTurn message is sent and the standby
 * cutscene plays. Other callers pick battle cutscenes through the public Play methods.
 */
using UnityEngine;
using com.ootii.Messages;
using CinemaDirector;
using DG.Tweening;

public class CutsceneManager : SceneSingleton<CutsceneManager>
{
	public UIPanel introBlackScreen;
	public Cutscene intro;
	public Cutscene introVS;
	public Cutscene standby;
	public Cutscene standby2;
	public Cutscene playerCrit;
	public Cutscene opponentCrit;
	public Cutscene clash;
	public Cutscene playerDefend;
	public Cutscene opponentDefend;

	public Cutscene currentCutscene;
	public int standbyIndex = 0;

	void OnEnable()
	{
		MessageDispatcher.AddListener("BeginIntro", OnMSBeginIntro);
	}

	void OnDisable()
	{
		MessageDispatcher.RemoveListener("BeginIntro", OnMSBeginIntro);
	}

	void OnMSBeginIntro(IMessage message)
	{
		DOTween.To(()=> introBlackScreen.alpha, x=> introBlackScreen.alpha = x, 0f, 0.3f).SetEase(Ease.Linear);
		Play(introVS, OnIntroVSCutsceneComplete);
	}

	void Awake()
	{
		// Starts fully black so nothing shows until BeginIntro fades the panel out.
		introBlackScreen.alpha = 1;
		currentCutscene = null;
	}

	void OnIntroCutsceneComplete(object sender, CutsceneEventArgs e)
	{
		Play(introVS, OnIntroVSCutsceneComplete);
	}

	void OnIntroVSCutsceneComplete(object sender, CutsceneEventArgs e)
	{
		MessageDispatcher.SendMessage("NewTurn");
		Standby();
	}

	void OnStandbyCutsceneComplete(object sender, CutsceneEventArgs e)
	{
		Standby();
	}

	public void Standby()
	{
		Play(standby);
	}

	public void PlayClash()
	{
		Play(clash);
	}

	public void PlayPlayerCrit()
	{
		Play(playerCrit);
	}

	public void PlayPlayerDefend()
	{
		Play(playerDefend);
	}

	public void PlayOpponentDefend()
	{
		Play(opponentDefend);
	}

	public void PlayOpponentCrit()
	{
		Play(opponentCrit);
	}

	public void Play(Cutscene cutscene, CutsceneHandler onComplete = null)
	{
		if (currentCutscene != null)
		{
			currentCutscene.Pause();
		}

		currentCutscene = cutscene;

		if (onComplete != null)
		{
			currentCutscene.CutsceneFinished += onComplete;
		}
		// Rewinding to zero makes a replayed cutscene start from its beginning rather than where
		// it was paused.
		currentCutscene.SetRunningTime(0);
		currentCutscene.Play();
	}
}
