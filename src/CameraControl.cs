using UnityEngine;

/// <summary>
/// Singleton for triggering camera shake; GetInstance returns null until Awake has run.
/// </summary>
public class CameraControl : MonoBehaviour {

	public GameObject camera;
	Animator cameraAni;

	private static CameraControl _instance;

	public static CameraControl GetInstance ()
	{
		return _instance;
	}


	void Awake(){

		_instance = gameObject.GetComponent<CameraControl> ();
		cameraAni = camera.GetComponent<Animator> ();

	}



	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	public void CameraShake()
	{
		// Needs an Animator on camera with a "shake" trigger parameter.
		cameraAni.SetTrigger ("shake");
	}
}
