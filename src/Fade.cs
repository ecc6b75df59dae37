/*
 * Full-screen fade using a CanvasGroup: it fades in when loaded and fades out before loading
 * another scene, blocking clicks while the overlay is up.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class Fade : MonoBehaviour
{
    CanvasGroup fade;
    public static Fade Instance;
    public Animator aniEffectMenu;
    bool playAniEffect = false;
    void Awake()
    {
        Instance = this;
        fade = GetComponent<CanvasGroup>();
        // Steps of 0.05 alpha every 0.05 seconds take about 20 steps, roughly one second, from
        // opaque to clear.
        StartCoroutine(FadeIn(0.05f));
    }   
    IEnumerator FadeIn(float timeW)
    {
        fade.alpha = 1;
        while (fade.alpha > 0)
        {
            fade.alpha -= timeW;
            // Fires the menu animation trigger once, when alpha first drops below 0.75.
            if(fade.alpha < 0.75f && aniEffectMenu != null && playAniEffect == false)
            {
                aniEffectMenu.SetTrigger("TriPlay");
                playAniEffect = true;
            }
            yield return new WaitForSeconds(timeW);
        }
        fade.alpha = 0;
        fade.blocksRaycasts = false;
    }
    IEnumerator FadeOut(float timeW)
    {
        fade.blocksRaycasts = true;
        fade.alpha = 0;
        while (fade.alpha < 1)
        {
            fade.alpha += timeW;
            yield return new WaitForSeconds(timeW);
        }
        fade.alpha = 1;
    }
    IEnumerator FadeOutScene(float timeW, string name)
    {
        fade.blocksRaycasts = true;
        fade.alpha = 0;
        while (fade.alpha < 1)
        {
            fade.alpha += timeW;
            yield return new WaitForSeconds(timeW);
        }
        fade.alpha = 1;
        // The scene loads only after alpha reaches 1, so the overlay hides the switch.
        SceneManager.LoadScene(name);
    }
    public void ChangeScene(string name)
    {
        StartCoroutine(FadeOutScene(0.05f, name));
    }
}
