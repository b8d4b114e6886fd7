/*
 * Outside the Unity editor, destroys every RectTransform child of this panel on Start, so its
 * controls exist only in editor play mode.
 */
using UnityEngine;

public class CheatPanelController : MonoBehaviour
{
    #region Properties
    private bool Editor;
    #endregion

    #region Unity Calls

    // Start is called before the first frame update
    void Start()
    {
        Editor = Application.isEditor;

        if (!Editor)
        {
            foreach (RectTransform child in GetComponent<RectTransform>())
            {
                Destroy(child.gameObject);
            }
        }
    }

    #endregion
}
