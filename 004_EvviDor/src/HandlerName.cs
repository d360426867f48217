/// <summary>
/// Names handler categories from None through Settlement, valued from 0 in declaration order.
/// </summary>
public enum HandlerName
{
    None,
    PmCmd,
    Login,
    Register,
    VerifyCode,
    PlayerInfo,
    GamSystem,
    Mail,
    Knapsak,
    Prewar,
    MatchOpp,
    Settlement
}
