/*
 * Scene singleton whose InitSession method performs no work.
 */
using UnityEngine;

public class LoginModel : SceneSingleton<LoginModel> {

	public void InitSession() {
	}
}
