/*
 * When standAloneComponent is set, Start plays each name in videoNamesToPlay full-screen in order,
 * skippable by input, then loads sceneToLoad.
 */
using UnityEngine;
using System.Collections;

public class VideoVisualizer : MonoBehaviour
{
	#region public members
	public bool standAloneComponent = false;
	#endregion
	#region private members
	private AudioSource audioSource;
	public string[] videoNamesToPlay;
	public float[] videoDurations;
	public string sceneToLoad;

	#endregion

	#region ressources
	#endregion

	void Awake()
	{
		audioSource = this.gameObject.AddComponent<AudioSource>();
		audioSource.rolloffMode = AudioRolloffMode.Linear;
	}

	// Use this for initialization
	void Start()
	{
		if (standAloneComponent == true)
		{
			playCurrentVideos(null, null,sceneToLoad);
		}
	}

	private void playCurrentVideos(Object[] videos, Object[] audioClips, string sceneToLoadAfterwards)
	{
		StartCoroutine("playIphoneMovies");
	}

	private IEnumerator playIphoneMovies()
	{
		for (int i = 0; i < this.videoNamesToPlay.Length; i++)
		{
			Handheld.PlayFullScreenMovie(this.videoNamesToPlay[i], 
			                             Color.black, 
			                             FullScreenMovieControlMode.CancelOnInput,
			                             FullScreenMovieScalingMode.Fill);
			// Yields one frame before the next movie.
			yield return 0;
		}

		// Runs after the loop, so an empty videoNamesToPlay loads the scene at once.
		Application.LoadLevel(this.sceneToLoad);
	}

	void OnGUI()
	{
	}
}
