namespace IUSIntegrator
{
    /// <summary>
    /// The type of IRealm.bankList. Nothing reads it.
    /// </summary>
    public class BankAccountList
    {
    }
}
