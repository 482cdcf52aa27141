/*
 * Draws a "Continue" button in the top-left corner; pressing it removes this component.
 */
using UnityEngine;

public class Continue : MonoBehaviour
{

    void Start()
    {

    }

    void Update()
    {

    }

    private void OnGUI()
    {
        if (GUI.Button(new Rect(10, 10, 100, 100), "Continue"))
        {
            Destroy(this);
        }
    }
}
