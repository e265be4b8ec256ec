using UnityEngine;
using UnityEngine.Networking;

/// <summary>
/// Each client keeps its own open flag. The server's flag overwrites it through the RPC, and the
/// animator reads it every frame.
/// </summary>
public class toyBoxController : NetworkBehaviour
{
    bool _isToyBoxOpened;

    public Animator _toyBoxAnimator;

    // Start is called before the first frame update
    void Start()
    {
        _isToyBoxOpened = false;
    }

    // Update is called once per frame
    void Update()
    {
        _toyBoxAnimator.SetBool("isOpen", _isToyBoxOpened);
    }

    //metodos
    public void ChangeToyBoxState()
    {
        // Toggles locally first. On the server, the new value is then pushed to clients.
        _isToyBoxOpened=!_isToyBoxOpened;
        if(isServer)
            RpcUpdateToyBoxState(_isToyBoxOpened);
    }

    //getters e setters
    public bool getIsOpenState
    {
        get { return _isToyBoxOpened; }
    }

    //o que executa de fato
    [ClientRpc]
    void RpcUpdateToyBoxState(bool newState)
    {
        _isToyBoxOpened = newState;
    }
}
