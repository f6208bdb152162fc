/*
 * Base for player buttons: Start puts each button into its normal look through the overridable
 * SetNormal, the state hooks are empty here for subclasses to fill, and Add only logs the slot id
 * as a warning.
 */
using ZalmeNo.Base;
using UnityEngine;
using UnityEngine.Events;

namespace FruitSlots._SRC
{
    public class PlayerButtonBase : MonoBehaviourLight
    {
        public UnityEvent action;

        protected virtual void Start()
        {
            SetNormal();
        }

        public virtual void SetHover(bool option = false)
        {
        }

        public virtual void SetPressed()
        {
        }

        public virtual void SetClick()
        {
        }

        public virtual void SetNormal()
        {
        }

        public virtual void SetInactive()
        {
        }

        public void Add(int id)
        {
            Debug.LogWarning($"Add slot {id}");
        }
    }
}
