/*
 * After a one-second pause, calls the music crossfader with no track and runs a screen transition.
 * It then waits two more seconds and loads the CabinDream scene.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;

public class CabinBoysScript : MonoBehaviour
{
	public void LoadDream()
	{
		StartCoroutine(LoadDreamCor());
	}

	private IEnumerator LoadDreamCor()
	{
		yield return new WaitForSeconds(1f);
		BGMCrossFadeScript.Instance.FadeTo(null);
		yield return MainCameraScript.Instance.DoTransition(3f, 0f, 1f, 0.002f, false);
		yield return new WaitForSeconds(2f);
		SceneManager.LoadScene("CabinDream");
	}
}
