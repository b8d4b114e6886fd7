/*
 * After _duration seconds (default 10), swaps two frames once: _frame1 fades out over 0.2 s while
 * _frame2 is activated and faded in from transparent. The complete flag keeps the swap from
 * repeating while _timer keeps counting.
 */
using UnityEngine;
using UnityEngine.Serialization;

namespace NorsaRa.AvaAndTrix
{
    public class Exception_A1_Win : MonoBehaviour
    {
        [FormerlySerializedAs("Frame1")]
        [SerializeField]
        private GameObject _frame1;

        [FormerlySerializedAs("Frame2")]
        [SerializeField]
        private GameObject _frame2;

        bool complete = false;
        float _timer = 0;

        [FormerlySerializedAs("Duration")]
        [SerializeField]
        private float _duration= 10;

        void Update()
        {
            _timer += Time.deltaTime;
            if (!complete && _timer >= _duration)
            {
                complete = true;
                iTween.FadeTo(_frame1, 0, 0.2f);
                _frame2.SetActive(true);
                iTween.FadeFrom(_frame2, 0, 0.2f);
            }
        }
    }
}
