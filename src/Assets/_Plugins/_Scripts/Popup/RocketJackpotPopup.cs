/*
 * Jackpot popup that plays an open effect, sets the player's JackpotShow flag, shows a full-alpha
 * overlay and plays the jackpot sound. After timeAnim it plays the close effect, clears the flag
 * and fades the overlay, then disables itself after timeDisable.
 */
using ZalmeNo;
using ZalmeNo.Path;
using ZalmeNo.Tools.Anims.VFX;
using UnityEngine;


namespace CyroTro.Popup
{
    public class RocketJackpotPopup : APlayerPopup
    {
        [SerializeField] private AxAnim openAnim;
        [SerializeField] private AxAnim closeAnim;
        [SerializeField] private CanvasGroup alphaEffect;

        [SerializeField] private float timeAnim;
        [SerializeField] private float timeDisable;


        public override void Show(string title, string value, int playerIndex)
        {
            base.Show(title, value, playerIndex);

            openAnim.Play();
            Model.Set( $"P{playerIndex}JackpotShow", true);
            alphaEffect.alpha = 1f;
            Model.EventManager.Invoke("OnSoundManagerPlay", "jackpot");

            Path = CPath.Create().Wait(timeAnim).Action(() =>
            {
                closeAnim.Play();
                Model.Set( $"P{playerIndex}JackpotShow", false);
                // The fade runs on a path from CreateNewPath over 75% of timeDisable, so with
                // timeDisable 1 the overlay reaches 0 at 0.75 seconds, before the object turns off
                // at 1.
                EasingPath.EasingLinear( CreateNewPath(false), timeDisable * 0.75f, 1f, 0f, f => alphaEffect.alpha = f   );
            }).Wait(timeDisable).Action(() => gameObject.SetActive(false));
        }
    }
}
