/*
 * Fades the background music's volume in coroutines at two units per second. Each fade stops the
 * one before it, so the latest call wins. FadeOut snaps to its target at the end. For example,
 * going from 1 to 0.05 takes about 0.475 seconds.
 */
using UnityEngine;
using System.Collections;

[RequireComponent(typeof(AudioSource))]
public class ThemeMusic : MonoBehaviour
{
  private AudioSource _source;

  public void Awake()
  {
    _source = GetComponent<AudioSource>();
  }

  public void FadeIn()
  {
    StopAllCoroutines();
    StartCoroutine(FadeAudioIn());
  }

  IEnumerator FadeAudioIn()
  {
    float vol = _source.volume;
    while(vol < 1.0f)
    {
      vol += Time.deltaTime * 2.0f;
      _source.volume = vol;
      yield return null;
    }
  }

  public void FadeOut(float low)
  {
    StopAllCoroutines();
    StartCoroutine(FadeAudioOut(low));
  }

  IEnumerator FadeAudioOut(float low)
  {
    float vol = _source.volume;
    while(vol > low)
    {
      vol -= Time.deltaTime * 2.0f;
      _source.volume = vol;
      yield return null;
    }
    _source.volume = low;
  }
}
