/*
 * Serializable request body with receipt data, a signature and a payment-source flag.
 */
using System;

[Serializable]
public class PurchaseMstoneRequestParams{
	public string receipt;
	public string signed_data;
	public string signature;
	public bool forPointExchange; //現金か有償ポイントで支払った分か
}
