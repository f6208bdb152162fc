using UnityEngine;

namespace FruitSlots._SRC.Data
{
    /// <summary>A sector's art and animation settings: a sprite per fruit (the lucky kinds have their own backs), per player.</summary>
    public class SectorConfig : ScriptableObject
    {
        public Sprite[] SectorSprites;
        public Sprite[] PlayerSprites;
        public Sprite BlueLuckyBack;
        public Sprite PurpleLuckyBack;
        public Sprite BlueLuckyWin;
        public Sprite PurpleLuckyWin;
        public Sprite NormalFrame;
        public Sprite WinFrame;
        public Sprite NormalBackground;
        public Sprite WinBackground;
        public Gradient ShineColor;
        public AnimationCurve HighlightGlowEffect;
        public AnimationCurve IconScale;
        public AnimationCurve WinIconScale;
        public AnimationCurve ShineLocation;
        public float Time;
        public float WinTime;
        public Color HighlightSectorColor;
        public Color DefaultSectorColor;
    }
}
