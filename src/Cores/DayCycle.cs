/*
 * Fades the scene's main 2D light to a day color over 1.5 s or to a night color over 3 s. Awake
 * publishes the instance as Main, and each SetTime call kills the running fade before starting a
 * new one.
 */
using DG.Tweening;
using DG.Tweening.Core;
using DG.Tweening.Plugins.Options;
using UnityEngine;
using UnityEngine.Rendering.Universal;

namespace Cores
{
    public class DayCycle : MonoBehaviour
    {
        public static DayCycle Main;

        [SerializeField] Light2D mainLight;
        [SerializeField] Color dayLight;
        [SerializeField] Color nightLight;

        void Awake()
        {
            Main = this;
        }

        public void SetTime(DayTime time)
        {
            // A fade still running would go on writing the color after the new one ends.
            mainLight.DOKill();
            switch (time)
            {
                case DayTime.Day:
                    mainLight.DOColor(dayLight, 1.5f).SetEase(Ease.InOutCirc);
                    break;
                case DayTime.Night:
                    mainLight.DOColor(nightLight, 3f).SetEase(Ease.InOutCirc);
                    break;
            }
        }
    }

    public static class Light2DTweenExtensions
    {
        public static TweenerCore<Color, Color, ColorOptions> DOColor(this Light2D target, Color endValue, float duration)
        {
            var t = DOTween.To(() => target.color, x => target.color = x, endValue, duration);
            // Tagging the tween with the light is what lets DOKill in SetTime find and stop it.
            t.SetTarget(target);
            return t;
        }
    }
}
