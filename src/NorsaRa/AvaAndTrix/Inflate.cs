/*
 * A balloon grows with each click and pops when it is large enough, then asks the BalloonOwner
 * object for a replacement. Clicks scale it up through Scale; past the limit it hides its sprite,
 * flings out and shrinks its named part children, plays its sound, and flags a reset. Update then
 * waits half a second before creating the new balloon and destroying this one.
 */
using UnityEngine;
using DG.Tweening;

namespace NorsaRa.AvaAndTrix
{
    public class Inflate : MonoBehaviour
    {
        public Vector3 Scale;

        bool _needsReset = false;
        Vector3 _part1pos;
        Vector3 _part2pos;
        Vector3 _part3pos;
        float _wait = 0.5f;

        void Start()
        {
            Scale = Vector3.one;
            _needsReset = false;
        }

        void Update()
        {
            if (_needsReset)
            {
                _wait -= Time.deltaTime;
                if (_wait <= 0)
                {
                    _needsReset = false;
                    GameObject.Find("BalloonOwner").GetComponent<InstantiateBalloon>().MakeBalloon();
                    // The replacement is made before this balloon is destroyed; an object named
                    // exactly BalloonOwner carrying InstantiateBalloon must exist.
                    DestroyImmediate(gameObject);
                }
            }
        }

        void OnMouseDown()
        {
            // Each click adds 0.3 to every axis: 1.0, 1.3, 1.6, 1.9, so three clicks inflate it
            // and the fourth, with x at 1.9, pops it.
            if (Scale.x < 1.7f)
            {

                Scale.x += 0.3f;
                Scale.y += 0.3f;
                Scale.z += 0.3f;

                iTween.ScaleTo(gameObject, Scale, 1.0f);

            }
            else
            {
                GetComponent<SpriteRenderer>().enabled = false;

                foreach (Transform child in transform)
                {
                    child.gameObject.SetActive(true);

                    if (child.name == "SH06_Balloon_part-01")
                    {
                        iTween.MoveAdd(child.gameObject, new Vector3(-1, -1, 0), .5f);
                        iTween.ScaleTo(child.gameObject, new Vector3(0, 0, 0), .5f);
                    }

                    if (child.name == "SH06_Balloon_part-02")
                    {
                        iTween.MoveAdd(child.gameObject, new Vector3(-1, 1, 0), .5f);
                        iTween.ScaleTo(child.gameObject, new Vector3(0, 0, 0), .5f);
                    }

                    if (child.name == "SH06_Balloon_part-03")
                    {
                        iTween.MoveAdd(child.gameObject, new Vector3(1, 0, 0), .5f);
                        iTween.ScaleTo(child.gameObject, new Vector3(0, 0, 0), .5f);
                    }

                }

                GetComponent<AudioSource>().Play();
                _needsReset = true;
            }
        }
    }
}
