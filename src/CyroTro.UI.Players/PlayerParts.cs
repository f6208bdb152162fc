using CyroTro.Game;
using TMPro;
using UnityEngine;
using ZalmeNo.Base;
using ZalmeNo.Path;

namespace CyroTro.UI.Players
{
    public enum EPilotPopupType
    {
        CashIn,
        CashOut,
        Jackpot,
        FinalBonus
    }

    /// <summary>What a popup logs (OnLogEvent).</summary>
    public enum BetStatus
    {
        CashIn,
        CashOut,
        Jackpot,
        FinalBonus
    }

    /// <summary>The panel's timer plate: its skin follows the player's status.</summary>
    public class RocketPlayerTimer : MonoBehaviourLight
    {
        public EPilotPlayerStateType Skin { get; private set; }

        public void SetSkin(EPilotPlayerStateType state)
        {
            Skin = state;
        }
    }

    /// <summary>Flashes its object for a moment when the player presses something.</summary>
    public class RocketPlayerInputAnim : MonoBehaviourLight
    {
        [SerializeField] private GameObject flash;
        [SerializeField] private float time = 0.2f;

        public void Show()
        {
            flash.SetActive(true);
            Path = CPath.Create().Wait(time).Action(() => flash.SetActive(false));
        }
    }

    /// <summary>Shows the win's sum for a while, then hides it.</summary>
    public class WinSumEffectAnim : MonoBehaviourLight
    {
        [SerializeField] private TMP_Text text;
        [SerializeField] private float time = 2.5f;

        public void Play(string value)
        {
            text.text = value;
            text.gameObject.SetActive(true);
            Path = CPath.Create().Wait(time).Action(() => text.gameObject.SetActive(false));
        }
    }
}
