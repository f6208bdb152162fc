/*
 * Builds the fruit slot game's scene in code with no art. It holds a main object, a local server
 * with a test balance of 10000, the game updater, a loading screen, a bet tooltip, a wheel of 24
 * sectors, four jackpot displays and a player list with a prototype player panel. Each Build
 * method adds children under the one inactive root and fills serialized fields with chained With
 * calls. Configs such as SectorConfig are shared by all the objects that take them. The helpers
 * Text, Image, Sprites and Curve make the texts, images, named sprites and linear curves those
 * fields need.
 */
using System.Linq;
using CyroTro.Popup;
using CyroTro.UI;
using CyroTro.UI.Players;
using FruitSlots._SRC;
using FruitSlots._SRC.Data;
using FruitSlots._SRC.FSM_Fruit;
using FruitSlots._SRC.FSM_PlayerFruit;
using FruitSlots.LocalServer;
using SolreTec.Common.GameComponents.Colors;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using ZalmeNo.Tools.Anims.VFX;

namespace FruitSlots.Host
{
    /// <summary>The game's scene, as the engine would load it: its objects and their serialized fields; art is blank.</summary>
    public static class GameScene
    {
        /// <summary>
        /// Names for the eight slot buttons, indexed by slot id 0 to 7.
        /// </summary>
        private static readonly string[] Fruits = { "Cherry", "Orange", "Banana", "Bell", "Watermelon", "Grapes", "Triple", "Bar" };

        /// <summary>Builds the scene inactive, then activates it (Awake and OnEnable run, FruitSlotMain's first).</summary>
        public static GameObject Build()
        {
            var root = ((GameObject)null).Child("Game", false);
            root.Child<FruitSlotMain>("Main");
            root.Child<LocalServerFruitSlot>("LocalServer").With("testBalance", 10000L);
            root.Child<FruitGameUpdater>("Updater");
            BuildLoading(root);
            root.Child<BetTooltip>("BetTooltip").With("betText", Text(root, "BetText"));
            BuildField(root);
            BuildJackpots(root);
            BuildPlayers(root);
            root.SetActive(true);
            return root;
        }

        /// <summary>
        /// Adds a TextMeshProUGUI child, inactive if asked, and sets its starting text; it is
        /// public so the Controls example builds its texts the same way.
        /// </summary>
        public static TMP_Text Text(GameObject parent, string name, string text = "", bool active = true)
        {
            var t = parent.Child<TextMeshProUGUI>(name, active);
            t.text = text;
            return t;
        }

        private static Image Image(GameObject parent, string name, bool active = true) => parent.Child<Image>(name, active);

        /// <summary>
        /// Sprites are named with an index suffix: for example, Sprites("Player", 3) gives Player0,
        /// Player1 and Player2.
        /// </summary>
        private static Sprite[] Sprites(string name, int count) => Enumerable.Range(0, count).Select(i => new Sprite($"{name}{i}")).ToArray();

        /// <summary>
        /// A straight line from the first value at time 0 to the second at time 1.
        /// </summary>
        private static AnimationCurve Curve(float from, float to) => AnimationCurve.Linear(0, from, 1, to);

        /// <summary>
        /// The loading screen runs for 1 s along a 0-to-1 curve. Its content, with the bar and the
        /// LOADING text, starts inactive.
        /// </summary>
        private static void BuildLoading(GameObject root)
        {
            var loading = root.Child<FruitsLoadingScreen>("Loading");
            var content = loading.gameObject.Child("LoadingContent", false);
            loading.With("time", 1f)
                .With("loadingBar", Image(content, "LoadingBar"))
                .With("loadingContent", content)
                .With("loadingAnimationCurve", Curve(0, 1));
            Text(content, "LoadingText", "LOADING");
        }

        private static void BuildField(GameObject root)
        {
            // One SectorConfig is shared by all 24 sectors. It holds eight fruit sprites and five
            // player sprites, plus frame and background pairs for normal and win, and the blue and
            // purple lucky pairs.
            var sectorConfig = ScriptableObject.CreateInstance<SectorConfig>();
            sectorConfig.SectorSprites = Sprites("Fruit", 8);
            sectorConfig.PlayerSprites = Sprites("Player", 5);
            (sectorConfig.NormalFrame, sectorConfig.WinFrame) = (new Sprite("NormalFrame"), new Sprite("WinFrame"));
            (sectorConfig.NormalBackground, sectorConfig.WinBackground) = (new Sprite("NormalBackground"), new Sprite("WinBackground"));
            (sectorConfig.BlueLuckyBack, sectorConfig.BlueLuckyWin) = (new Sprite("BlueLuckyBack"), new Sprite("BlueLuckyWin"));
            (sectorConfig.PurpleLuckyBack, sectorConfig.PurpleLuckyWin) = (new Sprite("PurpleLuckyBack"), new Sprite("PurpleLuckyWin"));
            sectorConfig.ShineColor = new Gradient();
            sectorConfig.HighlightGlowEffect = Curve(0, 1);
            // The icon scales from 1 to 1.1, and the win icon from 1.2 back to 1.
            sectorConfig.IconScale = Curve(1, 1.1f);
            sectorConfig.WinIconScale = Curve(1.2f, 1);
            sectorConfig.ShineLocation = Curve(0, 1);
            sectorConfig.Time = 0.3f;
            sectorConfig.WinTime = 1f;
            sectorConfig.HighlightSectorColor = Color.white;
            sectorConfig.DefaultSectorColor = Color.white;

            var fieldConfig = ScriptableObject.CreateInstance<FieldConfig>();
            // The wheel rotates for 2 s, with a deceleration curve rising from 0.05 to 0.3.
            fieldConfig.rotationTime = 2f;
            fieldConfig.deceleration = Curve(0.05f, 0.3f);

            var field = root.Child<FieldController>("Field");
            // The D2 format names the sectors Sector00 to Sector23. Each gets its own background
            // material and five player places, Place0 to Place4, which start disabled.
            var sectors = Enumerable.Range(0, 24).Select(i =>
            {
                var sector = field.gameObject.Child<FieldSector>($"Sector{i:D2}");
                var go = sector.gameObject;
                var background = Image(go, "Background");
                background.material = new Material("SectorMaterial");
                var places = Enumerable.Range(0, 5).Select(p => Image(go, $"Place{p}")).ToArray();
                places.ToList().ForEach(p => p.enabled = false);
                return sector.With("playerPlaces", places)
                    .With("icon", Image(go, "Icon"))
                    .With("frame", Image(go, "Frame"))
                    .With("background", background)
                    .With("luckyText", Text(go, "Lucky", "LUCKY", false).gameObject)
                    .With("coefText", Text(go, "Coef", "", false))
                    .With("animator", go.AddComponent<Animator>())
                    .With("sectorConfig", sectorConfig);
            }).ToArray();

            // The effect prefabs hang under a separate inactive root outside the game tree, so
            // they stay asleep when the game root activates.
            var prefabs = ((GameObject)null).Child("FieldPrefabs", false);
            field.With("stopThreshold", 6)
                .With("backEffectPrefab", prefabs.Child("BackEffect", false))
                .With("starsEffectPrefab", prefabs.Child("StarsEffect", false))
                .With("starEffectPrefab", prefabs.Child<StarController>("Star", false))
                .With("fieldConfig", fieldConfig)
                .With("sectors", sectors)
                .With("speedCurve", Curve(0, 1))
                .With("speed", 4f);
        }

        private static void BuildJackpots(GameObject root)
        {
            var manager = root.Child<JackpotManager>("Jackpots");
            // Four controllers, Jackpot0 to Jackpot3, each with a value text and a name text; the
            // manager's TestJackpots holds three amounts.
            var controllers = Enumerable.Range(0, 4).Select(i =>
            {
                var controller = manager.gameObject.Child<JackpotController>($"Jackpot{i}");
                return controller.With("jackpotText", Text(controller.gameObject, "Value"))
                    .With("jackpotName", Text(controller.gameObject, "Name"));
            }).ToArray();
            manager.With("TestJackpots", new[] { 500000L, 100000L, 25000L }).With("jackpotControllers", controllers);
        }

        private static void BuildPlayers(GameObject root)
        {
            // The list gets a CONNECT A DEVICE text, a debug cap of five players, a hide time of
            // 10 and the prototype panel built below.
            var list = root.Child<PlayerList>("Players");
            list.disconnectedAllDevices = Text(list.gameObject, "NoDevices", "CONNECT A DEVICE").gameObject;
            list.maxPlayersDebug = 5;
            list.hideTime = 10f;
            list.proto = BuildPlayerPanel(list.gameObject);
        }

        /// <summary>
        /// Builds the prototype player panel. It has the same fields as the Controls example's
        /// RocketPlayer, plus a tooltip, and its popup list is empty; the info buttons, border,
        /// hilo and wait plate are added to it.
        /// </summary>
        private static FruitsPlayerFSM BuildPlayerPanel(GameObject parent)
        {
            var panel = parent.Child<FruitsPlayerFSM>("Player");
            var go = panel.gameObject;
            // Five color sprites, and four button sprites for each of five players; for example,
            // the third player gets Button2_0 to Button2_3.
            var colors = ScriptableObject.CreateInstance<PlayerColorSpriteCollection>();
            colors.sprites = Sprites("Color", 5);
            var substrates = ScriptableObject.CreateInstance<PlayerSpritesCollection>();
            substrates.players = Enumerable.Range(0, 5).Select(i => new PlayerSpritesCollection.PlayerSprites { sprites = Sprites($"Button{i}_", 4) }).ToArray();

            // As in the Controls example, the cache setter and the animated counter share this
            // balance text.
            var balanceText = Text(go, "RocketBalance");
            var disconnect = go.Child("Disconnect", false);
            var error = go.Child("Error", false);
            var tooltip = BuildTooltip(go);
            // The popup controller gets an empty list, so this panel has no popups to show.
            panel.With("timer", go.Child<RocketPlayerTimer>("Timer"))
                .With("popups", go.Child<PlayerPopupController>("Popups").With("popups", new System.Collections.Generic.List<APlayerPopup>()))
                .With("winAnimRings", go.AddComponent<Animator>())
                .With("tError", Text(error, "ErrorText"))
                .With("tBet", Text(go, "Bet"))
                .With("tKf", Text(go, "Kf", "", false))
                .With("tWin", Text(go, "Win", "", false))
                .With("tDisconnectDeviceMessage", Text(disconnect, "Unplugged"))
                .With("goDisconnect", disconnect)
                .With("goError", error)
                .With("tBalance", go.Child<TextMPCacheSetter>("BalanceSetter").With("text", balanceText))
                .With("tBalanceAnim", go.Child<RocketTextAnimCounterMP>("BalanceCounter").With("text", balanceText))
                .With("_animBalanceBack", go.Child<AxAnim>("BalanceBack"))
                .With("_animBetBack", go.Child<AxAnim>("BetBack"))
                .With("tooltip", tooltip)
                .With("tooltipTarget", go.Child("TooltipTarget").transform);

            BuildInfo(go, colors, substrates);
            BuildBorder(go);
            go.Child<PlayerHiloController>("Hilo").With("winText", Text(go, "HiloWin")).With("doubleText", Text(go, "HiloNumber"));
            go.Child<PlayerWaitPlate>("WaitPlate")
                .With("waitText", Text(go, "WaitText", "WAIT FOR THE NEXT ROUND", false))
                .With("readyText", Text(go, "ReadyText", "READY", false))
                .With("totalBetText", Text(go, "TotalBet", "", false));
            return panel;
        }

        /// <summary>
        /// Builds the info area: the four hilo buttons, Clear, Start and one slot button per fruit.
        /// </summary>
        private static void BuildInfo(GameObject panel, PlayerColorSpriteCollection colors, PlayerSpritesCollection substrates)
        {
            var info = panel.Child<PlayerInfoController>("Info");
            var go = info.gameObject;
            // Upper buttons share one substrate collection, and each gets its own material.
            PlayerUpperButtons Upper(string name)
            {
                var button = go.Child<PlayerUpperButtons>(name);
                var image = Image(button.gameObject, "Image");
                image.material = new Material("Button");
                return button.With("image", image).With("icon", Image(button.gameObject, "Icon")).With("substrateCollection", substrates);
            }

            // Makes the slot button for a fruit id: for example, id 2 makes SlotBanana with the
            // name text Banana and a count of 00.
            PlayerSlotButton Slot(int id)
            {
                var button = go.Child<PlayerSlotButton>($"Slot{Fruits[id]}");
                var b = button.gameObject;
                var icon = Image(b, "SlotIcon");
                icon.material = new Material("Slot");
                return button.With("mark", Image(b, "Mark"))
                    .With("markIcon", Image(b, "MarkIcon"))
                    .With("highlightFrame", b.Child("Highlight"))
                    .With("inactiveBack", b.Child("InactiveBack"))
                    .With("valueText", Text(b, "Count", "00"))
                    .With("scaleCurve", Curve(1.2f, 1f))
                    .With("gradient", new Gradient())
                    .With("mainCoef", Text(b, "Name", Fruits[id]))
                    .With("shadowCoef", Text(b, "NameShadow"))
                    .With("slotIcon", icon)
                    .With("spritesCollection", colors);
            }

            // The hilo buttons are created in this order: Double, Half, Small, Big.
            var hilo = new[] { "Double", "Half", "Small", "Big" }.Select(Upper).ToArray();
            var clear = Upper("Clear");
            var start = Upper("Start");
            var slots = Enumerable.Range(0, 8).Select(Slot).ToArray();
            // In the _buttons array, indexes 0 to 3 hold the hilo buttons, 4 holds Clear, 5 holds
            // Start, and 6 to 13 hold the eight slots, 14 in all. bText is Start's label and cText
            // is Clear's.
            info.With("idText", Text(go, "Id"))
                .With("bText", Text(start.gameObject, "Label"))
                .With("cText", Text(clear.gameObject, "Label"))
                .With("notReadyText", Text(go, "NotReady"))
                .With("_buttons", hilo.Cast<PlayerButtonBase>().Append(clear).Append(start).Concat(slots).ToArray())
                .With("slotButtons", slots)
                .With("balance", Text(go, "Balance", "0"))
                .With("timeMultiplier", 0.001f)
                .With("notReadyButton", go.Child<PlayerButtonBase>("NotReadyButton"));
        }

        /// <summary>
        /// Builds the panel border: yellow, red and green backs, a frame with yellow and green
        /// sprites, ready and win materials, the rays effect and the not-ready plate.
        /// </summary>
        private static void BuildBorder(GameObject panel)
        {
            var border = panel.Child<PlayerBorderController>("Border");
            var go = border.gameObject;
            border.With("yellowBack", Image(go, "YellowBack"))
                .With("redBack", Image(go, "RedBack"))
                .With("greenBack", Image(go, "GreenBack"))
                .With("frameImage", Image(go, "Frame"))
                .With("yellowFrame", new Sprite("YellowFrame"))
                .With("greenFrame", new Sprite("GreenFrame"))
                .With("raysEffect", go.Child<CanvasGroup>("Rays"))
                .With("readyEffect", Image(go, "ReadyEffect"))
                .With("readyMaterial", new Material("Ready"))
                .With("winMaterial", new Material("Win"))
                .With("notReadyPlateCanvas", go.Child<CanvasGroup>("NotReadyPlate"));
        }

        /// <summary>
        /// Builds the tooltip: eight lights, Light0 to Light7, four light sprites, and a star
        /// prefab under its own inactive root.
        /// </summary>
        private static TooltipController BuildTooltip(GameObject panel)
        {
            var tooltip = panel.Child<TooltipController>("Tooltip");
            var go = tooltip.gameObject;
            return tooltip.With("speed", 1f)
                .With("time", 1f)
                .With("starDelay", 0.5f)
                .With("blackForeground", Image(go, "Black"))
                .With("formulaText", Text(go, "Formula"))
                .With("startPoint", go.Child("StarStart").transform)
                .With("starPrefab", ((GameObject)null).Child<StarController>("TooltipStar", false))
                .With("speedCurve", Curve(0, 1))
                .With("scaleCurve", Curve(1.2f, 1f))
                .With("scaleCurveLight", Curve(1.1f, 1f))
                .With("gradient", new Gradient())
                .With("lights", Enumerable.Range(0, 8).Select(i => Image(go, $"Light{i}")).ToArray())
                .With("blackTextColor", Color.black)
                .With("lightsSprites", Sprites("Lights", 4))
                .With("lightImage", Image(go, "LightImage"));
        }
    }
}
