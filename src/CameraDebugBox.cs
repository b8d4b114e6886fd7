/*
 * Draws two wire boxes centred on this object in the Scene view, sized by the fourthree and
 * sixteennine vectors, as framing guides.
 */
using UnityEngine;

public class CameraDebugBox : MonoBehaviour
{
    [SerializeField] AspectRatios aspect = AspectRatios.fourthree;
    [SerializeField] Vector3 fourthree = new Vector3();
    [SerializeField] Vector3 sixteennine = new Vector3();

	void OnDrawGizmos()
	{
		Gizmos.DrawWireCube(transform.position, fourthree);
		Gizmos.DrawWireCube(transform.position, sixteennine);
	}

    enum AspectRatios{fourthree, sixteennine}
}
