/*
 * Fills a store item button; a null or empty currency or price keeps that label's old text, while
 * the icon index is always set.
 */
using UnityEngine;
using UnityEngine.UI;

public class ItemButtonStore : BaseUIButtonScript
{
	public Text currencyLabel;
	public Text localPriceLabel;
	public ImageArray icon;

	public void setButton (string currency, string localPrice, int iconIndex)
	{
		if (!string.IsNullOrEmpty (currency)) {
			currencyLabel.text = currency;
		}
		if (!string.IsNullOrEmpty (localPrice)) {
			localPriceLabel.text = localPrice;
		}

		icon.index = iconIndex;
	}
}
