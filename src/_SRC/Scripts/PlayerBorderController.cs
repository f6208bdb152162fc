/*
 * Animates one player's border visuals in response to that player's state-machine status.
 * PerformStart subscribes ChangeState to a per-player event whose name is built from Index, and it
 * makes private copies of the win and ready materials. PerformDestroy removes that subscription
 * and destroys the copies. ChangeState maps each status to an animation that first snapshots the
 * current colors, scales and alpha, then assigns a new easing path to Path whose callback
 * interpolates from those snapshots. Because the start values are read at call time, each
 * transition begins from whatever the previous animation left on screen.
 */
using CyroTro.Tools;
using ZalmeNo.Base;
using ZalmeNo.Model;
using ZalmeNo.Path;
using FruitSlots._SRC.Data;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

namespace FruitSlots._SRC
{
    public class PlayerBorderController : MonoBehaviourExt, IIndexed
    {
        /// <summary>
        /// White with zero alpha, used as the start or end of fades so that colors change only in
        /// opacity and are not tinted.
        /// </summary>
        private static Color _clear = new Color(1f, 1f, 1f, 0f);
        [SerializeField]
        private Image yellowBack;
        [SerializeField]
        private Image redBack;
        [SerializeField]
        private Image greenBack;
        [SerializeField]
        private Image frameImage;
        [SerializeField]
        private Sprite yellowFrame;
        [SerializeField]
        private Sprite greenFrame;
        [SerializeField]
        private CanvasGroup raysEffect;
        [SerializeField]
        private Image readyEffect;
        [SerializeField]
        private Material readyMaterial;
        [SerializeField]
        private Material winMaterial;
        [SerializeField]
        private CanvasGroup notReadyPlateCanvas;
        /// <summary>
        /// Per-instance copies made in PerformStart and destroyed in PerformDestroy, so assigning
        /// them to frameImage and changing them never alters the shared material asset.
        /// </summary>
        private Material _winMaterialInstance;
        private Material _readyMaterialInstance;

        /// <summary>
        /// The event name is built from Index both when subscribing and when unsubscribing, so
        /// Index must be set before start and keep the same value until destroy.
        /// </summary>
        public int Index { get; set; }

        [OnStart]
        private void PerformStart()
        {
            Model.EventManager.AddAction<EFruitPlayerStatus>($"OnP{Index}FSMStateChanged", ChangeState);

            _winMaterialInstance = new Material(winMaterial);
            _readyMaterialInstance = new Material(readyMaterial);
        }

        private void ChangeState(EFruitPlayerStatus status)
        {
            // Statuses with no case here, such as Hilo, leave the border exactly as it is.
            switch (status)
            {
                case EFruitPlayerStatus.Play:
                {
                    // Play only hides the not-ready plate, and does so instantly; colors, sprite
                    // and material stay as the previous state left them.
                    notReadyPlateCanvas.alpha = 0f;
                    break;
                }
                case EFruitPlayerStatus.Lose:
                {
                    ShowRed();
                    break;
                }
                case EFruitPlayerStatus.Ready:
                {
                    HideAllBorders();
                    break;
                }
                case EFruitPlayerStatus.Wait:
                case EFruitPlayerStatus.WaitNextRound:
                {
                    ShowYellow();
                    break;
                }
                case EFruitPlayerStatus.Win:
                case EFruitPlayerStatus.BigWin:
                {
                    ShowGreenBack(false);
                    break;
                }
                case EFruitPlayerStatus.JackPot:
                {
                    ShowGreenBack(true);
                    break;
                }
            }
        }


        /// <summary>
        /// Switches the frame to the yellow sprite with the ready material, then fades in the
        /// not-ready plate and the yellow back. Every value goes through Mathf.Lerp or Color.Lerp,
        /// which clamp to 0..1, so the divided terms finish later: at t = 1 the plate alpha and
        /// yellowBack are complete, frameImage is halfway to white and readyEffect's color is at 40
        /// percent. The scales complete at t = 2 and readyEffect's color at t = 2.5.
        /// </summary>
        private void ShowYellow()
        {
            frameImage.sprite = yellowFrame;
            frameImage.material = _readyMaterialInstance;
            var initNotReadyScale = notReadyPlateCanvas.transform.localScale;
            var initNotReadyAlpha = notReadyPlateCanvas.alpha;

            var initReadyEffect = readyEffect.transform.localScale;
            var initColorYellowBack = yellowBack.color;

            var frameColor = frameImage.color;
            var readyColor = readyEffect.color;
            Path = EasingPath.EasingLinear(new CPath(), 0.4f, 0f, 3f, t =>
            {
                notReadyPlateCanvas.alpha = Mathf.Lerp(initNotReadyAlpha, 1f, t);
                // Only the x component of the starting scale is read and the result is applied to
                // all axes, so a non-uniform scale ends up uniform.
                notReadyPlateCanvas.transform.localScale = Vector3.one * Mathf.Lerp(initNotReadyScale.x, 1, t / 2);
                readyEffect.transform.localScale = Vector3.one * Mathf.Lerp(initReadyEffect.x, 1, t / 2);

                readyEffect.color = Color.Lerp(readyColor, Color.white, t / 2.5f);
                frameImage.color = Color.Lerp(frameColor, Color.white, t / 2f);
                yellowBack.color = Color.Lerp(initColorYellowBack, Color.white, t);
            });
        }

        /// <summary>
        /// Both readyEffect and frameImage are lerped from the frame's starting color toward red,
        /// reaching it at t = 2, while redBack fades in from transparent and completes at t = 1.
        /// </summary>
        private void ShowRed()
        {
            var initFrameColor = frameImage.color;

            Path = EasingPath.EasingLinear(new CPath(), 0.3f, 0f, 2f, t =>
            {
                readyEffect.color = Color.Lerp(initFrameColor, Color.red, t / 2);
                frameImage.color = Color.Lerp(initFrameColor, Color.red, t / 2);
                redBack.color = Color.Lerp(_clear, Color.white, t);
            });
        }

        /// <summary>
        /// Snapshots every element it touches, then runs a path with the arguments 2 and 0. At t =
        /// 2 the callback reproduces the snapshots, and at t = 0 it leaves colors transparent and
        /// scales at zero. At t = 1, rays alpha is 0.5, frame and readyEffect colors are halfway
        /// from transparent, the backs are already at their snapshot colors because Lerp clamps t,
        /// and the Clamp01 scales are still full.
        /// </summary>
        private void HideAllBorders()
        {
            var initFrameColor = frameImage.color;
            var initGreenBackColor = greenBack.color;
            var initYellowBackColor = yellowBack.color;
            var initReadyScale = readyEffect.transform.localScale;
            var initRaysScale = raysEffect.transform.localScale;
            var initNotReadyAlpha = notReadyPlateCanvas.alpha;
            var initNotReadyScale = notReadyPlateCanvas.transform.localScale;
            var initRedBackColor = redBack.color;

            Path = EasingPath.EasingLinear(new CPath(), 0.3f, 2f, 0f, t =>
            {
                raysEffect.alpha = t / 2;
                readyEffect.color = Color.Lerp(_clear, initFrameColor, t / 2);
                frameImage.color = Color.Lerp(_clear, initFrameColor, t / 2);
                // Unlike readyEffect and the plate, the rays scale is not clamped and changes
                // linearly with t / 2.
                raysEffect.transform.localScale = initRaysScale * t / 2;
                readyEffect.transform.localScale = initReadyScale * Mathf.Clamp01(t);
                notReadyPlateCanvas.alpha = Mathf.Lerp(0f, initNotReadyAlpha, t / 2f);
                notReadyPlateCanvas.transform.localScale = initNotReadyScale * Mathf.Clamp01(t);

                greenBack.color = Color.Lerp(_clear, initGreenBackColor, t);
                yellowBack.color = Color.Lerp(_clear, initYellowBackColor, t);
                redBack.color = Color.Lerp(_clear, initRedBackColor, t);
            });
        }

        /// <summary>
        /// isRainbow selects the win material copy; otherwise the ready copy is used. The path
        /// shrinks the plate and readyEffect toward zero, grows the rays by t / 2, and fades the
        /// frame and green back from transparent to white. The plate scale always starts from 1
        /// rather than from its current scale, and the rays scale is not clamped.
        /// </summary>
        private void ShowGreenBack(bool isRainbow)
        {
            frameImage.sprite = greenFrame;
            if (isRainbow)
            {
                frameImage.material = _winMaterialInstance;
            }
            else
            {
                frameImage.material = _readyMaterialInstance;
            }

            var initReadyScale = readyEffect.transform.localScale;
            var initNotReadyAlpha = notReadyPlateCanvas.alpha;

            Path = EasingPath.EasingLinear(new CPath(), 0.8f, 0f, 3f, t =>
            {
                raysEffect.alpha = t / 2;
                notReadyPlateCanvas.alpha = Mathf.Lerp(initNotReadyAlpha, 0f, t / 2f);
                notReadyPlateCanvas.transform.localScale = Vector3.one * Mathf.Lerp(1f, 0f, t / 2f);
                readyEffect.transform.localScale = initReadyScale * Mathf.Lerp(1f, 0f, t / 2f);
                raysEffect.transform.localScale = Vector3.one * t / 2f;
                frameImage.color = Color.Lerp(_clear, Color.white, t / 2);
                greenBack.color = Color.Lerp(_clear, Color.white, t);
            });
        }

        [OnDestroy]
        private void PerformDestroy()
        {
            // Rebuilds the same event name as PerformStart from Index, so the handler is removed
            // only if Index is unchanged.
            Model.EventManager.RemoveAction<EFruitPlayerStatus>($"OnP{Index}FSMStateChanged", ChangeState);
            Destroy(_winMaterialInstance);
            Destroy(_readyMaterialInstance);
        }
    }
}
