/*
 * Flies a pooled bullet to a point with a DOTween move, then returns it to LivePool when the move
 * completes. One overload first snaps it onto a source transform's position and rotation; the
 * other starts from wherever the bullet already is.
 */
using System.Collections;
using DG.Tweening;
using UnityEngine;

public class LiveBullet : MonoBehaviour
{
    // Use this for initialization
    private void Start()
    {
    }

    public void bulletMove(Transform t, Vector3 point, float moveTime)
    {
        transform.position = t.position;
        transform.rotation = t.rotation;
        transform.DOMove(point, moveTime).OnComplete(end);
    }

    public void bulletMove(Vector3 point, float moveTime)
    {
        transform.DOMove(point, moveTime).OnComplete(end);
    }

    private void end()
    {
        LivePool.Instance.Destroy(gameObject);
    }

    private IEnumerator DeleyDestroy()
    {
        yield return new WaitForSeconds(0.8f);
        Destroy(gameObject);
    }
}
