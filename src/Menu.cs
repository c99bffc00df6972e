using UnityEngine;
using UnityEngine.SceneManagement;

namespace ZENTETRA
{
	/// <summary>
	/// Scene 0 is the menu and scene 1 the game, by build index.
	/// </summary>
	public class Menu : MonoBehaviour
    {
        [SerializeField]
        private GameObject music;
        private static GameObject keptMusic;

		public void Play()
        {
			SceneManager.LoadScene(1);
			// Keeps the music object alive across the scene change, so it carries on into the
			// game; GoToMenu lets it go, as the menu brings its own.
			DontDestroyOnLoad(music);
			keptMusic = music;
        }

		public void GoToMenu()
        {
			Destroy(keptMusic);
			SceneManager.LoadScene(0);
        }

		public void Exit()
        {
			Application.Quit();
        }
	}
}
