// Indexes SpriteManager.PopReward.
public enum eRewardType
{
    coin,
    gem,
    nothing
}
