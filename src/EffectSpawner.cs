/*
 * Instantiates particle prefabs loaded from Resources and places them around fighters or UI; each
 * method positions and orients the new object.
 */
using UnityEngine;

public class EffectSpawner : SceneSingleton<EffectSpawner> {

	public void SpawnHitStrike(GameObject attacker, string particleId)
	{
		GameObject newPartical = Instantiate(Resources.Load(particleId)) as GameObject;
		// Placed 0.7 units ahead of the attacker along its facing and 0.5 up, near where the blow
		// lands.
		Vector3 pos = attacker.transform.position + attacker.transform.forward * 0.7f + new Vector3(0f, 0.5f, 0f);
		newPartical.transform.position = pos;
	}

	public void SpawnClashPS()
	{
		GameObject newPartical = Instantiate(Resources.Load("Particles/ClashPS")) as GameObject;
		newPartical.transform.position = new Vector3(0, 1, 0);
	}

	public void SpawnBlockParticle(PlayerController defender)
	{
		// The block effect sits 0.5 ahead of the defender and copies its rotation, so it shares
		// the defender's facing.
		Vector3 pos = defender.transform.position + defender.transform.forward * 0.5f + new Vector3(0f, 0.5f, 0f);
		GameObject particleObj = Instantiate(Resources.Load("Particles/BlockPS")) as GameObject;
		particleObj.transform.position = pos;
		particleObj.transform.rotation = defender.transform.rotation;
	}

	public void SpawnRecoverPS(GameObject recoverer)
	{
		Vector3 pos = recoverer.transform.position;
		GameObject particleObj = Instantiate(Resources.Load("Particles/RecoverPS")) as GameObject;
		particleObj.transform.position = pos;
	}

	public void SpawnDashLine(GameObject attacker)
	{
		GameObject particleObj = Instantiate(Resources.Load("Particles/DashLinePS")) as GameObject;
		Vector3 pos = attacker.transform.position;
		particleObj.transform.position = pos;
		// Only yaw is copied, so the dash line stays level even if the attacker is tilted.
		particleObj.transform.rotation = Quaternion.Euler(0, attacker.transform.rotation.eulerAngles.y, 0);
	}

	public void SpawnHealthBarShatter(Vector3 v, UIWidget lifeBar)
	{
		// Added under the life bar's parent and given the bar's render order via
		// RenderQueueModifier so it draws with it; v is a local offset.
		GameObject shatterLifeBar = NGUITools.AddChild(lifeBar.transform.parent.gameObject, Resources.Load("Particles/LifeBarShatterPS") as GameObject);
		shatterLifeBar.GetComponent<RenderQueueModifier>().Apply(lifeBar);
		shatterLifeBar.transform.localPosition = v;
	}
}
