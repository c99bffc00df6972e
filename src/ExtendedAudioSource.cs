/*
 * Plays a clip on a new instance of the sound prefab, parented to this object. The prefab needs an
 * AudioSource and an AutoDestroy; the AutoDestroy lifetime is set to the clip's length plus three
 * seconds.
 */
using UnityEngine;

namespace ZENTETRA
{
    public class ExtendedAudioSource : MonoBehaviour
    {
        [SerializeField]
        private GameObject sound;

        public void PlayAudioClip(AudioClip audioClip)
        {
            GameObject soundObject = Instantiate(sound, transform);
            soundObject.GetComponent<AudioSource>().clip = audioClip;
            soundObject.GetComponent<AudioSource>().Play();
            soundObject.GetComponent<AutoDestroy>().LifeTime = audioClip.length + 3.0f;
        }
    }
}
