/*
 * Drives one player's win counter and double-up number from model events keyed by the player's
 * Index. A win change counts the text up from the last settled value. A double-target event
 * flickers random numbers for a second before showing the target. Both animations share the
 * inherited Path, so a new win cuts a running animation short and snaps the double text to its
 * target first.
 */
using SolreTec;
using ZalmeNo.Base;
using ZalmeNo.Model;
using ZalmeNo.Path;
using CyroTro.Tools;
using TMPro;
using UnityEngine;

public class PlayerHiloController : MonoBehaviourExt, IIndexed
{
    [SerializeField] private TMP_Text winText;
    [SerializeField] private TMP_Text doubleText;

    public int Index { get; set; }

    private long _previousBalance;
    private long _currentBalance;
    private int _doubleTarget;

    [OnStart]
    private void Binds()
    {
        // Event names are built from Index here, so Index must be set before start and stay
        // unchanged until destroy for the removals to match.
        Model.EventManager.AddAction<long>($"OnP{Index}WinChanged", ChangeWin);
        Model.EventManager.AddAction<long>($"OnP{Index}WinBetChanged", ChangeBetAmount);
        Model.EventManager.AddAction<int>($"OnP{Index}DoubleTargetValue", PlayHiloAnim);
    }


    private void PlayHiloAnim(int value)
    {
        Path = new CPath();
        _doubleTarget = value;

        EasingPath.EasingLinear(Path, 1f, 0f, 1f, t =>
        {

            // The int overload of Random.Range excludes its upper bound, so the flicker shows 1 to
            // 14.
            doubleText.text = UnityEngine.Random.Range(1, 15).ToString();
        }).Action(() =>
        {
            doubleText.text = _doubleTarget.ToString();
        });
    }

    private void ChangeBetAmount(long value)
    {
        _currentBalance = value;
        winText.text = GameUtils.GetFormattedValueString(value);
    }

    private void ChangeWin(long value)
    {
        // A zero or negative win skips the count-up and resets both balances, so the next win
        // counts from this value.
        if (value <= 0)
        {
            _currentBalance = value;
            _previousBalance = value;
            winText.text = GameUtils.FormatValue(value);
            return;
        }

        if (Path.IsPlaying)
        {
            Debug.LogWarning("isPlaying");
            _previousBalance = _currentBalance;
            Path.Clear();
            doubleText.text = _doubleTarget.ToString();
        }

        Path = new CPath();
        var start = _previousBalance;
        // The count-up takes half a second per unit of change, capped at 1.5 s: from 0 to 2 takes
        // 1 s, and any change of 3 or more takes 1.5 s.
        var time = Mathf.Min(Mathf.Abs(value - _previousBalance) * 0.5f, 1.5f);
        EasingPath.EasingLinear(Path.Wait(0.2f), time, 0f, 1f, t =>
        {
            _currentBalance = start + (long)((value - start) * (double)t);
            winText.text = GameUtils.FormatValue(_currentBalance);
        }).Action(() =>
        {
            _currentBalance = value;
            _previousBalance = value;
        });
    }

    [OnDestroy]
    private void UnBinds()
    {
        Model.EventManager.RemoveAction<long>($"OnP{Index}WinChanged", ChangeWin);
        Model.EventManager.RemoveAction<long>($"OnP{Index}WinBetChanged", ChangeBetAmount);
        Model.EventManager.RemoveAction<int>($"OnP{Index}DoubleTargetValue", PlayHiloAnim);
    }
}
