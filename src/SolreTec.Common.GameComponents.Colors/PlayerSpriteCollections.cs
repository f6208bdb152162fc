using System;
using SolreTec.Common.Device;
using UnityEngine;

namespace SolreTec.Common.GameComponents.Colors
{
    /// <summary>A sprite per player colour, picked by the device's player index.</summary>
    public class PlayerColorSpriteCollection : ScriptableObject
    {
        public Sprite[] sprites;

        public Sprite GetSprite(APlayerDevice device) => sprites[(device.PlayerIndex - 1) % sprites.Length];
    }

    /// <summary>A set of sprites per player colour (pressed, hover, inactive, normal), picked by the device's player index.</summary>
    public class PlayerSpritesCollection : ScriptableObject
    {
        public PlayerSprites[] players;

        public Sprite[] GetSprite(APlayerDevice device) => players[(device.PlayerIndex - 1) % players.Length].sprites;

        [Serializable]
        public class PlayerSprites
        {
            public Sprite[] sprites;
        }
    }
}
