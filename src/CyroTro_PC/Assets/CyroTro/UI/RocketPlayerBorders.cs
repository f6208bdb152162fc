/*
 * Sets the left and right edge decorations of one player slot in a row. With fewer than five
 * players, the first slot shows a left glow and the last a right glow. With five or more, the
 * outer borders are hidden instead, and every border narrows in proportion to the player count.
 */
using System;
using ZalmeNo.Tools.Anims.VFX;
using UnityEngine;

namespace CyroTro.UI.Players
{
    [Serializable]
    public class RocketPlayerBorders
    {
        [SerializeField]
        private GameObject _glowLeft;
        [SerializeField]
        private GameObject _glowRight;
        [SerializeField]
        private RectTransform _borderLeft;
        [SerializeField]
        private RectTransform _borderRight;

        [SerializeField]
        private float _borderNormalSize = 12.2f;
    
        public void SetBorderSettings(int playersAll, int indexThis)
        {
            bool isLeft = indexThis == 0;
            bool isRight = indexThis == playersAll - 1;
            bool isMany = playersAll >= 5;

            // Width stays at the normal size up to five players and scales by 5/n beyond that:
            // with 10 players, a 12.2 border becomes 6.1.
            float normalSide = _borderNormalSize * (5f / Mathf.Max(5f, playersAll));
        
            _glowLeft.SetActive(isLeft && isMany == false);
            _glowRight.SetActive(isRight && isMany == false);
            
            _borderLeft.gameObject.SetActive(!isMany || !isLeft);
            _borderRight.gameObject.SetActive(!isMany || !isRight);

            _borderLeft.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, normalSide);
            _borderRight.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, normalSide);
        }


    }
}
