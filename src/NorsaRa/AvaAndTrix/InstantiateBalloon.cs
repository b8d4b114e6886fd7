/*
 * Creates a balloon from the prefab as a child at this object's position with unit local scale,
 * then tints each of its sprites green and fades them in from transparent over 0.1 s.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.Serialization;

namespace NorsaRa.AvaAndTrix
{
    public class InstantiateBalloon : MonoBehaviour
    {
        [FormerlySerializedAs("BalloonPrefab")]
        [SerializeField]
        private GameObject _balloonPrefab;

        public void MakeBalloon()
        {
            GameObject balloon = Instantiate(_balloonPrefab);
            balloon.transform.position = transform.position;
            balloon.transform.parent = transform;
            balloon.transform.localScale = Vector3.one;

            foreach (var spriteRenderer in balloon.GetComponentsInChildren<SpriteRenderer>())
            {
                spriteRenderer.color = new Color(0.47f, 0.87f, 0.5f, 0f);
                spriteRenderer.DOFade(1, 0.1f);
            }
        }
    }
}
