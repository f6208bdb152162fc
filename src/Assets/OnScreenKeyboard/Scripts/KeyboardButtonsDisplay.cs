/*
 * Asset listing how keys are displayed; GetKeyDisplay returns the first entry whose Key equals the
 * key's value.
 */
using System;
using UnityEngine;

namespace Assets.OnScreenKeyboard.Scripts
{
    [CreateAssetMenu(fileName = "Data", menuName = "ScriptableObjects/OnScreenKeyboard/KeyboardButtonsDisplay", order = 2)]
    public class KeyboardButtonsDisplay : ScriptableObject
    {
        public KeyDisplay[] KeysDisplay;

        public KeyDisplay GetKeyDisplay(KeyDetails keyDetails)
        {
            // An unset or empty array yields null, as does a lookup with no matching entry.
            if (KeysDisplay == null || KeysDisplay.Length == 0)
            {
                return null;
            }
			
            return Array.Find(KeysDisplay, x =>  x.Key == keyDetails.value);
        }
    }
}
