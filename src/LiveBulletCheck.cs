/*
 * Networked bullet. The owning client tweens it to a target point and feeds the matching constant
 * velocity to PhotonTransformView every frame, so other clients can extrapolate it. On arrival the
 * owner zeroes that velocity and destroys the object over the network 0.8 s later.
 */
using System.Collections;
using UnityEngine;
using DG.Tweening;

public class LiveBulletCheck : LiveWeaponCheck
{
    private PhotonTransformView transformView;
    private Vector3 m_CurrentMovement;

    // Use this for initialization
    private void Start()
    {
        transformView = GetComponent<PhotonTransformView>();
    }

    public void bulletMove(Transform t, Vector3 point, float moveTime)
    {
        transform.position = t.position;
        transform.rotation = t.rotation;
        transform.DOMove(point, moveTime).OnComplete(end);
        // The velocity is distance over travel time. For example, 40 units in 0.5 s gives 80 units
        // per second. The tween has not moved the transform yet, so the distance is measured from
        // the source transform.
        m_CurrentMovement = (point - transform.position) / moveTime;
    }

    private void Update()
    {
        if (photonView.isMine)
        {
            transformView.SetSynchronizedValues(m_CurrentMovement, 0);
        }
    }

    private void end()
    {
        if (photonView.isMine)
        {
            m_CurrentMovement = Vector3.zero;
            StartCoroutine(DeleyDestroy());
        }
    }

    private IEnumerator DeleyDestroy()
    {
        yield return new WaitForSeconds(0.8f);
        PhotonNetwork.Destroy(gameObject);
    }
}
