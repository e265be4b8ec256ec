using UnityEngine;

public class simpleFOVonUICam : MonoBehaviour
{
    public Camera mainCam;
    public Camera uiCam;

    // Update is called once per frame
    void Update()
    {
        uiCam.fieldOfView = mainCam.fieldOfView;
    }
}
