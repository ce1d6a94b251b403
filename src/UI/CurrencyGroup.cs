/*
 * Holds an amount's text field and its currency. SetValue writes the text, records the currency
 * and the icon flag, and logs them.
 */
using Enums;
using UnityEngine;
using UnityEngine.UI;

namespace UI
{
    /// <summary>
    /// An amount with its currency's icon.
    /// </summary>
    public class CurrencyGroup : MonoBehaviour
    {
        public Text Value;
        public Currency Currency;
        public bool IconShown;

        public void SetValue(string value, Currency currency, bool showIcon)
        {
            Value.text = value;
            Currency = currency;
            IconShown = showIcon;
            Debug.LogFormat("Currency panel: {0} {1}", value, currency);
        }
    }
}
