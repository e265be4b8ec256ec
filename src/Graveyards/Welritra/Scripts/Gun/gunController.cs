/*
 * Moves a first-person gun each frame: it reads the mouse, fires through PlayerManager, and eases
 * the gun and the main camera between a hip pose and an aim pose. Nothing runs while the phone
 * reports open. The fire delay is rebuilt every frame from weapon status read from PlayerManager,
 * so upgrades change it with no extra call.
 */
using UnityEngine;

public class gunController : MonoBehaviour
{
    //player manager
    PlayerManager playerManager;

    //o transform da arma
    Transform gunTransform;

    [SerializeField]
    cellPhoneSystem phone;
    public float gunMoveSpeed = 2f;

    Camera mainCam;
    public float camZoomSpeed = 2f;

    //markers
    [Header("Tranforms dos marcadores")]
    public Transform sideMarker;
    public Transform aimMarker;

    //base da miri
    bool isAiming;

    //variaveis do upgrade da arma
    [Header("FieldOfView Minimo")]
    public float minFOV=30;
    [Header("Base charge Time")]
    public float baseChargeTime;
    float resetFOV = 60f;

    int weaponD;
    int weaponR;
    int weaponS;
    
    //tempo de tiro
    float chargeTime;
    /// <summary>
    /// Seconds left until the next shot, where zero means ready; FireGun sets it to chargeTime and
    /// gunCommand counts it down.
    /// </summary>
    float fireReadyIn;

    // Start is called before the first frame update
    void Start()
    {
        mainCam = GetComponentInParent<Camera>();
        gunTransform = GetComponent<Transform>();
        playerManager = gameObject.GetComponentInParent<PlayerManager>();
        setWeaponValues();
        fireReadyIn = 0f;
    }

    // Update is called once per frame
    void Update()
    {
        // While the phone is open, the cooldown stops counting and no aiming, firing or stat
        // refresh happens.
        if (phone.GetPhoneState)
            return;
        gunCommand();
        Adjusts();
        setWeaponValues();
    }

    void gunCommand()
    {
        if (Input.GetMouseButton(1))
        {
            isAiming = true;
        }
        else
        {
            isAiming = false;
        }

        // The countdown can drop below zero; the else branch pins it to zero on the next frame,
        // and only then does the exact zero check below allow a shot.
        if(fireReadyIn > 0f)
        {
            fireReadyIn -= Time.deltaTime;
        }
        else
        {
            fireReadyIn = 0f;
        }

        if (Input.GetMouseButton(0) && fireReadyIn == 0f)
        {
            FireGun();
        }
    }

    void FireGun()
    {
        playerManager.playerShoot();
        fireReadyIn = chargeTime;
    }

    void Adjusts()
    {
        if (!isAiming)
        {
            // Lerp with deltaTime times speed covers a fraction of the remaining gap each frame
            // and never lands exactly, so under 0.001 units the gun snaps to the marker.
            if (Vector3.Distance(gunTransform.position, sideMarker.position) > 0.001f)
            {
                gunTransform.position = Vector3.Lerp(gunTransform.position,sideMarker.position,Time.deltaTime * gunMoveSpeed);
            }
            else
            {
                gunTransform.position = sideMarker.position;
            }

            if (mainCam.fieldOfView < resetFOV)
            {
                mainCam.fieldOfView = Mathf.Lerp(mainCam.fieldOfView,resetFOV,Time.deltaTime * camZoomSpeed);
            }
            else
            {
                mainCam.fieldOfView = resetFOV;
            }
        }
        else
        {
            if (Vector3.Distance(gunTransform.position, aimMarker.position) > 0.001f)
            {
                gunTransform.position = Vector3.Lerp(gunTransform.position, aimMarker.position, Time.deltaTime * gunMoveSpeed);
            }
            else
            {
                gunTransform.position = aimMarker.position;
            }

            if(mainCam.fieldOfView > minFOV)
            {
                mainCam.fieldOfView = Mathf.Lerp(mainCam.fieldOfView,minFOV, Time.deltaTime* camZoomSpeed);
            }
            else
            {
                mainCam.fieldOfView = minFOV;
            }
        }
    }

    void GetGunFR()
    {
        // Each weaponS level above 1 removes 20% of the base delay: with a base of 1s and weaponS
        // 3, the delay is 1 - 1*0.2*2 = 0.6s, and weaponS 1 keeps the base.
        chargeTime = baseChargeTime - baseChargeTime * 0.2f * (weaponS - 1);
    }

    //getters e setters
    public bool getIsAiming
    {
        get { return isAiming; }
    }

    //metodos
    public void setWeaponValues()
    {
        // Fills the three stat fields by reference before chargeTime is recomputed from weaponS.
        playerManager.getWeaponStatus(ref weaponD, ref weaponR, ref weaponS);
        GetGunFR();
    }

}
