/*
 * Applies the menu's sound settings to six AudioSource channels and plays clicks, fades, one-shot
 * clips and a repeating tick through them. UpdateData pulls mute flags and volumes from
 * MenuController, so it must run again after those settings change; the play methods only start or
 * stop sources.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class AudioController : MonoBehaviour
{
    public static AudioController Instance;

    [HideInInspector]
    public bool audioBack, audioAction;
    [HideInInspector]
    public float volumeBack, volumeAction;

    public AudioSource sourceBackground, sourceClick, sourceFade,sourceOtherBG,sourceOtherAC,sourceTimeTick;
  
    void Awake()
    {
        // The first instance to wake keeps Instance; a later one does not replace it and is not
        // destroyed here.
        if (!Instance)
        {
            Instance = this;
        }
    }

    void Start()
    {
        
    }

    public void UpdateData()
    {
        // In the Login scene no settings are read, so whatever values volumeBack and volumeAction
        // already hold are applied unchanged.
        if (SceneManager.GetActiveScene().name != "Login")
        {
            sourceBackground.mute = !MenuController.Instance.audioBack;
            volumeBack = MenuController.Instance.volumeBack;


            sourceClick.mute = !MenuController.Instance.audioAc;
            volumeAction = MenuController.Instance.volumeAc;

            sourceFade.mute = !MenuController.Instance.audioAc;
          
            sourceOtherBG.mute = !MenuController.Instance.audioBack;
       
            sourceOtherAC.mute = !MenuController.Instance.audioAc;
        }

        // sourceTimeTick never has its mute changed here; it only follows the action volume.
        sourceBackground.volume = volumeBack;
        
        sourceClick.volume = volumeAction;
      
        sourceFade.volume = volumeAction;
      
        sourceOtherAC.volume = volumeAction;
       
        sourceOtherBG.volume = volumeBack;
     
        sourceTimeTick.volume = volumeAction;


    }
    
    public void PlaySound(AudioClip clip, bool isBG = false)
    {
        if (clip == null) return;
        if (isBG == false)
        {
            sourceOtherAC.PlayOneShot(clip);
        }
        else
        {
            sourceOtherBG.PlayOneShot(clip);
        }
    }
    public void AudioClick()
    {
        sourceClick.Play();
    }
    public void AudioFade()
    {
        sourceFade.Play();
    }
    public void StartTick()
    {
        if (sourceTimeTick.isPlaying == false) sourceTimeTick.Play();
    }
    public void StopTick()
    {
        if (sourceTimeTick.isPlaying) sourceTimeTick.Stop();
    }
}
