using System;

namespace CALTETIA.ePEP.Business
{
    /// <summary>
    /// The savings opportunity answers (Ref_Answer IDs) a user picks per energy system in step 7;
    /// None is what CalculateSavings gives the "Other" system, which has no opportunity to pick.
    /// </summary>
    public enum Savings
    {
        High = 346,
        Medium = 347,
        Low = 348,
        None = 349
    }
}
