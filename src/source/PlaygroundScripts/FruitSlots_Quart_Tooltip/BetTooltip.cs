/*
 * Shows the bet cost as localized text, refreshed on each "OnBetCostChanged" event from start
 * until destroy.
 */
using ZalmeNo.Base;
using ZalmeNo.Model;
using TMPro;
using UnityEngine;

public class BetTooltip : MonoBehaviourExt
{
    [SerializeField] private TMP_Text betText;

    [OnStart]
    private void PerformStart()
    {
        Model.EventManager.AddAction<uint>("OnBetCostChanged", UpdateBetCost);
        // Reads the stored value once so the text is correct before any event fires, using 0 as
        // the default.
        UpdateBetCost(Model.Get<uint>("BetCost", 0));
    }

    private void UpdateBetCost(uint value)
    {
        betText.text = ZalmeNo.Text.Text.Get("app.fruit_slot.bet_count", SolreTec.GameUtils.FormatValue(value));
    }

    [OnDestroy]
    private void PerformDestroy()
    {
        Model.EventManager.RemoveAction<uint>("OnBetCostChanged", UpdateBetCost);
    }
}
