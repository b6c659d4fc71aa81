/*
 * Turns off emission on every child particle system when enabled, then after one frame turns
 * emission back on and replays each system with its children.
 */
using UnityEngine;
using System.Collections;

//Shuriken support for buggy Unity Editor
public class CFX_ShurikenThreadFix : MonoBehaviour {

	private ParticleSystem[] systems;

	void OnEnable()
	{
		systems = GetComponentsInChildren<ParticleSystem>();

		foreach (ParticleSystem ps in systems)
		{
			ps.enableEmission = false;
		}

		StartCoroutine("WaitFrame");
	}

	IEnumerator WaitFrame()
	{
		yield return null;//1 frame
		
		foreach (ParticleSystem ps in systems)
		{
			ps.enableEmission = true;
			ps.Play(true);
		}
	}

}
