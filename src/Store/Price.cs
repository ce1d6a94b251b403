/*
 * A serializable price: an amount in one currency.
 */
using System;
using Enums;

namespace Store
{
    [Serializable]
    public class Price
    {
        public Currency Currency;
        public double Value;
    }
}
