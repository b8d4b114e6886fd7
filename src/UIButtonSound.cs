using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Plays a sound when the button is clicked.
/// </summary>
[RequireComponent(typeof(Button))]
public class UIButtonSound : MonoBehaviour
{
  #region Private fields

  /// <summary>
  /// The sound to play when pressed
  /// </summary>
  [SerializeField]
  private AudioClip _sound;
  #endregion Private fields

  public void Awake()
  {
    // Registered once in Awake, so every click on the button plays the sound.
    GetComponent<Button>().onClick.AddListener(OnClick);
  }

  private void OnClick()
  {
    // A separate object plays the click, so the sound outlives the button. It is destroyed after
    // the clip's length, which requires _sound to be set.
    GameObject go = new GameObject("ButtonClick");
    var snd = go.AddComponent<AudioSource>();
    snd.clip = _sound;
    snd.Play();

    Destroy(go, _sound.length);
  }
}
