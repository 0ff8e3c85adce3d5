/*
 * Turns a store SKU's JSON into a plain numeric price string for tracking. If price_amount_micros
 * is missing or the JSON can't be read, it falls back to the SKU's own PriceValue, and logs the
 * failure only on Android.
 */
using System;
using System.Collections.Generic;
using pelvotro.pangolin.config;
using JsonFx.Json;
using OnePF;
using UnityEngine;

public static class SkuDetailsExtension
{
	public static string GetPriceValue(this SkuDetails self) {
		try {
			var productDetailsJson = JsonReader.Deserialize<Dictionary<string, object>>(self.Json);

			object objAmountMicros;
			if (productDetailsJson.TryGetValue("price_amount_micros", out objAmountMicros)) {
				var amountMicros = Convert.ToDouble(objAmountMicros);
				// For example, 4990000 micros becomes 4.99. The invariant culture keeps a dot as
				// the separator whatever the device locale is.
				var amount = amountMicros / 1000000d;

				return amount.ToString(System.Globalization.CultureInfo.InvariantCulture);
			}
		}
		catch (Exception e) {
			if (Application.platform == RuntimePlatform.Android) {
				Logger.WarnCh("iap", "Failed to get price_amount_micros for tracking ", e);
			}
		}

		return self.PriceValue;
	}
}
