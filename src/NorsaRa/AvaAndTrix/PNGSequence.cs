/*
 * Plays a list of sprites as a flipbook in place of a scene object, then either loads a scene or
 * hands control back to that object. Play hides and disables the given item, copies its position,
 * rotation and sorting order, and shows the first frame, and Update then steps through the frames
 * on a timer. When the frames run out, a scene name passed to Play is loaded after
 * _completeDelayTime seconds. Otherwise the item is re-enabled and this object is destroyed. An
 * optional second object stays inactive during playback and is activated at the end.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Serialization;
using RalviTra.IxneRia.UI;

namespace NorsaRa.AvaAndTrix {
    /// <summary>
    /// Class used to create frame sequences
    /// </summary>
    public class PNGSequence : MonoBehaviour {
        public string SequenceName = string.Empty;

        [FormerlySerializedAs("Frames")]
        [SerializeField]
        private List<Sprite> _frames = new List<Sprite>();

        private GameObject _item;
        private GameObject _otherItem;

        public float _frameTime = 2;
        private string _sceneOnComplete = string.Empty;
        static float _completeDelayTime = 6;

        private int _currentFrame;
        private float _frameTimer;
        private bool _playing;

        void Update() {
            if(!_playing) {
                return;
            }
            _frameTimer -= Time.deltaTime;
            if(_frameTimer <= 0) {
                // Each frame shows for _frameTime divided by the frame count, so 2 seconds over 8
                // frames gives 0.25 seconds per frame and about 2 seconds in all.
                _frameTimer = _frameTime / _frames.Count;
                _currentFrame++;
                // The index reaches Count only after the last frame has had its full interval, and
                // this check comes before _frames is indexed.
                if(_currentFrame == _frames.Count) {
                    _playing = false;

                    if(_sceneOnComplete != string.Empty) {
                        Invoke("LoadCompleteScene", _completeDelayTime);
                    }
                    else {
                        _item.GetComponent<SpriteRenderer>().enabled = true;
                        _item.GetComponent<BoxCollider>().enabled = true;
                        _item.SetActive(true);
                        Destroy(gameObject);
                    }

                    if(_otherItem) {
                        Debug.Log("Setting other item active");
                        _otherItem.SetActive(true);
                    }

                    return;
                }
                GetComponent<SpriteRenderer>().sprite = _frames[_currentFrame];
            }
        }

        public void Play(GameObject item, string SceneOnComplete = "", GameObject other = null) {
            _frameTimer = _frameTime / _frames.Count;
            _playing = true;
            _currentFrame = 0;
            transform.position = item.transform.position;
            transform.rotation = item.transform.rotation;
            GetComponent<SpriteRenderer>().sprite = _frames[_currentFrame];
            item.GetComponent<SpriteRenderer>().enabled = false;
            item.GetComponent<BoxCollider>().enabled = false;
            item.SetActive(false);
            GetComponent<SpriteRenderer>().sortingOrder = item.GetComponent<SpriteRenderer>().sortingOrder;
            _item = item;
            _sceneOnComplete = SceneOnComplete;
            if(other != null) {
                other.SetActive(false);
                _otherItem = other;
                Debug.Log("other is not null, active: " + other.activeInHierarchy + ", name: " + other.name);
            }
        }

        private void LoadCompleteScene() {
            EpisodeManager.Instance.LoadScene(_sceneOnComplete);
        }
    }
}
