/*
 * Decides whether a weapon object may damage what it touched. The target must be a Player whose
 * PhotonView belongs to another client while the game is not over, and in team mode it must also
 * be on a different team. Offline mode and unlisted modes never report a hit.
 */
using UnityEngine;

public class LiveWeaponCheck : Photon.PunBehaviour
{
    public float hitValue;

    public int ownerId;

    private void Start()
    {
    }

    public bool CheckHit(GameObject hitGo)
    {
        var check = false;
        var hitPV = hitGo.GetComponent<PhotonView>();
        switch (LiveGameManager.Instance.currGameMode)
        {
            case GameMode.Live:
                if (hitGo.tag == "Player" && hitPV && !hitPV.isMine && !LiveGameManager.Instance.isGameOver)
                    check = true;
                break;
            case GameMode.Team:
                if (hitGo.tag == "Player" && hitPV && !hitPV.isMine &&
                    TeamExtensions.GetTeam(photonView.owner) != TeamExtensions.GetTeam(hitPV.owner) &&
                    !LiveGameManager.Instance.isGameOver)
                    check = true;
                break;

            case GameMode.Time:
                if (hitGo.tag == "Player" && hitPV && !hitPV.isMine && !LiveGameManager.Instance.isGameOver)
                    check = true;
                break;
            case GameMode.Offline:
                break;
            default:
                break;
        }

        return check;
    }
}
