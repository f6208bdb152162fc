/*
 * On start, it writes the serialized test jackpot amounts into the controllers by matching index,
 * each under a "Jackpot{i}" key, and deactivates controllers that have no amount.
 */
using FruitSlots._SRC.Data;
using ZalmeNo.Base;
using ZalmeNo.Model;
using UnityEngine;

namespace FruitSlots._SRC
{
    public class JackpotManager : MonoBehaviourExt
    {
        [SerializeField] private long[] TestJackpots;
        [SerializeField] private JackpotController[] jackpotControllers;
        [OnStart]
        private void Binds()
        {
            UpdateJackpots();
        }

        private void UpdateJackpots()
        {
            for(int i = 0; i < jackpotControllers.Length; i++)
            {
                // With three controllers and two amounts, controllers 0 and 1 get values and
                // controller 2 is deactivated.
                if (i <= TestJackpots.Length- 1)
                {
                    jackpotControllers[i].SetValue($"Jackpot{i}", TestJackpots[i]);
                }
                else
                {
                    jackpotControllers[i].SetActive(false);
                }
            }
        }
    }
}
