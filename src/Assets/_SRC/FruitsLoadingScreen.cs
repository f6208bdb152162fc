/*
 * When the bound loading-window flag becomes false, it shows the loading content and fills the bar
 * through an animation curve along a timed 0-to-1 easing path. The path's final action then hides
 * the content again.
 */
using System;
using ZalmeNo.Base;
using ZalmeNo.Model;
using ZalmeNo.Path;
using UnityEngine;
using UnityEngine.UI;

namespace FruitSlots._SRC
{
    public class FruitsLoadingScreen : MonoBehaviourExtBind
    {
        [SerializeField] private float time;
        [SerializeField] private Image loadingBar;
        [SerializeField] private GameObject loadingContent;
        [SerializeField] private AnimationCurve loadingAnimationCurve;


        [Bind]
        private void OnLoadingWindowChanged(bool value)
        {
            // Only a false value starts the animation; a true value does nothing.
            if (!value)
            {
                loadingContent.SetActive(true);
                PlayLoadingAnimation();
            }
        }

        private void PlayLoadingAnimation()
        {
            
            Path = new CPath().EasingLinear(time,0,1, value =>
                {
                    // The curve reshapes linear progress, so at an eased value of 0.5 the bar
                    // fills to whatever the curve returns at 0.5.
                    loadingBar.fillAmount =  loadingAnimationCurve.Evaluate(value);
                }).Action(() => { loadingContent.SetActive(false);});
        }
    }
}
