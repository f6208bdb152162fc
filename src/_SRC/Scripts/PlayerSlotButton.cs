/*
 * A slot button that shows a two-digit value and switches its glow, frame and mark between hover,
 * normal and inactive looks. Start first copies the icon material, then runs the base Start, which
 * calls SetNormal. SetValue restarts an eased animation that scales and recolours the value text
 * as it appears. The mark sprite follows the current player device.
 */
using SolreTec.Common.Device;
using SolreTec.Common.GameComponents.Colors;
using ZalmeNo.Path;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace FruitSlots._SRC
{
    public class PlayerSlotButton : PlayerButtonBase, IPlayerDeviceSubscriber
    {
        [SerializeField]
        private Image mark;

        [SerializeField]
        private Image markIcon;

        [SerializeField]
        private GameObject highlightFrame;

        [SerializeField]
        private GameObject inactiveBack;

        [SerializeField]
        private TMP_Text valueText;

        [SerializeField]
        private AnimationCurve scaleCurve;

        [SerializeField]
        private Gradient gradient;

        [SerializeField]
        private TMP_Text mainCoef;

        [SerializeField]
        private TMP_Text shadowCoef;
        [SerializeField]
        private Image slotIcon;

        [SerializeField]
        private Sprite aSprite;

        [SerializeField]
        private Sprite mouseSprite;

        public int currentValue;
        /// <summary>
        /// A per-instance copy of the icon material, so that setting _Glow on one button does not
        /// change other buttons that share the original material.
        /// </summary>
        private Material _material;
        [SerializeField]
        private PlayerColorSpriteCollection spritesCollection;
        private Sprite[] _sprites;

        public override void SetPressed()
        {
            base.SetPressed();
        }

        protected override void Start()
        {
            // InitText must run before base.Start, because base.Start calls SetNormal, which
            // writes to _material and would otherwise find it null.
            InitText();
            base.Start();
        }

        private void InitText()
        {
            _material = new Material(slotIcon.material);
            slotIcon.material = _material;
            shadowCoef.text = mainCoef.text;
        }

        public void SetValue(int value)
        {
            var valueText = value.ToString();
            // A running animation is stopped and its text reset to the first gradient colour and
            // unit scale, so that two animations never drive the same text at once.
            if (Path?.IsPlaying == true)
            {
                this.valueText.color = gradient.Evaluate(0f);
                this.valueText.transform.localScale = Vector3.one;
                Path.Clear();
            }

            // Over 0.3 time units, t runs from 0 to 1 and drives the scale curve and the gradient.
            // Values below 10 get a leading zero, so 7 shows as "07".
            Path = EasingPath.EasingLinear(new CPath(), 0.3f, 0f, 1f, t =>
            {
                this.valueText.transform.localScale = Vector3.one * scaleCurve.Evaluate(t);
                this.valueText.color = gradient.Evaluate(t);
                if (value < 10)
                {
                    valueText = "0" + value;
                }

                this.valueText.text = valueText;
            });
            // currentValue is updated at once, before the animation has finished.
            currentValue = value;
        }

        public void Clear()
        {
            currentValue = 0;
            // "00" matches the two-digit form that SetValue gives small values.
            valueText.text = "00";
        }

        public override void SetHover(bool option = false)
        {
            base.SetHover(option);
            // Glow is 1 when hovered, 0.5 when normal and 0 when inactive.
            _material.SetFloat("_Glow", 1f);
            highlightFrame.SetActive(true);
            mark.gameObject.SetActive(true);
            inactiveBack.SetActive(false);
            // With option set, the button still lights up and shows its frame, but hides the mark.
            if (option)
            {
                mark.gameObject.SetActive(false);
            }
        }

        public override void SetNormal()
        {
            base.SetNormal();
            _material.SetFloat("_Glow", 0.5f);
            highlightFrame.SetActive(false);
            mark.gameObject.SetActive(false);
            inactiveBack.SetActive(true);
        }

        public override void SetInactive()
        {
            base.SetInactive();
            _material.SetFloat("_Glow", 0f);
            mark.gameObject.SetActive(false);
            highlightFrame.SetActive(false);
            inactiveBack.SetActive(true);
        }

        public void PlayerDeviceUpdate(APlayerDevice device)
        {
            markIcon.sprite = aSprite;
            markIcon.sprite = mouseSprite;
            markIcon.preserveAspect = true;

            // The mark image takes the sprite that the collection returns for the current device.
            mark.sprite = spritesCollection.GetSprite(device);
        }
    }
}
