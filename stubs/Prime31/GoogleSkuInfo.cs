// Stand-in for Prime31's GoogleSkuInfo: a product of the Google Play store and its price.
public class GoogleSkuInfo
{
	public string productId { get; set; }

	public string price { get; set; }
}
