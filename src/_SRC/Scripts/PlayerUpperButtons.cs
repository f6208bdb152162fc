/*
 * A button skin that swaps sprites and a per-button brightness value for each state of
 * PlayerButtonBase, using sprites chosen for the player device it belongs to. PlayerDeviceUpdate
 * picks the substrate sprite set and the icon. Each state override calls the base method first,
 * then indexes that set: 0 for pressed and click, 1 for hover, 2 for inactive and 3 for normal.
 * The set is assigned only in PlayerDeviceUpdate, so a device update has to arrive before any
 * state call.
 */
using System.Collections;
using SolreTec.Common.Device;
using SolreTec.Common.GameComponents.Colors;
using ZalmeNo;
using UnityEngine;
using UnityEngine.UI;

namespace FruitSlots._SRC
{
    public class PlayerUpperButtons : PlayerButtonBase, IPlayerDeviceSubscriber
    {
        [SerializeField]
        private bool removeClick;
        [SerializeField]
        private Image image;
        [SerializeField]
        private Image icon;
        [SerializeField]
        private Sprite mouseSprite;
        [SerializeField]
        private PlayerColorSpriteCollection iconCollection;
        [SerializeField]
        private PlayerSpritesCollection substrateCollection;
        private Material _material;
        private Sprite[] _currentSpriteCollection;

        protected override void Start()
        {
            // The material is copied before base.Start, so brightness changes affect only this
            // button's image.
            GetMaterial();
            base.Start();
        }

        private void GetMaterial()
        {
            _material = new Material(image.material);
            image.material = _material;
        }

        public override void SetPressed()
        {
            base.SetPressed();
            image.sprite = _currentSpriteCollection[0];
        }

        public override void SetClick()
        {
            base.SetClick();
            // A click shows the pressed sprite for one frame, then returns to the normal sprite;
            // if removeClick is set, the button stays on the pressed sprite.
            StartCoroutine(ClickCoroutine());
        }

        private IEnumerator ClickCoroutine()
        {
            image.sprite = _currentSpriteCollection[0];
            yield return null;
            if (removeClick) yield break;
            image.sprite = _currentSpriteCollection[3];
        }

        public override void SetHover(bool option = false)
        {
            base.SetHover(option);
            image.sprite = _currentSpriteCollection[1];
            // icon is optional; when present, it is shown only while the button is hovered.
            if (icon)
            {
                icon.gameObject.SetActive(true);
            }

            // Darkens the hovered button slightly; SetNormal and SetInactive reset brightness to
            // 0.
            _material.SetFloat("_Brightness", -0.2f);
        }

        public override void SetNormal()
        {
            base.SetNormal();
            if (icon)
            {
                icon.gameObject.SetActive(false);
            }

            image.sprite = _currentSpriteCollection[3];
            _material.SetFloat("_Brightness", 0f);
        }

        public override void SetInactive()
        {
            base.SetInactive();
            if (icon)
            {
                icon.gameObject.SetActive(false);
            }

            image.sprite = _currentSpriteCollection[2];
            _material.SetFloat("_Brightness", 0f);
        }

        public void PlayerDeviceUpdate(APlayerDevice device)
        {
            if (iconCollection && icon)
            {
                icon.sprite = iconCollection.GetSprite(device);
            }

            // When mouseSprite is assigned, it replaces the color icon chosen just above.
            if (mouseSprite && icon)
            {
                icon.sprite = mouseSprite;
                icon.preserveAspect = true;
            }

            // The icon stays hidden here and is shown again only by SetHover.
            if (icon)
            {
                icon.gameObject.SetActive(false);
            }

            _currentSpriteCollection = substrateCollection.GetSprite(device);
        }
    }
}
