/*
 * Runs an in-game phone panel that the Escape key opens and closes, and each frame copies the
 * server's match countdown and score and the owning player's kills, deaths, weapon levels and
 * upgrade points into UI texts. Start must first cache the parent PlayerManager and the scene
 * object named publicServerInfo, since Update reads both. The three upgrade buttons are clickable
 * only while upgrade points are above zero. Their handlers send an upgrade command and spend a
 * point.
 */
using UnityEngine;
using UnityEngine.UI;
using System;


public class cellPhoneSystem : MonoBehaviour
{
    private PlayerManager playerManager;
    private publicServerInfo serverInfo;

    [SerializeField]
    private Text gameTimerText;
    [SerializeField]
    private Text gameScore;
    [SerializeField]
    private Text playerKill;
    [SerializeField]
    private Text playerDeaths;
    [SerializeField]
    private Text weaponDamageLvl;
    [SerializeField]
    private Text weaponASpeedLvl;
    [SerializeField]
    private Text weaponRangeLvl;
    [SerializeField]
    private Text upgradepoints;
    [SerializeField]
    private Button addWeaponDmg;
    [SerializeField]
    private Button addWeaponAS;
    [SerializeField]
    private Button addWeaponR;

    /// <summary>
    /// Open state of the phone, flipped only by ChangePhoneState; false at Start so the phone
    /// begins hidden.
    /// </summary>
    private bool isEnable;

    [SerializeField]
    private GameObject phoneGO;
    [SerializeField]
    private Animator phoneAnimator;

    // Start is called before the first frame update
    void Start()
    {
        playerManager = GetComponentInParent<PlayerManager>();
        serverInfo = GameObject.Find("publicServerInfo").GetComponent<publicServerInfo>();

        isEnable = false;
        phoneGO.SetActive(false);
        phoneAnimator.SetBool("isShowing", isEnable);
    }

    void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            ChangePhoneState();
        }

        // Reapplied every frame, so the panel and animator follow isEnable on the same frame
        // Escape flips it.
        phoneAnimator.SetBool("isShowing", isEnable);
        phoneGO.SetActive(isEnable);

        // Minutes and seconds of the countdown, zero-padded: 125 seconds gives 2 and 5, shown as
        // "02:05".
        gameTimerText.text = TimeSpan.FromSeconds(serverInfo.GetGameCountDown).Minutes.ToString("00") + ":" + TimeSpan.FromSeconds(serverInfo.GetGameCountDown).Seconds.ToString("00");
        gameScore.text = serverInfo.GetGameScore.ToString("0000");
        playerKill.text = playerManager.GetPlayerKills.ToString("000");
        playerDeaths.text = playerManager.GetPlayerDeaths.ToString("000");
        weaponDamageLvl.text = playerManager.GetWeaponDamage.ToString("00");
        weaponASpeedLvl.text = playerManager.GetWeaponAS.ToString("00");
        weaponRangeLvl.text = playerManager.GetWeaponR.ToString("00");
        upgradepoints.text = playerManager.GetUpgradePoints.ToString("00");

        // Reads back the padded text just written, for example "03" parses to 3, which enables the
        // buttons.
        if (int.Parse(upgradepoints.text) > 0)
        {
            addWeaponDmg.interactable = true;
            addWeaponAS.interactable = true;
            addWeaponR.interactable = true;

        }
        else
        {
            addWeaponDmg.interactable = false;
            addWeaponAS.interactable = false;
            addWeaponR.interactable = false;
        }
        


    }

    private void ChangePhoneState()
    {
        isEnable = !isEnable;
    }



    public void UpgradeWeaponD()
    {
        // Levels cap at 5. At the cap, a click sends no command and spends no point.
        if (playerManager.GetWeaponDamage < 5)
        {
            playerManager.CmdUpgradeWeaponD();
            playerManager.UseUpgradePoint();
        }
            
    }
    public void UpgradeWeaponAS()
    {
        if (playerManager.GetWeaponAS < 5)
        {
            playerManager.CmdUpgradeWeaponS();
            playerManager.UseUpgradePoint();
        }
    }
    public void UpgradeWeaponR()
    {
        if (playerManager.GetWeaponR < 5)
        {
            playerManager.CmdUpgradeWeaponR();
            playerManager.UseUpgradePoint();
        }
            
    }

    public void DisconnectFromGame()
    {
        playerManager.Disconnect();
    }



    /// <summary>
    /// Lets other code see whether the phone is open.
    /// </summary>
    public bool GetPhoneState
    {
        get { return isEnable; }

    }
}
