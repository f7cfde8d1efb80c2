/// <summary>
/// Lightning-link tile variant whose ball type is the doubled ball.
/// </summary>
public class SlotTile_LightningLink2 : SlotTile_LightningLink
{
    public override int GetBallTypeID()
    {
        return (int)GameDefines.Reels.TILE_LIGHTNINGLINK_BALLx2;
    }
}
