using UnityEngine;

namespace FruitSlots._SRC.Data
{
    /// <summary>The wheel's timing: one full turn, and the slowing down over the last sectors.</summary>
    public class FieldConfig : ScriptableObject
    {
        public float rotationTime;
        public AnimationCurve deceleration;
    }
}
