namespace CyroTro.Tools
{
    /// <summary>A part of a player's panel that is told its player's index.</summary>
    public interface IIndexed
    {
        int Index { get; set; }
    }
}
