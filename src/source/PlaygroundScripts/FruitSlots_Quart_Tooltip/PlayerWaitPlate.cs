/*
 * Shows one player's waiting state. On each state-change event for the player at Index, it
 * refreshes the total-bet line and switches which texts are visible.
 */
using ZalmeNo.Base;
using ZalmeNo.Model;
using System;
using FruitSlots._SRC.Data;
using CyroTro.Tools;
using TMPro;
using UnityEngine;

public class PlayerWaitPlate : MonoBehaviourExt, IIndexed
{
    public int Index { get; set; }

    [SerializeField] private TMP_Text waitText;
    [SerializeField] private TMP_Text readyText;
    [SerializeField] private TMP_Text totalBetText;

    [OnStart]
    private void Bind()
    {
        // Index must be set before start and keep its value, because the event name is built from
        // it here and again at destroy.
        Model.EventManager.AddAction<EFruitPlayerStatus>($"OnP{Index}FSMStateChanged", ChangeState);
    }

    private void ChangeState(EFruitPlayerStatus status)
    {
        totalBetText.text = $"{ZalmeNo.Text.Text.Get("app.fruit_slot.totalBet")} {Model.Get($"P{Index}TotalBetCount", 0)}";

        if (status == EFruitPlayerStatus.Wait)
        {
            waitText.gameObject.SetActive(false);
            readyText.gameObject.SetActive(true);
            totalBetText.gameObject.SetActive(true);
        }

        // Other statuses change no visibility and keep the previous layout. Only the bet text is
        // refreshed.
        if (status == EFruitPlayerStatus.WaitNextRound)
        {
            waitText.gameObject.SetActive(true);
            readyText.gameObject.SetActive(false);
            totalBetText.gameObject.SetActive(false);
        }
    }

    [OnDestroy]
    private void DestroyThis()
    {
        Model.EventManager.RemoveAction<EFruitPlayerStatus>($"OnP{Index}FSMStateChanged", ChangeState);
    }
}
