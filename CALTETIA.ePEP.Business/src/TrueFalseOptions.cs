using System;

namespace CALTETIA.ePEP.Business
{
    /// <summary>
    /// How a ticked energy system is stored in the case's EnergySystems row (0 or 1).
    /// </summary>
    public enum TrueFalseOptions
    {
        False = 0,
        True = 1
    }
}
