/*
 * Builds a Rocket game scene with no art. It holds player one's panel, the round displays, the
 * text sizers, a sound toggle, a star pool and an on-screen keyboard, and keeps handles to the
 * pieces the driver pokes at. The constructor makes one inactive root. Each Build method adds a
 * branch of children and fills their fields with chained With calls, each of which hands back the
 * same component. Only then is the root activated, so every component wakes with its fields
 * already set. Texts come from GameScene.Text through the static import.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Assets.OnScreenKeyboard.Scripts;
using CyroTro.Game;
using CyroTro.PilotCommon.UI;
using CyroTro.Popup;
using CyroTro.UI;
using CyroTro.UI.Players;
using CyroTro.UI.State;
using FruitSlots._SRC;
using Spine.Unity;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using ZalmeNo.Internal.Proto.QuadaNia;
using ZalmeNo.Tools.Anims;
using ZalmeNo.Tools.Anims.VFX;
using static FruitSlots.Host.GameScene;

namespace FruitSlots.Examples.Controls
{
    /// <summary>Shows the phase text of the round (the Rocket game's own view on StateViewBinder).</summary>
    public class StateViewText : StateViewBinder
    {
        /// <summary>
        /// Receives every phase string the binder produces.
        /// </summary>
        [SerializeField] private TMP_Text text;

        /// <summary>
        /// Writes the phase string as it is; the status argument plays no part in this view.
        /// </summary>
        protected override void SetTextStatus(string value, PEventGameState status) => text.text = value;
    }

    /// <summary>
    /// A component has to be a non-generic class, so the StarController pool gets this empty
    /// subclass to live on a GameObject.
    /// </summary>
    public class StarPool : ObjectPool<StarController>
    {
    }

    /// <summary>The controls of the Rocket game and the keyboard, as their own scene would hold them; art is blank.</summary>
    public class ControlsScene
    {
        /// <summary>
        /// Handles kept for the driver, which sets model values and reads back what these
        /// components show; all are filled during construction by the Build methods.
        /// </summary>
        public RocketPlayer Player;
        public PlayerPopupController Popups;
        public TextAutoSizer Sizer;
        public TextRectAutoSizer RectSizer;
        public StarPool Pool;
        public KeyboardManagerScript Keyboard;
        public KeyboardButtonsDisplay KeysDisplay;
        public TMP_InputField Input;
        public Image Sound;
        /// <summary>
        /// The child whose width the rect sizer scales; it is assigned inside BuildTexts.
        /// </summary>
        public RectTransform Scalable;

        public ControlsScene()
        {
            // The root starts inactive so that no Awake or OnEnable runs while fields are still
            // empty; the SetActive(true) below wakes the whole tree at once.
            var root = ((GameObject)null).Child("Controls", false);
            BuildPlayer(root.Child("Player"));
            BuildRound(root.Child("Round"));
            BuildTexts(root.Child("Texts"));
            BuildOthers(root.Child("Others"));
            root.SetActive(true);
        }

        /// <summary>
        /// Makes a text sizer of the given width with its own Text child, symbol size 20 and font
        /// size 40; for example, width 200 gives a 200-wide box. Only a TextAutoSizer gets the
        /// recalculate-after-Start flag.
        /// </summary>
        private static T Sized<T>(GameObject parent, string name, float width) where T : TextSizeTools
        {
            var sizer = parent.Child<T>(name);
            ((RectTransform)sizer.transform).SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, width);
            if (sizer is TextAutoSizer)
            {
                sizer.With("_recalculateAfterStart", true);
            }
            return sizer.With("_text", Text(sizer.gameObject, "Text")).With("_symbolSize", 20f).With("_fontSize", 40f);
        }

        /// <summary>
        /// Builds player one's panel: the popups, the grab and flight-state widgets, the auto-play
        /// control and the RocketPlayer that ties them together. The Error and Disconnect groups
        /// start hidden and go to the player as goError and goDisconnect, so the player decides
        /// when they show.
        /// </summary>
        private void BuildPlayer(GameObject go)
        {
            var balance = Text(go, "Balance");
            var disconnect = go.Child("Disconnect", false);
            var error = go.Child("Error", false);
            Popups = go.Child<PlayerPopupController>("Popups");
            // One popup per type. Cash in and cash out each get an Animator and 1 s. The jackpot
            // opens and closes through AxAnim with a CanvasGroup for alpha. The final bonus plays
            // a Spine skeleton for 1.5 s.
            var popups = new List<APlayerPopup>
            {
                Popup<RocketAnimatorPopup>(Popups.gameObject, EPilotPopupType.CashIn).With("anim", Popups.gameObject.AddComponent<Animator>()).With("timeAnim", 1f),
                Popup<RocketAnimatorPopup>(Popups.gameObject, EPilotPopupType.CashOut).With("anim", Popups.gameObject.AddComponent<Animator>()).With("timeAnim", 1f),
                Popup<RocketJackpotPopup>(Popups.gameObject, EPilotPopupType.Jackpot).With("openAnim", Popups.gameObject.Child<AxAnim>("Open"))
                    .With("closeAnim", Popups.gameObject.Child<AxAnim>("Close")).With("alphaEffect", Popups.gameObject.Child<CanvasGroup>("Alpha")).With("timeAnim", 1f),
                Popup<RocketFinalBonusPopup>(Popups.gameObject, EPilotPopupType.FinalBonus).With("anim", BonusSkeleton(Popups.gameObject)).With("timeAnim", 1.5f)
            };
            // The controller gets the list; each entry carries the popupType it was given in
            // Popup.
            Popups.With("popups", popups);

            // The grab text gets a 300-wide auto sizer.
            var grab = go.Child<RocketGrab>("Grab").With("_textAutoSizer", Sized<TextAutoSizer>(go, "GrabText", 300));
            var filling = go.Child<RocketPlayerFilling>("Filling");
            // The filling data type is nested and non-public, so it can't be named here.
            // Reflection builds a List of exactly that element type for the items field, and
            // Activator's true argument allows its non-public constructor. The nested type name
            // must match for this to work.
            var dataType = typeof(RocketPlayerFilling).GetNestedType("PilotPlayerStatusFillingData", BindingFlags.NonPublic);
            var items = (System.Collections.IList)Activator.CreateInstance(typeof(List<>).MakeGenericType(dataType));
            // The single entry covers the Play and Win states, with the hidden IN FLIGHT panel, an
            // image and white as its color.
            items.Add(Activator.CreateInstance(dataType, true).With("types", new List<EPilotPlayerStateType> { EPilotPlayerStateType.Play, EPilotPlayerStateType.Win })
                .With("panel", Text(filling.gameObject, "Flying", "IN FLIGHT", false).gameObject).With("image", Image(filling.gameObject)).With("color", Color.white));
            // The filling fades over 0.2 s: the open curve runs alpha from 0 to 1, and the close
            // curve from 1 to 0.
            filling.With("items", items).With("alpha", filling.gameObject.AddComponent<CanvasGroup>()).With("openAnim", AnimationCurve.Linear(0, 0, 1, 1))
                .With("closeAnim", AnimationCurve.Linear(0, 1, 1, 0)).With("timeAnim", 0.2f);
            // All three auto-play texts and the help container are created inactive, so none shows
            // until the enabler turns one on.
            go.Child<AutoPlayEnabler>("AutoPlay")
                .With("tAuto", Text(go, "Auto", "AUTO", false))
                .With("tAutoStarting", Text(go, "AutoStarting", "AUTO PLAY STARTING", false))
                .With("progress", Image(go))
                .With("scaleText", go.Child<ScaleModule>("ScaleText"))
                .With("scaleBackText", go.Child<ScaleModule>("ScaleBack"))
                .With("helpContainer", Text(go, "Help", "HOLD TO PLAY AUTO", false).gameObject);

            // The balance text is shared: both the cache setter and the animated counter write
            // into it, which lets a new balance count up in the driver's run.
            Player = go.AddComponent<RocketPlayer>()
                .With("timer", go.Child<RocketPlayerTimer>("Timer"))
                .With("inputAnim", go.Child<RocketPlayerInputAnim>("Input").With("flash", go.Child("Flash", false)))
                .With("popups", Popups)
                .With("winAnimRings", go.AddComponent<Animator>())
                .With("tError", Text(error, "ErrorText"))
                .With("tBet", Text(go, "Bet"))
                .With("tKf", Text(go, "Kf"))
                .With("tWin", Text(go, "Win", "", false))
                .With("tDisconnectDeviceMessage", Text(disconnect, "Unplugged"))
                .With("goDisconnect", disconnect)
                .With("goError", error)
                .With("tBalance", go.Child<TextMPCacheSetter>("BalanceSetter").With("text", balance))
                .With("tBalanceAnim", go.Child<RocketTextAnimCounterMP>("BalanceCounter").With("text", balance))
                .With("winSumEffectAnim", go.Child<WinSumEffectAnim>("WinSum").With("text", Text(go, "WinSum", "", false)))
                .With("_playerBorders", new RocketPlayerBorders())
                .With("_animBalanceBack", go.Child<AxAnim>("BalanceBack"))
                .With("_animBetBack", go.Child<AxAnim>("BetBack"));
        }

        /// <summary>
        /// Creates the popup inactive under a child named after its type and gives it title and
        /// value texts. For example, EPilotPopupType.CashIn gives CashInPopup.
        /// </summary>
        private static T Popup<T>(GameObject parent, EPilotPopupType type) where T : APlayerPopup
        {
            var popup = parent.Child<T>($"{type}Popup", false);
            return popup.With("popupType", type).With("tTitle", Text(popup.gameObject, "Title")).With("tValue", Text(popup.gameObject, "Value"));
        }

        /// <summary>
        /// Sets the open and close lengths in the skeleton data to 0.5 s each before the popup gets
        /// it.
        /// </summary>
        private static SkeletonGraphic BonusSkeleton(GameObject parent)
        {
            var skeleton = parent.Child<SkeletonGraphic>("BonusSkeleton");
            skeleton.Skeleton.Data.Durations["open"] = 0.5f;
            skeleton.Skeleton.Data.Durations["close"] = 0.5f;
            return skeleton;
        }

        /// <summary>
        /// Each call adds a new child named Image, so one parent can hold several of them.
        /// </summary>
        private static Image Image(GameObject parent) => parent.Child<Image>("Image");

        /// <summary>
        /// Builds the round displays: the coefficient status with three hidden children Gradient0
        /// to Gradient2, the main coefficient, the phase text and the messages with their plate.
        /// </summary>
        private static void BuildRound(GameObject go)
        {
            go.Child<KfStatus>("KfStatus")
                .With("gradients", Enumerable.Range(0, 3).Select(i => go.Child($"Gradient{i}", false)).ToArray())
                .With("tLabel", Text(go, "KfLabel"))
                .With("upStateAnim", go.Child<AxAnim>("UpState"));
            go.Child<MainKf>("MainKf")
                .With("_tbKf", Text(go, "MainKfText"))
                .With("_changePosWithStatus", go.Child<AxAnim>("ChangePos"))
                .With("_openKf", go.Child<AxAnim>("OpenKf"));
            go.Child<StateViewText>("StateView").With("text", Text(go, "Phase"));
            go.Child<GameMessages>("Messages")
                .With("_tMessage", go.Child<TextSizeTools>("Message").With("_text", Text(go, "MessageText")))
                .With("_openAnim", go.Child<AxAnimBlend>("Open"))
                .With("_closeAnim", go.Child<AxAnimBlend>("Close"))
                .With("_betStateAnim", go.Child<AxAnim>("BetState"))
                .With("_enableGo", new List<GameObject> { go.Child("MessagePlate") });
        }

        /// <summary>
        /// Two 200-wide auto sizers are joined by a group sync. A 300-wide rect sizer is also
        /// built, and its scalable rect is kept in Scalable for the driver.
        /// </summary>
        private void BuildTexts(GameObject go)
        {
            Sizer = Sized<TextAutoSizer>(go, "AutoSizer", 200);
            var second = Sized<TextAutoSizer>(go, "AutoSizer2", 200);
            go.Child<TextAutoSizerGroupSync>("Group").With("_autoSizers", new List<TextAutoSizer> { Sizer, second });
            // The container is the Texts branch itself with a width rate of 0.5; the assignment
            // inside the last argument stores the same RectTransform in Scalable.
            RectSizer = Sized<TextRectAutoSizer>(go, "RectSizer", 300).With("_containerRect", go.transform).With("_widthMaxRate", 0.5f)
                .With("_scalableRect", Scalable = (RectTransform)go.Child("Scalable").transform);
        }

        /// <summary>
        /// Builds the sound toggle, the star pool and the keyboard with its input field.
        /// </summary>
        private void BuildOthers(GameObject go)
        {
            Sound = Image(go);
            // The toggle is bound to the model field Sound with a default of true, and it shows
            // the SoundOn or SoundOff sprite, which the driver reads by name.
            go.Child<UIImageOnOffBind>("SoundToggle").With("_field", "Sound").With("_default", true).With("_image", Sound)
                .With("_on", new Sprite("SoundOn")).With("_off", new Sprite("SoundOff"));
            // The prefab star hangs under its own inactive root outside this scene. Two items are
            // made at start under this branch, and the driver takes three to see the pool grow.
            Pool = go.Child<StarPool>("Pool").With("prefab", ((GameObject)null).Child<StarController>("PoolStar", false))
                .With("sizeStart", 2).With("parent", go.transform);

            var layout = ScriptableObject.CreateInstance<KeyboardLayout>();
            // Written as four rows split by newlines, with keys split by spaces; the last row
            // holds Space and Backspace.
            layout.layout = "q w e r t y u i o p\na s d f g h j k l\nz x c v b n m\nSpace Backspace";
            KeysDisplay = ScriptableObject.CreateInstance<KeyboardButtonsDisplay>();
            // Only Space and Backspace get a display glyph; the driver reads Backspace's glyph
            // back.
            KeysDisplay.KeysDisplay = new[] { new KeyDisplay { Key = "Space", Display = "␣" }, new KeyDisplay { Key = "Backspace", Display = "⌫" } };
            // The keyboard and the adapter are created inactive and woken only once their fields
            // are set. The adapter, which holds both the input field and the keyboard, wakes
            // first.
            Keyboard = go.Child<KeyboardManagerScript>("Keyboard", false).With("_layout", layout);
            Input = go.Child<TMP_InputField>("Input");
            // The input field shows its text through this TMP text, which the driver prints after
            // typing.
            Input.textComponent = Text(go, "InputText");
            go.Child<KeyboardInputAdapter>("Adapter", false).With("_textInput", Input).With("_keyboardManager", Keyboard).gameObject.SetActive(true);
            Keyboard.gameObject.SetActive(true);
        }
    }
}
