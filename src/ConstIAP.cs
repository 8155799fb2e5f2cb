/// <summary>
/// Four constant in-app purchase item keys, each value equal to its own name.
/// </summary>
public class ConstIAP
{
	public const string IAP_ITEM_1 = "IAP_ITEM_1";
	public const string IAP_ITEM_2 = "IAP_ITEM_2";
	public const string IAP_ITEM_3 = "IAP_ITEM_3";
	public const string IAP_ITEM_4 = "IAP_ITEM_4";
}
