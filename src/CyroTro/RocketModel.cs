namespace CyroTro
{
    /// <summary>The game's model.</summary>
    public class RocketModel : ZalmeNo.Model.Model
    {
    }
}
