/*
 * Asset holding a keyboard layout as multiline text plus a tag, with no logic.
 */
using UnityEngine;

namespace Assets.OnScreenKeyboard.Scripts
{
    [CreateAssetMenu(fileName = "Data", menuName = "ScriptableObjects/OnScreenKeyboard/KeyboardLayout", order = 1)]
    public class KeyboardLayout : ScriptableObject
    {
        [Multiline(8)] public string layout;
        public string tag;
    }
}
