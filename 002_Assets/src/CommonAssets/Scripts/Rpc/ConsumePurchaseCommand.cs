/*
 * Sends a store purchase receipt to the server with its store type, currency, local price and
 * locale, and passes the server's response to the callback given at construction. Unlike the
 * persisted commands, it has no save or load support.
 */
using System;
using pelvotro.pangolin.commands;
using pelvotro.pangolin.model;

public class ConsumePurchaseCommand : AbstractGameServiceRpc<ConsumePurchaseReq, ConsumePurchaseResp>
{
    public override RpcType RpcEnumType
    {
        get { return RpcType.ConsumePurchase; }
    }

	private StoreType storeType;
	private String currencyCode;
	private String localPrice;
	private String storeLocale;
	private String receiptJson;
	private String sessionId;
	private long sessionStartTime;
	private String appVersion;
	private String appId;
	private Action<pelvotro.pangolin.commands.ConsumePurchaseResp> onReponse;

	public ConsumePurchaseCommand(StoreType storeType, String currencyCode, String localPrice, String storeLocale, String receiptJson,
		Action<ConsumePurchaseResp> onResponse)
	{
		this.storeType = storeType;
		this.currencyCode = currencyCode;
		this.localPrice = localPrice;
		this.storeLocale = storeLocale;
		this.receiptJson = receiptJson;
        this.onReponse = onResponse;
	}

    protected override void PopulateRequest(ConsumePurchaseReq request)
    {
		request.storeType = storeType;
		request.currencyCode = currencyCode;
		request.localPrice = localPrice;
		request.receiptJson = receiptJson;
		request.storeLocale = storeLocale;
    }

    protected override void HandleResponse(ConsumePurchaseResp response)
    {
        // The callback is invoked without a check, so a null onResponse given to the constructor
        // throws here.
        onReponse (response);
    }
}
