/*
 * Mouse look for a first-person rig: pitch turns this object and yaw turns playerBody. While the
 * phone is open, the cursor is freed and looking stops.
 */
using UnityEngine;

public class playerLook : MonoBehaviour
{
    public string mouseXInputName;
    public string mouseYInputName;
    //camera settings
    public float mouseSensitivity;
    public float minXAxisAngle;
    public float maxXAxisAngle;
    float xAxisClamp;
    public Transform playerBody;

    cellPhoneSystem phone;

    void Awake()
    {
        LockCursor();
        xAxisClamp = 0f;
        phone = GetComponentInChildren<cellPhoneSystem>();
    }

    void Update()
    {
        if (phone.GetPhoneState)
        {
            UnLockCursor();
            return;
        }
        LockCursor();
        cameraRotation();
    }

    void LockCursor()
    {
        Cursor.lockState = CursorLockMode.Locked;
        Cursor.visible = false;
    }

    void UnLockCursor()
    {
        Cursor.lockState = CursorLockMode.None;
        Cursor.visible = true;
    }

    void cameraRotation()
    {
        float mouseX = Input.GetAxis(mouseXInputName) * mouseSensitivity * Time.deltaTime;
        float mouseY = Input.GetAxis(mouseYInputName) * mouseSensitivity * Time.deltaTime;

        // xAxisClamp holds the total pitch, kept within min and max. It is applied negated, so
        // positive mouse Y tilts the view up.
        xAxisClamp += mouseY;

        if(xAxisClamp > maxXAxisAngle)
        {
            xAxisClamp = maxXAxisAngle;
            mouseY = 0;
        }
        else if(xAxisClamp < minXAxisAngle)
        {
            xAxisClamp = minXAxisAngle;
            mouseY = 0;
        }

        transform.localRotation = Quaternion.Euler(-xAxisClamp, 0.0f, 0.0f);
        playerBody.Rotate(Vector3.up * mouseX);

        // Rebuilds the rotation from yaw alone, so playerBody keeps no pitch or roll.
        playerBody.rotation = Quaternion.Euler(0f, playerBody.rotation.eulerAngles.y,0f);
    }
}
