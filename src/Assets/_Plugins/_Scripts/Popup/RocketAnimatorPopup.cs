/*
 * Cash-in and cash-out popup that shows through an Animator bool and plays the matching sound. It
 * clears the bool after timeAnim and disables its GameObject after a further timeDisable, which
 * lets PlayerPopupController show its next message.
 */
using System;
using ZalmeNo;
using ZalmeNo.Path;
using UnityEngine;


namespace CyroTro.Popup
{
    public class RocketAnimatorPopup : APlayerPopup
    {
        private static readonly int s_Show = Animator.StringToHash("Show");

        [SerializeField] private Animator anim;

        [SerializeField] private float timeAnim;
        [SerializeField] private float timeDisable;


        public override void Show(string title, string value, int playerIndex)
        {
            base.Show( title, value, playerIndex );

            anim.SetBool(s_Show, true);

            switch (PopupType)
            {
                case CyroTro.UI.Players.EPilotPopupType.CashIn:
                    Model.EventManager.Invoke("OnSoundManagerPlay", "cash_in");
                    break;
                case CyroTro.UI.Players.EPilotPopupType.CashOut:
                    Model.EventManager.Invoke("OnSoundManagerPlay", "cash_out");
                    break;
                default:
                    // Any other PopupType throws here, after base Show and the animator bool have
                    // already run.
                    throw new ArgumentOutOfRangeException();
            }

            Path = CPath.Create().Wait(timeAnim).Action(() => anim.SetBool(s_Show, false)).Wait(timeDisable).Action(() => gameObject.SetActive(false));
        }
    }
}
