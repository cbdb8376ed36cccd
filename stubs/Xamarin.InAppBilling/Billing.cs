// Stands in for Xamarin.InAppBilling and the store behind it: the store answers unpaid; only a test's own call (Store) puts a product in the catalogue or marks a purchase paid.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Android.App;
using Android.Content;

namespace Xamarin.InAppBilling
{
	public static class ItemType
	{
		public const string Product = "inapp";
	}

	public class Product
	{
		public string ProductId { get; set; }
		public string Price { get; set; }
	}

	public class Purchase
	{
		public string ProductId { get; set; }
	}

	public static class Store
	{
		internal static readonly Dictionary<string, string> Catalogue = new Dictionary<string, string> ();
		internal static readonly HashSet<string> Paid = new HashSet<string> ();

		public static void AddProduct (string productId, string price)
		{
			Catalogue [productId] = price;
		}

		public static void MarkPaid (string productId)
		{
			Paid.Add (productId);
		}
	}

	public class InAppBillingServiceConnection
	{
		readonly Activity activity;

		public InAppBillingServiceConnection (Context activity, string publicKey)
		{
			this.activity = (Activity)activity;
		}

		public bool Connected { get; private set; }
		public InAppBillingHandler BillingHandler { get; private set; }
		public event Action OnConnected;

		// Binds the billing service in the background, as the service does: the connection follows on the main loop.
		public void Connect ()
		{
			SynchronizationContext.Current.Post (s => {
				Connected = true;
				BillingHandler = new InAppBillingHandler (activity);
				OnConnected?.Invoke ();
			}, null);
		}

		public void Disconnect ()
		{
			Connected = false;
		}
	}

	public class InAppBillingHandler
	{
		public const int PurchaseRequestCode = 1001;
		readonly Activity activity;

		internal InAppBillingHandler (Activity activity)
		{
			this.activity = activity;
		}

		public event Action<int, Purchase, string, string> OnProductPurchased;
		public event Action<int, string> OnProductPurchasedError;

		public Task<IList<Product>> QueryInventoryAsync (IList<string> skuList, string itemType)
		{
			IList<Product> products = skuList.Where (Store.Catalogue.ContainsKey).Select (id => new Product { ProductId = id, Price = Store.Catalogue [id] }).ToList ();
			return Task.FromResult (products);
		}

		public IList<Purchase> GetPurchases (string itemType)
		{
			return Store.Paid.Select (id => new Purchase { ProductId = id }).ToList ();
		}

		// Starts the store's purchase screen; its answer comes back through the activity's result, as on a device.
		public void BuyProduct (Product product)
		{
			var intent = new Intent ("com.android.vending.billing.PURCHASE").PutExtra ("productId", product.ProductId);
			activity.StartActivityForResult (intent, PurchaseRequestCode);
			var result = Store.Paid.Contains (product.ProductId) ? Result.Ok : Result.Canceled;
			SynchronizationContext.Current.Post (s => activity.SendActivityResult (PurchaseRequestCode, result, intent), null);
		}

		public void HandleActivityResult (int requestCode, Result resultCode, Intent data)
		{
			if (requestCode != PurchaseRequestCode) return;
			var productId = data.GetStringExtra ("productId");
			if (resultCode == Result.Ok) OnProductPurchased?.Invoke (0, new Purchase { ProductId = productId }, null, null);
			else OnProductPurchasedError?.Invoke (1, productId);
		}
	}
}
