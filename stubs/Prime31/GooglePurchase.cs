// Stand-in for Prime31's GooglePurchase: a purchase that Google billing holds for the player.
public class GooglePurchase
{
	public string productId { get; set; }

	public string originalJson { get; set; }

	public string signature { get; set; }
}
