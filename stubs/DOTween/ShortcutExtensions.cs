// Stand-in for DOTween (DG.Tweening): the DO* shortcut extensions the scripts call.
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;

namespace DG.Tweening
{
    public static class ShortcutExtensions
    {
        public static Tween DOMove(this Transform t, Vector3 to, float duration)
        {
            return new Tween(t, duration, () => { var a = t.position; return k => t.position = Vector3.Lerp(a, to, k); });
        }

        public static Tween DOLocalMoveX(this Transform t, float to, float duration)
        {
            return LocalMove(t, 0, to, duration);
        }

        public static Tween DOLocalMoveZ(this Transform t, float to, float duration)
        {
            return LocalMove(t, 2, to, duration);
        }

        static Tween LocalMove(Transform t, int axis, float to, float duration)
        {
            return new Tween(t, duration, () =>
            {
                var a = t.localPosition;
                float from = axis == 0 ? a.x : a.z;
                return k =>
                {
                    var p = t.localPosition;
                    if (axis == 0) p.x = Mathf.Lerp(from, to, k); else p.z = Mathf.Lerp(from, to, k);
                    t.localPosition = p;
                };
            });
        }

        public static Tween DOScale(this Transform t, Vector3 to, float duration)
        {
            return new Tween(t, duration, () => { var a = t.localScale; return k => t.localScale = Vector3.Lerp(a, to, k); });
        }

        public static Tween DOLocalRotate(this Transform t, Vector3 euler, float duration)
        {
            var to = Quaternion.Euler(euler.x, euler.y, euler.z);
            return new Tween(t, duration, () => { var a = t.localRotation; return k => t.localRotation = Quaternion.Lerp(a, to, k); });
        }

        // Random offsets around the start position that fade out; ends back on the start position.
        public static Tween DOShakePosition(this Transform t, float duration, float strength)
        {
            return new Tween(t, duration, () =>
            {
                var a = t.position;
                // A new random offset is drawn every frame and shrinks linearly to zero, unlike
                // DOTween, whose shake moves through a set number of points (vibrato, 10 by
                // default) with a randomness setting.
                return k => t.position = a + new Vector3(Random.Range(-1f, 1f), Random.Range(-1f, 1f), Random.Range(-1f, 1f)) * strength * (1 - k);
            });
        }

        public static Tween DOFade(this Graphic g, float to, float duration)
        {
            return Fade(g, () => g.color, c => g.color = c, to, duration);
        }

        public static Tween DOFade(this SpriteRenderer r, float to, float duration)
        {
            return Fade(r, () => r.color, c => r.color = c, to, duration);
        }

        static Tween Fade(Object target, System.Func<Color> get, System.Action<Color> set, float to, float duration)
        {
            return new Tween(target, duration, () =>
            {
                float a = get().a;
                return k => { var c = get(); c.a = Mathf.Lerp(a, to, k); set(c); };
            });
        }

        public static Tween DOColor(this Material m, Color to, float duration)
        {
            return new Tween(m, duration, () => { var a = m.color; return k => m.color = Color.Lerp(a, to, k); });
        }

        // Kills the tweens whose target is this object (complete = jump to their end and call OnComplete).
        public static int DOKill(this Component target, bool complete = false)
        {
            return Tween.KillAll(target, complete);
        }
    }
}
