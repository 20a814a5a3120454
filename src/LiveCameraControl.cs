/*
 * Shows a pulsing fade on the child sprite named "Blood" while isShowBoold is true, and hides it
 * otherwise. Update acts only when the sprite's active state differs from the flag, so each tween
 * is started once per switch rather than every frame.
 */
using DG.Tweening;
using UnityEngine;

public class LiveCameraControl : MonoBehaviour
{
    private SpriteRenderer _booldSprite;
    public bool isShowBoold = false;

    private void Start()
    {
        _booldSprite = transform.Find("Blood").GetComponent<SpriteRenderer>();
    }

    private void Update()
    {
        if (isShowBoold)
        {
            //血液
            if (!_booldSprite.gameObject.activeInHierarchy)
            {
                _booldSprite.gameObject.SetActive(true);
                _booldSprite.DOFade(0.1f, 0.7f)
                    .SetLoops(-1, LoopType.Yoyo)
                    .SetEase(Ease.OutQuart)
                    .SetDelay(0.1f);
            }
        }
        else
        {
            //血液
            if (_booldSprite.gameObject.activeInHierarchy)
            {
                _booldSprite.gameObject.SetActive(false);
                // The looping fade is killed before alpha is reset to full, so the next show
                // starts its pulse from opaque.
                _booldSprite.DOKill(false);
                _booldSprite.DOFade(1f, 0.1f);
            }
        }
    }
}
