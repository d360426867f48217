// Stand-in for TalkingData's TDGAAccount: the player's account as the analytics SDK knows it; the values are
// held in the process, nothing is sent.
public class TDGAAccount
{
    public string accountId { get; private set; }
    public AccountType accountType { get; private set; }
    public int age { get; private set; }
    public Gender gender { get; private set; }

    TDGAAccount(string accountId) { this.accountId = accountId; }

    /// The account now in use (a new one for each call, as each call is a login).
    public static TDGAAccount SetAccount(string accountId) => new TDGAAccount(accountId);

    public void SetAccountType(AccountType type) => accountType = type;
    public void SetAge(int age) => this.age = age;
    public void SetGender(Gender type) => gender = type;
}

/// TalkingData's account kinds that the code names, with the SDK's values.
public enum AccountType
{
    ANONYMOUS = 0,
    REGISTERED = 1,
}

/// TalkingData's genders, with the SDK's values.
public enum Gender
{
    UNKNOW = 0,
    MALE = 1,
    FEMALE = 2,
}
