/// <summary>
/// 渠道配置
/// </summary>
public class ChannelConfig
{
    private bool _isCMGame;

    /// <summary>
    /// GEGameUserRegister.IsCMGame reads this flag, and gives false while the register holds no
    /// config.
    /// </summary>
    public bool IsCMGame
    {
        get
        {
            return _isCMGame;
        }
        set
        {
            _isCMGame = value;
        }
    }
}
