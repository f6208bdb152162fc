using CyroTro.UI.Players;
using TMPro;
using UnityEngine;
using ZalmeNo.Base;

namespace CyroTro.Popup
{
    /// <summary>A popup of a player's panel: shows its title and value; the popup hides itself when it is done.</summary>
    public abstract class APlayerPopup : MonoBehaviourLight
    {
        [SerializeField] private EPilotPopupType popupType;
        [SerializeField] private TMP_Text tTitle;
        [SerializeField] private TMP_Text tValue;

        public EPilotPopupType PopupType => popupType;

        public virtual void Show(string title, string value, int playerIndex)
        {
            gameObject.SetActive(true);
            tTitle.text = title;
            tValue.text = value;
        }
    }
}
