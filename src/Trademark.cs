/*
 * Runs a splash sequence: it fades the canvas group in, holds for timeDelay seconds, fades it out,
 * then loads sceneLoad by name, which must be a scene in the build.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using UnitySceneManagement = UnityEngine.SceneManagement.SceneManager;

public class Trademark : MonoBehaviour {
	public CanvasGroup group;
	public float timeDelay = 2;
	public string sceneLoad = string.Empty;
	
	void Start () {
		group.alpha = 1;
		StartCoroutine(FadeIn());
	}
	
	IEnumerator FadeIn(){
		group.alpha = 0;
		while(group.alpha < 1){
			// Twenty steps of 0.05 every 0.05 s take about one second; the assignment after the
			// loop sets the exact end value.
			group.alpha += 0.05f;
			yield return new WaitForSeconds(0.05f);
		}
		group.alpha = 1;
		yield return new WaitForSeconds(timeDelay);
		StartCoroutine(FadeOut());
	}
	
	IEnumerator FadeOut(){
		group.alpha = 1;
		while(group.alpha > 0){
			group.alpha -= 0.05f;
			yield return new WaitForSeconds(0.05f);
		}
		group.alpha = 0;
		UnitySceneManagement.LoadScene (sceneLoad);
	}
}
