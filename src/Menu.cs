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

		public void Play()
        {
			SceneManager.LoadScene(1);
			// Keeps the music object alive across the scene change, so it carries on into the
			// game.
			DontDestroyOnLoad(music);
        }

		public void GoToMenu()
        {
			SceneManager.LoadScene(0);
        }

		public void Exit()
        {
			Application.Quit();
        }
	}
}
