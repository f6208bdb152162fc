namespace FruitSlots._SRC.Data
{
    /// <summary>The main FSM's phase, as the field and the players hear it.</summary>
    public enum EFruitGameStatus
    {
        Unknown,
        Bet,
        Play,
        Win
    }

    /// <summary>A player's status, set by its FSM (P{i}FSMState) for its panel.</summary>
    public enum EFruitPlayerStatus
    {
        Ready,
        Wait,
        WaitNextRound,
        Play,
        Win,
        BigWin,
        Lose,
        FinalBonus,
        JackPot,
        BalanceError,
        Error,
        Hilo,
        HiloPlaying
    }

    /// <summary>A sector's fruit; 8 and 9 are the two lucky kinds.</summary>
    public enum EFruitsType
    {
        Triple,
        Banana,
        Bar,
        Cherry,
        Grapes,
        Orange,
        Watermelon,
        Bell,
        LuckyBlue,
        LuckyPurple
    }
}
