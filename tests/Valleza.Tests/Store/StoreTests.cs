using System.Collections.Generic;
using Xunit;

namespace Valleza.Tests.Store
{
	/// <summary>
	/// Buying packs through the store that FApp's start sets up, against the billing stand-in, which is never paid
	/// unless a test says so.
	/// </summary>
	public class StoreTests
	{
		private static float Gems ()
		{
			return FApp.PlayerData.Resources.GetAmount (FApp.ResourceManager.ResourceIDs.Gems);
		}

		[Fact]
		public void A_purchase_attempt_ends_unpaid ()
		{
			Engine.Restart ();
			Engine.StartApp ();
			float gems = Gems ();
			List<string> canceled = new List<string> ();
			System.Action<string> onCanceled = id => canceled.Add (id);
			FStorekit.PurchaseCanceledEvent += onCanceled;
			try {
				FStorekit.Purchase ("gems_small");
			} finally {
				FStorekit.PurchaseCanceledEvent -= onCanceled;
			}
			Assert.Equal (new[] { "gems_small" }, canceled);
			Assert.True (FIAPManager.GetPackByStoreID ("gems_small").PurchaseCanceled);
			Assert.Equal (gems, Gems ());
		}

		[Fact]
		public void A_purchase_set_by_the_test_is_verified_consumed_and_given_once ()
		{
			Engine.Restart ();
			Engine.StartApp ();
			float gems = Gems ();
			List<PurchaseCompleteEventData> completed = new List<PurchaseCompleteEventData> ();
			System.Action<PurchaseCompleteEventData, bool> onComplete = (data, fake) => completed.Add (data);
			FStorekit.PurchaseCompleteEvent += onComplete;
			try {
				GoogleIAB.SetTestPurchase ("gems_small");
				FStorekit.Purchase ("gems_small");
				Assert.Single (completed);
				Assert.Equal ("gems_small", completed [0].ProductId);
				Assert.Equal ("GemsSmallItem", completed [0].StoreItemName);
				Assert.Equal (gems + 100, Gems ());

				// Consumed: the store holds it no more, so buying again is unpaid.
				FStorekit.Purchase ("gems_small");
				Assert.Single (completed);
				Assert.Equal (gems + 100, Gems ());
			} finally {
				FStorekit.PurchaseCompleteEvent -= onComplete;
			}
		}

		[Fact]
		public void A_purchase_is_told_to_the_server_which_refuses_its_receipt_unless_the_test_lets_it_accept ()
		{
			Server.Session.Establish ();
			GameServer.GameServer.AcceptTestPurchase ("gems_small");
			GoogleIAB.SetTestPurchase ("gems_small");
			FStorekit.Purchase ("gems_small");
			Engine.RunUntil (() => !Valleza.Server.FServer.Client.HasOutstandingBatch ());
			Assert.True (Valleza.Server.FServer.HaveEstablished);

			GoogleIAB.SetTestPurchase ("gems_small");
			FStorekit.Purchase ("gems_small");
			Engine.RunUntil (() => !Valleza.Server.FServer.Client.HasOutstandingBatch ());
			Assert.Equal (Valleza.Server.FServer.EstablishState.Failed, Valleza.Server.FServer.CurrentEstablishState);
		}

		[Fact]
		public void Purchases_left_in_the_store_are_restored_and_a_pack_bought_once_is_given_once ()
		{
			// A consumable left unconsumed is verified, consumed and given at the start, and told to the server,
			// which refuses its receipt; a pack bought once stays in the store and is given once however often
			// purchases are restored.
			Engine.Restart ();
			GoogleIAB.SetTestPurchase ("gems_large");
			Engine.StartApp ();
			Engine.RunUntil (() => Valleza.Server.FServer.CurrentEstablishState == Valleza.Server.FServer.EstablishState.Failed);
			float gems = Gems () - 600;
			GoogleIAB.SetTestPurchase ("starter_bundle");
			try {
				Restore (gems);
			} finally {
				GoogleIAB.consumeProduct ("starter_bundle");
			}
		}

		private static void Restore (float gems)
		{
			FStorekit.RestorePurchases ();
			Assert.True (FApp.PlayerData.HasPurchasedNonConsumableIAP ("StarterBundle"));
			Assert.Equal (gems + 850, Gems ());
			FStorekit.RestorePurchases ();
			Assert.Equal (gems + 850, Gems ());

			// A pack the game does not sell gives nothing.
			FStorekit.PurchaseComplete ("{\"productId\":\"unknown\"}", "", false, false);
			Assert.Equal (gems + 850, Gems ());
			Assert.False (FIAPManager.GetPack ("StarterBundle").Apply (false, false));
			Assert.True (FIAPManager.GetPack ("StarterBundle").Apply (true, false));
			Assert.Equal (gems + 850, Gems ());

			// Kept in the player's data across a restart.
			FApp.PlayerData.RealSave ();
			UnityEngine.EngineLoop.Reset ();
			Engine.StartApp ();
			Assert.True (FApp.PlayerData.HasPurchasedNonConsumableIAP ("StarterBundle"));
		}
	}
}
