/*
 * Keeps one audio object alive across scene loads and plays background music and indexed effects
 * through its single AudioSource. Other scripts reach it through the static Instance set in Awake.
 */
using UnityEngine;

public class AudioManager : MonoBehaviour
{
    public static AudioManager Instance;
    AudioSource audioSource;
    public AudioClip[] audioClips;


    private void Awake() {
        if (Instance == null)
        {
            Instance = this;
            DontDestroyOnLoad(gameObject);

            audioSource = GetComponent<AudioSource>();
        }
        else
        {
            // A second copy, such as one created when the scene reloads, removes itself so the
            // first instance and its playing music survive.
            Destroy(gameObject);
        }
    }

    public void CheckBG() {
        if(audioSource.isPlaying == false){
            audioSource.Play();
        }
    }
    public void Play(int index, bool bgOver = false){
        
        if(bgOver) audioSource.Stop();
        // The index must lie within audioClips. The effect layers over current playback unless
        // bgOver stopped it first.
        audioSource.PlayOneShot(audioClips[index]);
        
        
    }

    private void Start() {
    }

    private void Update() {
    }
}
