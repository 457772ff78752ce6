using UnityEngine;

public class Singleton<T> : MonoBehaviour where T : MonoBehaviour {

	private static T m_Instance;

	private static bool m_ShuttingDown = false;

	private static object m_Lock = new object();

	public static T Instance {
		get {
			// Once any instance has quit or been destroyed, this returns null instead of creating
			// a new object during teardown.
			if (m_ShuttingDown) {
				return null;
			}

			lock (m_Lock) {
				// An existing instance is found first. Only a newly created one is made persistent
				// across scene loads.
				if (m_Instance == null) {

					// Search for existing instance.
					m_Instance = (T)FindObjectOfType(typeof(T));

					// Create new instance if one doesn't already exist.
					if (m_Instance == null) {
						// Need to create a new GameObject to attach the singleton to
						var singletonObject = new GameObject ();
						m_Instance = singletonObject.AddComponent<T> ();
						singletonObject.name = typeof(T).ToString () + " (Singleton)";

						// Make instance persistent.
						DontDestroyOnLoad (singletonObject);
					}
				}

				return m_Instance;
			}
		}
	}

	private void OnApplicationQuit()
	{
		m_ShuttingDown = true;
	}

	private void OnDestroy()
	{
		m_ShuttingDown = true;
	}
}
