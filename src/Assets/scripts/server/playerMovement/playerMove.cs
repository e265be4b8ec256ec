/*
 * Moves the locally controlled player each frame with a CharacterController and runs jumps as a
 * coroutine. Update does nothing until PlayerManager confirms the local player; before the game
 * starts it also lets R toggle readiness, and movement runs in both phases. The isJumping flag is
 * shared by JumpInput and JumpEvent, so only one jump runs at a time.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;


public class playerMove : MonoBehaviour
{
    public float moveSpeed; //Player default move speed
    private float speedMultiplier;
    public float speedMulti = 1.5f; //Player multiplier when sprint

    [SerializeField]
    private PlayerManager playerM;

    private CharacterController charController;

    //Movement
    public string horizontalInputName;
    public string verticalInputName;

    //Jump verification
    private bool isJumping;
    public AnimationCurve jumpFallOff;
    public float jumpMultiplier;
    public KeyCode jumpKey;
    gunController gunController;
    /// <summary>
    /// gunController is taken from a child object and read every frame for its aiming state.
    /// </summary>
    private void Awake()
    {
        charController = GetComponent<CharacterController>();
        gunController = GetComponentInChildren<gunController>();
    }

    void Update()
    {
        if (!playerM.getLocalConfirmation)
            return;

        if (!playerM.getGameHasStarted)
            playerChangeReady();

            playerMovement();

       
    }

    private void playerMovement()
    {
        // Aiming overrides sprint, so the factor is 0.75 even while Shift is held.
        if (Input.GetKey(KeyCode.LeftShift) && gunController.getIsAiming == false)
        {
            speedMultiplier = speedMulti;
        }else if(gunController.getIsAiming == true)
        {
            speedMultiplier = 0.75f;
        }
        else
        {
            speedMultiplier = 1;
        }
        

        // For example, moveSpeed 6 with full axis input and sprint at speedMulti 1.5 gives 9 units
        // per second, and SimpleMove adds gravity itself.
        float _verticalInput = Input.GetAxis(this.verticalInputName) * this.moveSpeed * speedMultiplier;
        float _horizontalInput = Input.GetAxis(this.horizontalInputName) * this.moveSpeed * speedMultiplier;

        Vector3 forwardMovement = this.transform.forward * _verticalInput;
        Vector3 rightMovement = this.transform.right * _horizontalInput;

        charController.SimpleMove(forwardMovement + rightMovement);

        JumpInput();
    }
    private void playerChangeReady()
    {
        if (Input.GetKeyDown(KeyCode.R))
        {
            playerM.changePlayerReady();

        }
    }

    private void JumpInput()
    {
        if (Input.GetKeyDown(jumpKey) && !isJumping)
        {
            isJumping = true;
            StartCoroutine(JumpEvent());
        }
    }

    private IEnumerator JumpEvent()
    {
        charController.slopeLimit = 90.0f;
        float timeInAir = 0.0f;


        // The do-while applies at least one upward step before isGrounded is tested, and it ends
        // on landing or on hitting a ceiling.
        do
        {
            float jumpForce = jumpFallOff.Evaluate(timeInAir);

            charController.Move(Vector3.up * jumpForce * jumpMultiplier * Time.deltaTime);
            timeInAir += Time.deltaTime;

            yield return null;

        } while (!charController.isGrounded && charController.collisionFlags != CollisionFlags.Above);

        // Clearing the flag lets JumpInput start the next jump.
        charController.slopeLimit = 45.0f;
        isJumping = false;
    }
}
