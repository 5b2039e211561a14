/*
 * Login hook reached through a static Instance: Login opens a network loading dialog whose
 * callback disconnects the Session, and OnClickToStart starts the network.
 */
using UnityEngine;

public class HSPController : MonoBehaviour {
	static HSPController instance = null;
	bool bLogined = false;

	public static HSPController Instance {
		get { return instance; }
	}

	public bool IsLogined {
		get { return bLogined; }
	}

	void Awake() {
		// Each Awake overwrites the static, so the most recently awakened component becomes
		// Instance.
		instance = this;
	}

	void Check() {
	}

	void Start() { 
	}

	public void Login() {
		Check();

		LoadingDialog.Instance.StartLoad(LoadingDialog.LOADINGTYPE.NETWORK, 10, () => {
			Session.Instance.Disconnect();
		});
	}

	public void Logout () {
		Check();
	}

	void OnClickToStart() {
		Session.Instance.StartNetwork ();
	}
}
