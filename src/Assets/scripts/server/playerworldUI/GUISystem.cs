/*
 * Refreshes the HUD text every frame from PlayerManager. Before the game starts, it shows the
 * ready state and the prompt to press R. Afterwards, it shows the player's HP and, through a
 * raycast from the current gun barrel, the name and HP of the mob being aimed at.
 */
using UnityEngine;
using UnityEngine.UI;

public class GUISystem : MonoBehaviour
{
    public PlayerManager playerManager;

    [Header("textos da arma")]
    //campos de textos
    public Text playerHpText;

    public Text targetNameText;
    public Text targetCurrentHp;
    public Text targetMaxHp;


    RaycastHit raycastHit;
    int layerMask;
    void Start()
    {
        // The aim ray only hits colliders on the layers this mask selects.
        layerMask = 1024;
    }

   
    void Update()
    {
        weaponDisplay();
    }

    private void weaponDisplay()
    {
        if (playerManager.getGameHasStarted == false)
        {
            if(playerManager.getPlayerReadyState == true)
            {
                playerHpText.text = "READY!";
            }
            else
            {
                playerHpText.text = "NOT READY!";
            }

            targetNameText.text = "Press R to set!";
            targetCurrentHp.text = "-----";
            targetMaxHp.text = "-----";
        }
        else
        {
            playerHpText.text = playerManager.getCurrentHP.ToString();

            //raytest para os inimigos
            raycastHit = new RaycastHit();
            // The ray reaches up to 1000 units along the barrel's forward direction and is cast
            // again each frame, so the target panel follows the aim.
            if (Physics.Raycast(playerManager.GetCurrentGunBarrel().position, playerManager.GetCurrentGunBarrel().forward, out raycastHit, 1000f, layerMask))
            {
                // Only hits tagged "specie" or "giant" are read through MobController, and any
                // other hit clears the panel the same way a miss does.
                if (raycastHit.transform.tag == "specie" || raycastHit.transform.tag == "giant")
                {
                    targetNameText.text = raycastHit.transform.GetComponent<MobController>().GetMobName;
                    targetCurrentHp.text = raycastHit.transform.GetComponent<MobController>().getMobHp.ToString();
                    targetMaxHp.text = raycastHit.transform.GetComponent<MobController>().getMobMaxHp.ToString();
                }
                else
                {
                    targetNameText.text = "-----";
                    targetCurrentHp.text = "-----";
                    targetMaxHp.text = "-----";
                }
            }
            else
            {
                targetNameText.text = "-----";
                targetCurrentHp.text = "-----";
                targetMaxHp.text = "-----";
            }
        }
      
    }
}
