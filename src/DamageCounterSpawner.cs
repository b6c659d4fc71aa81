/*
 * Keeps one on-screen damage counter that sums hits landing within 1.6 seconds of each other and
 * restarts a scale pop on each hit. Update counts the timer down and clears the counter and totals
 * once it runs out.
 */
using UnityEngine;
using DG.Tweening;

public class DamageCounterSpawner : SceneSingleton<DamageCounterSpawner>
{
	public GameObject prefab;
	public GameObject parent;
	public float timer = 0;

	private int _damageTotal = 0;
	private int _prevDamage = 0;
	private GameObject _currentCounter;

	public void Spawn(int value)
	{
		// Counter still alive: for example, hits of 30 then 20 show 50, and the timer restarts at
		// 1.6.
		if (timer > 0)
		{
			timer = 1.6f;
			_damageTotal = _prevDamage + value;
			_currentCounter.GetComponent<DamageCounter>().Init(_prevDamage, _damageTotal);
			_prevDamage = _damageTotal;
		}
		else
		{
			timer = 1.6f;
			_currentCounter = NGUITools.AddChild(parent, Resources.Load("DmgCounter") as GameObject);
			_currentCounter.GetComponent<DamageCounter>().Init(0, value);
			_currentCounter.transform.localPosition = new Vector3(0f, 0f, 0f);
			_prevDamage = value;
		}
		
		// Killing tweens on the transform stops the previous pop so the new one starts cleanly.
		DOTween.Kill(_currentCounter.transform);
		_currentCounter.transform.localScale = new Vector3(1.2f, 1.2f, 1.2f);
		_currentCounter.transform.DOScale(Vector3.one, 0.3f).SetEase(Ease.Linear);
		_currentCounter.transform.DOScale(Vector3.zero, 0.3f).SetDelay(1.0f).SetEase(Ease.Linear);
	}

	void Update()
	{
		if (_currentCounter != null)
			timer -= Time.deltaTime;

		if (timer <= 0)
		{
			_prevDamage = 0;
			_damageTotal = 0;
			Destroy(_currentCounter);
		}
	}
}
